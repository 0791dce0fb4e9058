/*
 * Plain settable fields with no logic. NumeroGuia and TipoGuia are plain ints, so they read 0 when
 * absent, while the strings stay null.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

/// <summary>
/// Agricultural data: pesticide prescription and transit guide.
/// </summary>
[ExcludeFromCodeCoverage]
public class AgropecuarioPayload
{
    public string CpfResponsavelTecnico { get; set; }
    public int NumeroGuia { get; set; }
    public string Receituario { get; set; }
    public string SerieGuia { get; set; }
    public int TipoGuia { get; set; }
    public string UfGuia { get; set; }
}
