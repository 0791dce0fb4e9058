/*
 * Holds a reference to an ECF coupon: Mod, NCOO and NECF, all kept as strings.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class RefEcfPayload
{
    public string Mod { get; set; }
    public string NCOO { get; set; }
    public string NECF { get; set; }
}
