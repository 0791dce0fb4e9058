using Client.Common.Models;
using Client.Models.RequestPayload;

namespace Client.Interfaces.Workers
{
    /// <summary>
    /// The ConsultaNf payload is shared with the CF-e query worker.
    /// </summary>
    public interface IConsultaNfce
    {
        /// <summary>
        /// Função para fazer a consulta da NFC-e.
        /// </summary>
        /// <param name="payload">Objeto de json objeto contendo os dados de consulta da nota fiscal.</param>
        /// <returns></returns>
        Task<RetornoPadraoClient> ExecuteAsync(ConsultaNf payload);
    }
}
