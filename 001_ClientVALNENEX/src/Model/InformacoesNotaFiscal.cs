/*
 * Describes one note with nullable strings and typed fields. NfNumero is a long and NfSerie an
 * int, the same types as numeroNota and serie in NotasSolicitadas and RetornoAutorizacoes.
 */
namespace Client.VALNENEX.Model
{
    public class InformacoesNotaFiscal
    {
        public string? Cnpj { get; set; }
        public string? DataEmissao { get; set; }
        public int IdProduto { get; set; }
        public bool IndicaSat { get; set; }
        public string? Modelo { get; set; }
        public long NfNumero { get; set; }
        public int NfSerie { get; set; }
        public string? Xml { get; set; }
    }
}
