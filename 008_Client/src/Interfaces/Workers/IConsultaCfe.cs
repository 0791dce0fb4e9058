using Client.Common.Models;
using Client.Models.RequestPayload;

namespace Client.Interfaces.Workers
{
    /// <summary>
    /// Takes the same ConsultaNf payload as the NFC-e query worker.
    /// </summary>
    public interface IConsultaCfe
    {
        /// <summary>
        /// Função para fazer a consulta do cupom fiscal eletrônico (CF-e).
        /// </summary>
        /// <param name="payload">Objeto de json contendo os dados de consulta da nota fiscal.</param>
        /// <returns></returns>
        Task<RetornoPadraoClient> ExecuteAsync(ConsultaNf payload);
    }
}
