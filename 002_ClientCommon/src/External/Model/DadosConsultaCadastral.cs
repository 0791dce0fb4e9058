/*
 * Property bag of five strings: CNPJ, CNPJSolicitante, CPF, IE and UF, all null unless set.
 */
namespace Client.Common.External.Model
{
    public class DadosConsultaCadastral
    {
        public string CNPJ { get; set; }
        public string CNPJSolicitante { get; set; }
        public string CPF { get; set; }
        public string IE { get; set; }
        public string UF { get; set; }
    }
}
