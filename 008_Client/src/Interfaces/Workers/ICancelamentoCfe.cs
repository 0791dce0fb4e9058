using Client.Common.Models;
using Client.Models.RequestPayload;

namespace Client.Interfaces.Workers
{
    /// <summary>
    /// Takes the same CancelaNf payload as the NFC-e cancellation worker.
    /// </summary>
    public interface ICancelamentoCfe
    {
        /// <summary>
        /// Função para fazer o cancelamento do cupom fiscal eletrônico (CF-e).
        /// </summary>
        /// <param name="payload">A carga útil do cancelamento contendo todas as informações necessárias para cancelar a nota fiscal.</param>
        /// <returns></returns>
        Task<RetornoPadraoClient> ExecuteAsync(CancelaNf payload);
    }
}
