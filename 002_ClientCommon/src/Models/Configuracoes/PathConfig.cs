/*
 * Holds three path strings for backup, DANFE and XML locations.
 */
namespace Client.Common.Models.Configuracoes
{
    public class PathConfig
    {
        public string CaminhoBackup { get; set; }

        public string CaminhoDanfe { get; set; }

        public string CaminhoXml { get; set; }
    }
}
