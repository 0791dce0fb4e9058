/*
 * Nullable variant of Filtros that also carries NumeroNotaSubs and SerieSubs, the same pair held
 * by InformacoesNfceCancelamentoSubs.
 */
namespace Client.VALNENEX.Model
{
    public class FiltrosNota
    {
        public string? Cnpj { get; set; }
        public string? Nota { get; set; }
        public string? NumeroNotaSubs { get; set; }
        public string? Serie { get; set; }
        public string? SerieSubs { get; set; }
    }
}
