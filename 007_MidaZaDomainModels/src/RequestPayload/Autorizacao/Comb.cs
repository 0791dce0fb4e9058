/*
 * Settable record that nests other payload types: a Cide object, an Encerrante object and a list
 * of OrigCombPayload entries. Each stays null when absent. Most numeric fields are nullable
 * doubles, so unset differs from zero, but pMixGN is held as a string.
 */
using MidaZa.Domain.Models.RequestPayload.Autorizacao.Entities;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class Comb
{
    public Cide CIDE { get; set; }
    public string CODIF { get; set; }
    public string cProdANP { get; set; }
    public string descANP { get; set; }
    public Encerrante encerrante { get; set; }
    /// <summary>
    /// Null when not supplied, so callers must check before iterating.
    /// </summary>
    public List<OrigCombPayload> OrigComb { get; set; }
    public double? pBio { get; set; }
    public double? pGLP { get; set; }
    public double? pGNi { get; set; }
    public double? pGNn { get; set; }
    public string pMixGN { get; set; }
    public double? qTemp { get; set; }
    public string UFCons { get; set; }
    public double? vPart { get; set; }
}
