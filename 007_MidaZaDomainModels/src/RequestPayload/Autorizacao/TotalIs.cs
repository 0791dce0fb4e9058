/*
 * Holds the document's selective-tax total, vIS, which is null when absent.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class TotalIs
{
    public double? vIS { get; set; }
}
