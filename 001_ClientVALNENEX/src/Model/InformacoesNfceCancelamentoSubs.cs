/*
 * Holds only the NumeroNotaSubs and SerieSubs pair that FiltrosNota also carries.
 */
namespace Client.VALNENEX.Model
{
    public class InformacoesNfceCancelamentoSubs
    {
        public string? NumeroNotaSubs { get; set; }
        public string? SerieSubs { get; set; }
    }
}
