/*
 * Holds a single seal number, NLacre, as one entry of VolPayload.LacresList.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class Lacres
{
    public string NLacre { get; set; }
}
