using Client.Common.Models;
using Client.Models.RequestPayload;

namespace Client.Interfaces.Workers;

/// <summary>
/// Define um contrato para execução de uma rotina ou operação relacionada
/// a inutilização de Nfce, Nfe.
/// </summary>
public interface IInutilizaNfce
{
    /// <summary>
    /// Takes the invoice number range to void and returns the shared client result type used by
    /// every worker here.
    /// </summary>
    Task<RetornoPadraoClient> ExecuteAsync(InutilizaNf payload);
}
