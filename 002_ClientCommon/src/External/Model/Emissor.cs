/*
 * Plain data holder for an issuer record: CNPJ, registration id, head-office flag, branch type
 * byte and trade name.
 */
namespace Client.Common.External.Model
{
    public class Emissor
    {
        public string Cnpj { get; set; }
        public int IdCadastro { get; set; }
        public bool IsMatriz { get; set; }
        public byte LxTipoFilial { get; set; }
        public string NomeFantasia { get; set; }
    }
}
