using Client.Common.Models;
using Client.Models.RequestPayload;

namespace Client.Interfaces.Workers;

/// <summary>
/// Define um contrato para execução de uma rotina ou operação relacionada
/// a Obtenção do Ultimo Documento.
/// </summary>
public interface IUltimoDocumento
{
    /// <summary>
    /// Fetches the last issued document matching the payload and wraps it in the standard client
    /// result.
    /// </summary>
    Task<RetornoPadraoClient> ExecuteAsync(UltimaNotaNf payload);
}
