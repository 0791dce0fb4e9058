using Client.Common.Models;
using Client.Models.RequestPayload;

namespace Client.Interfaces.Workers
{
    /// <summary>
    /// CF-e authorisation takes the same AutorizaNf payload type as NFC-e authorisation.
    /// </summary>
    public interface IAutorizacaoCfe
    {
        /// <summary>
        /// Função para fazer a autorização do cupom fiscal eletrônico (CF-e).
        /// </summary>
        /// <param name="payload">Objeto recebido no endpoint.</param>
        /// <returns></returns>
        Task<RetornoPadraoClient> ExecuteAsync(AutorizaNf payload);
    }
}
