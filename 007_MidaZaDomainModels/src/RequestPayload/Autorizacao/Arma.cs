/*
 * Plain settable record of three text fields and an integer tpArma, which reads 0 when not set.
 */
using MidaZa.Domain.Models.RequestPayload.Autorizacao.Entities;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class Arma
{
    public string descr { get; set; }
    public string nCano { get; set; }
    public string nSerie { get; set; }
    public int tpArma { get; set; }
}
