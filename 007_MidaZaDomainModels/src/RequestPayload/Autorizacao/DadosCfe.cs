/*
 * Extends the NFC-e request model with fields for this document, inheriting everything in
 * DadosNFCe, its item converters included. GetProtocolo and the three setters each read or write
 * one property. This lets code that sees only IDadosCfe fill the software house CNPJ, SignAC and
 * layout version.
 */
using MidaZa.Domain.Interfaces;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

/// <summary>
/// CF-e sale sent to the SAT device or to the Integrador.
/// </summary>
[ExcludeFromCodeCoverage]
public class DadosCfe : DadosNFCe, IDadosCfe
{
    public string CNPJ_Software_House { get; set; }
    public string IndRatISSQN { get; set; }
    public short? NumeroCaixa { get; set; }
    public string Protocolo { get; set; }
    public string SignAC { get; set; }
    public bool UsingIntegracao { get; set; }
    public double? vAcresSubtot { get; set; }
    public double? vDescSubtot { get; set; }
    public string VersaoLayout { get; set; }

    public string GetProtocolo() => Protocolo;

    public void SetCnpjSoftwareHouse(string cnpjSoftwareHouse) => CNPJ_Software_House = cnpjSoftwareHouse;

    public void SetSignAC(string signACCfe) => SignAC = signACCfe;

    public void SetVersaoLayoutCfe(string versaoLayoutCfe) => VersaoLayout = versaoLayoutCfe;
}
