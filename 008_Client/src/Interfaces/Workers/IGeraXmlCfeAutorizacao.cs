using Client.Common.Models;
using Client.Common.Models.CFe;
using Client.Models.RequestPayload;

namespace Client.Interfaces.Workers
{
    /// <summary>
    /// Returns an EnvioSat rather than the standard client response, unlike the authorisation
    /// workers.
    /// </summary>
    public interface IGeraXmlCfeAutorizacao
    {
        /// <summary>
        /// Função para gerar o XML da autorização do cupom fiscal eletrônico (CF-e).
        /// </summary>
        /// <param name="payload">Objeto de json com os dados para criar o XML do CF-e.</param>
        /// <returns></returns>
        Task<EnvioSat> ExecuteAsync(AutorizaNf payload);
    }
}
