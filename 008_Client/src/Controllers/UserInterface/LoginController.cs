/*
 * Handles the login page, the login attempt and logout through ILoginService. Index prefills the
 * form only when the settings database exists. The form post is validated and then runs
 * LoginProgressAsync synchronously. An authenticated session goes to configuration. Otherwise the
 * login and proxy data are stored in TempData and the user is redirected to database setup after a
 * short pause. Any failure returns to the login page.
 */
using Client.Common.Models;
using Client.Extensions;
using Client.Helpers.DataBase;
using Client.Interfaces;
using Client.Models.Middlewares;
using Client.ViewModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Client.Controllers.UserInterface
{
    [AllowDuringConfiguration]
    [Controller]
    public class LoginController : Controller
    {
        private readonly ILogger<LoginController> _logger;
        private readonly ILoginService _loginService;
        /// <summary>
        /// Copies the service's login model into TempData so the values survive the redirect to
        /// DataBase/Configuration; each entry calls GetLoginModel again.
        /// </summary>
        private void SetTempDataToRedirect()
        {
            TempData["UserName"] = _loginService.GetLoginModel().UserName;
            TempData["Password"] = _loginService.GetLoginModel().Password;
            TempData["UrlConnection"] = _loginService.GetLoginModel().UrlConnection;
            TempData["EmissorPrincipalCNPJ"] = _loginService.GetLoginModel().CNPJ;
            TempData["Token"] = _loginService.GetLoginModel().BackgroundServicesCommunicationToken;
            TempData["PublicKey"] = _loginService.GetLoginModel().PublicKey;

            // Proxy settings travel the same way, so the database setup step can reach the server
            // through the same proxy.
            TempData["ProxyEnabled"] = _loginService.GetLoginModel().ProxyEnabled;
            TempData["ProxyUser"] = _loginService.GetLoginModel().ProxyUser;
            TempData["ProxyPassword"] = _loginService.GetLoginModel().ProxyPassword;
            TempData["ProxyPort"] = _loginService.GetLoginModel().ProxyPort;
            TempData["ProxyServer"] = _loginService.GetLoginModel().ProxyServer;
            TempData["ProxyUserDomain"] = _loginService.GetLoginModel().ProxyUserDomain;
        }

        [HttpGet]
        [Route("login")]
        public async Task<ActionResult> Index()
        {
            LoginViewModel loginViewModel = new();
            // Without the settings database, the view gets an empty model and the user enters
            // everything by hand.
            if (DatabaseTools.CheckIfAppSettingsDbExists())
            {
                loginViewModel = await _loginService.GetCredentialsAsync(loginViewModel);

                loginViewModel.EmissorPrincipalCNPJ = await _loginService.GetEmissorPrincipalAsync();
                
                // Homologation for the stored issuer CNPJ overrides the environment URL that
                // GetEnvironment would otherwise supply.
                if (await _loginService.IsHomologationAsync(loginViewModel.EmissorPrincipalCNPJ))
                    loginViewModel.UrlConnection = UrlConnectionEnv.Homologation;
                else
                    loginViewModel.UrlConnection = _loginService.GetEnvironment();
            }
            
            return View(loginViewModel);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [Route("login-start")]
        public ActionResult Login(LoginViewModel loginViewModel)
        {
            // An invalid model, or missing credentials, redisplays the form with the entered
            // values, and nothing is sent to the service.
            if (!ModelState.IsValid || !loginViewModel.HasLoginCredentials())
                return View("Index", loginViewModel);

            // Blocks the request thread until the whole login flow, including its pause, has
            // finished.
            return LoginProgressAsync(loginViewModel).GetAwaiter().GetResult();
        }

        public LoginController(ILogger<LoginController> logger, ILoginService loginService)
        {
            _logger = logger;
            _logger.InitializeContextId();
            _loginService = loginService;
        }

        public async Task<ActionResult> LoginProgressAsync(LoginViewModel loginViewModel)
        {
            try
            {
                // Errors already recorded by the service stop the attempt before StartAsync runs.
                if (_loginService.HasErrors())
                {
                    await _loginService.SendMessageToClientAsync("Ocorreu um erro na aplicação. Verifique o log.");
                    return RedirectToAction("Index", "Login");
                }

                await _loginService.StartAsync(loginViewModel, HttpContext, false);

                // An authenticated session skips database setup and goes to configuration.
                if (await _loginService.HasAuthenticationAsync())
                {
                    return RedirectToAction("Configure", "Configuration");
                }

                // TempData must be filled before the redirect, because the next request reads it
                // once.
                SetTempDataToRedirect();

                await _loginService.SendMessageToClientAsync("Redirecionando...");
                // Waits five seconds synchronously so the client can show "Redirecionando..."
                // before the redirect.
                Task.Delay(TimeSpan.FromSeconds(5)).Wait();

                return RedirectToAction("Configuration", "DataBase");
            }
            catch (Exception ex)
            {
                // The client gets a generic message while the full exception goes to the log;
                // control then falls through to the login redirect.
                const string exMessage = "Erro ao tentar realizar o login na aplicação.";
                await _loginService.SendErrorMessageToClientAsync(exMessage);
                _logger.LogAsError(ex, exMessage, nameof(LoginProgressAsync));
            }

            return RedirectToAction("Index", "Login");
        }

        [HttpGet]
        [Authorize]
        [Route("logout")]
        public async Task<ActionResult> LogoutAsync()
        {
            await _loginService.LogoutAsync(HttpContext);

            return RedirectToAction("Index", "Login");
        }
    }
}
