/*
 * Extends the cancellation payload for the CFe path. The setters write straight into the inherited
 * CNPJ_Software_House and SignAC fields, and GetProtocolo reads the inherited Protocolo, so both
 * types see the same values.
 */
using MidaZa.Domain.Interfaces;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Cancelamento;

[ExcludeFromCodeCoverage]
public class DadosCfeCancelamento : DadosCancelamento, IDadosCfe
{
    public bool UsingIntegracao { get; set; }
    public string VersaoLayout { get; set; }
    public string GetProtocolo() => Protocolo;
    public void SetCnpjSoftwareHouse(string cnpjSoftwareHouse) => CNPJ_Software_House = cnpjSoftwareHouse;
    public void SetSignAC(string signACCfe) => SignAC = signACCfe;
    public void SetVersaoLayoutCfe(string versaoLayoutCfe) => VersaoLayout = versaoLayoutCfe;
}
