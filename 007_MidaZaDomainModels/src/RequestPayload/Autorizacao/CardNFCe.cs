/*
 * Plain settable record of card data. TBand is a non-nullable int that defaults to 0, while
 * TpIntegra is text.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class CardNFCe
{
    public string CAut { get; set; }
    public string CNPJ { get; set; }
    public string CNPJReceb { get; set; }
    public string IdTermPag { get; set; }
    public int TBand { get; set; }
    public string TpIntegra { get; set; }
}
