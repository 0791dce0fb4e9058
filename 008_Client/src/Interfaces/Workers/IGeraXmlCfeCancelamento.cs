using Client.Common.Models;
using Client.Common.Models.CFe;
using Client.Models.RequestPayload;

namespace Client.Interfaces.Workers
{
    /// <summary>
    /// Returns an EnvioSat and takes the same CancelaNf payload as the cancellation workers.
    /// </summary>
    public interface IGeraXmlCfeCancelamento
    {
        /// <summary>
        /// Função para gerar o XML de cancelamento do Cupom Fiscal Eletrônico.
        /// </summary>
        /// <param name="payload">Objeto de json com os dados para criar o XML do cancelamento.</param>
        /// <returns></returns>
        Task<EnvioSat> ExecuteAsync(CancelaNf payload);
    }
}
