/*
 * Plain settable record, excluded from coverage. dEmi, dPag and vDAR are nullable, so an unset
 * value stays null rather than becoming a default date or zero.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class Avulsa
{
    public string CNPJ { get; set; }
    public DateTime? dEmi { get; set; }
    public DateTime? dPag { get; set; }
    public string fone { get; set; }
    public string matr { get; set; }
    public string nDAR { get; set; }
    public string repEmi { get; set; }
    public string UF { get; set; }
    public double? vDAR { get; set; }
    public string xAgente { get; set; }
    public string xOrgao { get; set; }
}
