/*
 * One result entry in which CupomFiscal is non-nullable and the other three strings may be null.
 */
namespace Client.VALNENEX.Model
{
    public class RetornoSap
    {
        public string CupomFiscal { get; set; }
        public string? Mensagem { get; set; }
        public string? OrdemVenda { get; set; }
        public string? StatusProcessamento { get; set; }
    }
}
