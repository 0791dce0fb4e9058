/*
 * Holds one volume: quantity, kind, brand and number as strings, gross and net weight as optional
 * doubles, and its seals in LacresList, which is null when none are sent.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class VolPayload
{
    public string Esp { get; set; }
    public List<Lacres> LacresList { get; set; }
    public string Marca { get; set; }
    public string NVol { get; set; }
    public double? PesoB { get; set; }
    public double? PesoL { get; set; }
    public string QVol { get; set; }
}
