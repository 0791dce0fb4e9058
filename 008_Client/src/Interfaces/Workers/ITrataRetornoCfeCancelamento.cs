using Client.Common.Models;
using Client.Models;

namespace Client.Interfaces.Workers;

/// <summary>
/// Define um contrato para execução de uma rotina ou operação relacionada
/// Ao Cancelamento de Cfe.
/// </summary>
public interface ITrataRetornoCfeCancelamento
{
    /// <summary>
    /// Handles a tax-device reply to a cancellation; it takes the same payload type as
    /// authorisation handling.
    /// </summary>
    Task<RetornoPadraoClient> ExecuteAsync(RetornoSatIntegracao payload);
}
