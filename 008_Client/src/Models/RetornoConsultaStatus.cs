/*
 * Holds a homologation-environment flag, a server-access indicator and a version string, all
 * settable.
 */
namespace Client.Models
{
    public class RetornoConsultaStatus
    {
        public bool Ambiente_Homologacao { get; set; }

        public int Indica_Acesso_Servidor { get; set; }

        public string Versao_MIDe { get; set; }
    }
}
