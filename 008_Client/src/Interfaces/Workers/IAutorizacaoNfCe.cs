using Client.Common.Models;
using Client.Models.RequestPayload;

namespace Client.Interfaces.Workers
{
    /// <summary>
    /// NFC-e authorisation shares the AutorizaNf payload type with the CF-e authoriser.
    /// </summary>
    public interface IAutorizacaoNfCe
    {
        /// <summary>
        /// Função para fazer a autorização da NFc-e.
        /// </summary>
        /// <param name="payload">Objeto recebido no endpoint.</param>
        /// <returns></returns>
        Task<RetornoPadraoClient> ExecuteAsync(AutorizaNf payload);
    }
}
