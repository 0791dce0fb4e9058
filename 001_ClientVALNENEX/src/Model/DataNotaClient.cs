/*
 * Flat data carrier with string, bool and int fields. The strings are non-nullable but get no
 * initial value, the bools start false and the ints start at 0.
 */
namespace Client.VALNENEX.Model
{
    public class DataNotaClient
    {
        public string CodStatusSefaz { get; set; }
        public string EnderecoApiSap { get; set; }
        public bool ForcarAtualizacao { get; set; }
        public bool GravarNovoRegistro { get; set; }
        public int IdProduto { get; set; }
        public bool ProcessoFinalizado { get; set; }
        public int TipoIntegracao { get; set; }
        public int TipoProcessamento { get; set; }
        public string Xml { get; set; }
        public string XmlEvento { get; set; }
    }
}
