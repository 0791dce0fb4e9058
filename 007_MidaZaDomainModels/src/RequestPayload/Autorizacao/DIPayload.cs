/*
 * Plain settable fields with no logic. adiList stays null rather than empty when absent, so
 * readers must check it. tpIntermedio and tpViaTransp read 0 when missing, and vAFRMM is the only
 * nullable number. Dates such as dDI and dDesemb are kept as raw strings.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

/// <summary>
/// Import declaration of an item.
/// </summary>
[ExcludeFromCodeCoverage]
public class DIPayload
{
    public List<adi> adiList { get; set; }
    public string cExportador { get; set; }
    public string CNPJ { get; set; }
    public string dDesemb { get; set; }
    public string dDI { get; set; }
    public string nDI { get; set; }
    public int tpIntermedio { get; set; }
    public int tpViaTransp { get; set; }
    public string UFDesemb { get; set; }
    public string UFTerceiro { get; set; }
    public double? vAFRMM { get; set; }
    public string xLocDesemb { get; set; }
}
