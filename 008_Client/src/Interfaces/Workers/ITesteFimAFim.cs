using Client.Common.Models;
using Client.Models.RequestPayload;
using System.Threading.Tasks;

namespace Client.Interfaces.Workers;

/// <summary>
/// Define um contrato para execução de uma rotina ou operação relacionada
/// a realização de teste fim a fim.
/// </summary>
public interface ITesteFimAFim
{
    /// <summary>
    /// Runs an end-to-end test for the given payload and reports the outcome as the standard client
    /// result.
    /// </summary>
    Task<RetornoPadraoClient> ExecuteAsync(TesteFimAFim payload);
}
