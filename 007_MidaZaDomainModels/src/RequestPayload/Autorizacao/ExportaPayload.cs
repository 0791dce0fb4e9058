/*
 * Holds the export place data as three plain strings, any of them null when not sent.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class ExportaPayload
{
    public string UFSaidaPais { get; set; }
    public string xLocDespacho { get; set; }
    public string xLocExporta { get; set; }
}
