/*
 * Holds identification, contact and CSRT fields; ID_CSRT_SEFAZ is nullable, so an absent
 * identifier stays distinct from zero.
 */
namespace Client.Common.External.Model
{
    /// <summary>
    /// https://www.nfe.fazenda.gov.br/portal/exibirArquivo.aspx?conteudo=063pyvAwwTk=
    /// </summary>
    public class DadosRespTecnico
    {
        public string CNPJ_CPF { get; set; }
        public string CONTATO { get; set; }
        public string CSRT { get; set; }
        public string EMAIL { get; set; }
        public string FONE { get; set; }
        public int? ID_CSRT_SEFAZ { get; set; }
    }
}
