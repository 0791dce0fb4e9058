/*
 * Status snapshot of a SAT unit: issuer CNPJ, return message, serial and last CFe number.
 */
namespace Client.Common.External.Model
{
    public class StatusSat
    {
        public string CNPJ_Emissor { get; set; }
        public string Mensagem_Retorno { get; set; }
        public string Serie_SAT { get; set; }
        public long Ultimo_CFe { get; set; }
    }
}
