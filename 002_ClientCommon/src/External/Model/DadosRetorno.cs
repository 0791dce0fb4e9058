/*
 * Property bag of outcome fields: HttpStatusCode, Id, IdProduto, LxSituacaoServico and Mensagem,
 * plus the IndicaContingenciaDesativada and BancoCorrompido flags, with numbers zero and flags
 * false when unset.
 */
namespace Client.Common.External.Model
{
    public class DadosRetorno
    {
        public int HttpStatusCode { get; set; }
        public int Id { get; set; }
        public int IdProduto { get; set; }
        public bool IndicaContingenciaDesativada { get; set; }
        public bool BancoCorrompido { get; set; }
        public int LxSituacaoServico { get; set; }
        public string Mensagem { get; set; }
    }
}
