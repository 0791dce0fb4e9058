using Client.Common.Models.Configuracoes;
using Client.Models;
using Client.ViewModels;
using Microsoft.AspNetCore.Http;

namespace Client.Interfaces
{
    /// <summary>
    /// Login flow, plus environment and homologation queries and messages pushed to the client.
    /// </summary>
    public interface ILoginService
    {
        Task<LoginViewModel> GetCredentialsAsync(LoginViewModel loginViewModel);
        Task<string> GetEmissorPrincipalAsync();
        Common.Models.UrlConnectionEnv GetEnvironment();

        LoginModel GetLoginModel();

        /// <summary>
        /// Função para buscar se já houve autenticação.
        /// </summary>
        /// <returns></returns>
        Task<bool> HasAuthenticationAsync();

        bool HasErrors();

        /// <summary>
        /// The caller states whether the database is ready or exists. The service does not check it
        /// here.
        /// </summary>
        Task<bool> HasLoginDataAsync(bool dbReadyOrExists);

        Task<bool> IsHomologationAsync(string cnpj);
        Task LogoutAsync(HttpContext httpContext);

        /// <summary>
        /// Envia uma mensagem de erro diretamente ao cliente.
        /// </summary>
        /// <param name="message">Mensagem informando qual o erro.</param>
        Task SendErrorMessageToClientAsync(string message);

        /// <summary>
        /// Envia uma mensagem ao cliente.
        /// </summary>
        /// <param name="message">Mensagem a ser enviada ao cliente.</param>
        Task SendMessageToClientAsync(string message = "");

        void SetErrorMessageNull();

        /// <summary>
        /// usingConfiguration defaults to false. The overload below takes an AuthConfig instead.
        /// </summary>
        Task StartAsync(LoginViewModel loginViewModel, HttpContext httpContext, bool usingConfiguration = false);
        Task StartAsync(LoginViewModel loginViewModel, HttpContext httpContext, AuthConfig authConfig);

        /// <summary>
        /// A mutable flag on the service that any caller can change.
        /// </summary>
        bool UsingConfiguration { get; set; }
    }
}
