using Client.Common.Interfaces;
using Client.Common.Models.Configuracoes;
using Microsoft.AspNetCore.Http;

namespace Client.Interfaces
{
    /// <summary>
    /// Configuration and its validation share one response type, ClientConfigResponse.
    /// </summary>
    public interface IConfigurationService
    {
        /// <summary>
        /// Método que fará a configuração do Client no primeiro acesso ou a reconfiguração caso o seja enviado os dados novamente com o controlConfig false.
        /// </summary>
        /// <param name="config">Objeto de configuração do cliente.</param>
        /// <param name="httpContext"></param>
        /// <returns></returns>
        Task<ClientConfigResponse> ConfigureAsync(ClientConfigRequest config, HttpContext httpContext, IHttpClientEvo httpClientEvo);        

        /// <summary>
        /// Método que validará os dados da requisição obrigatório do usuário e senha da evolução e outro padrão.
        /// </summary>
        /// <param name="config">Objeto de configuração do cliente.</param>
        /// <returns></returns>
        Task<(bool isValid, ClientConfigResponse validationResult)> ValidateClientConfigRequestAsync(ClientConfigRequest config);
    }
}
