using Client.Common.Models;
using Client.Models;

namespace Client.Interfaces.Workers;

/// <summary>
/// Define um contrato para execução de uma rotina ou operação relacionada
/// A Autorizacao de Cfe.
/// </summary>
public interface ITrataRetornoCfeAutorizacao
{
    /// <summary>
    /// Handles a tax-device reply to an authorisation request; cancellation replies go to a
    /// separate contract.
    /// </summary>
    Task<RetornoPadraoClient> ExecuteAsync(RetornoSatIntegracao payload);
}
