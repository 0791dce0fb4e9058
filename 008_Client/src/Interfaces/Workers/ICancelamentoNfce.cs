using Client.Common.Models;
using Client.Models.RequestPayload;

namespace Client.Interfaces.Workers
{
    /// <summary>
    /// The CancelaNf payload is shared with the CF-e cancellation worker.
    /// </summary>
    public interface ICancelamentoNfce
    {
        /// <summary>
        /// Função para fazer o cancelamento da NFC-e.
        /// </summary>
        /// <param name="payload">A carga útil do cancelamento contendo todas as informações necessárias para cancelar a nota fiscal.</param>
        /// <returns></returns>
        Task<RetornoPadraoClient> ExecuteAsync(CancelaNf payload);
    }
}
