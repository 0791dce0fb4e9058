using Client.Common.Models;
using Client.Models.RequestPayload;

namespace Client.Interfaces.Workers
{
    /// <summary>
    /// Returns RetornoPadraoClient, while the two CF-e generators return EnvioSat.
    /// </summary>
    public interface IGeraXml
    {
        /// <summary>
        /// Função para gerar o XML de autoização da NF-e, NFC-e ou CF-e.
        /// </summary>
        /// <param name="payload">Payload de requisição com os dados da nota fiscal.</param>
        /// <returns></returns>
        Task<RetornoPadraoClient> ExecuteAsync(AutorizaNf payload);
    }
}
