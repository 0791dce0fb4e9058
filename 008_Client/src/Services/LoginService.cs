/*
 * Runs the client login against a cloud endpoint. It checks that an endpoint URL can be reached,
 * authenticates through UtilCommon and IHttpClientEvo, stores credentials, proxy settings and
 * communication records through the unit of work, and signs a claims principal into the HTTP
 * context. StartAsync takes one of two paths. Returning users with stored login data get the
 * issuer-aware chain followed by an issuer and tax-parameter refresh; every other call sets the
 * environment and runs the first-login chain. Progress and errors build up in one shared LoginInfo
 * that is broadcast to all ProgressHub clients, and most steps return early once an error is
 * recorded. _loginModel and _communicationEnvUrl are filled by earlier steps and read by later
 * ones, so the order of calls inside each chain matters.
 */
using Client.Common.Exceptions;
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Helpers.Login;
using Client.Hubs;
using Client.Infrastructure;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Services;
using Client.Interfaces;
using Client.Interfaces.ParametrosCalculoTributario;
using Client.Models;
using Client.Tools.ApplicationSettings;
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Models.Config;
using Client.VALNENEX;
using Client.VALNENEX.Model;
using Client.Common.Models.Certificado;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SignalR;
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Claims;
using System.Threading.Tasks;
using Client.Common.Models.Configuracoes;
using System.Security.Principal;

namespace Client.Services
{
    public class LoginService : ILoginService
    {
        #region Private Members

        /// <summary>
        /// Written into LoginInfo.ErrorMessage by both URL checks when no endpoint answers. It
        /// replaces the more specific text that TryConnectWithUrlEmissor had just set.
        /// </summary>
        private const string ErrorMessage = "Verificar urls de comunicação. Não foi possível realizar a comunicação.";
        private readonly IDataBaseService _dataBaseService;
        private readonly IAdapter _defaultAdapter;
        private readonly IHttpClientEvo _httpClientEvo;
        private readonly ILoggerAdapter _loggerAdapter;
        /// <summary>
        /// The single progress and error object sent to hub clients. A non-empty ErrorMessage makes
        /// HasErrors true, and that stays so until SetErrorMessageNull or a successful
        /// TryConnectWithUrlEmissor clears it.
        /// </summary>
        private readonly LoginInfo _loginInfo;
        /// <summary>
        /// Filled by SetLoginModelAsync or SetLoginModelFirstLogin. TryAuthenticationAsync reads
        /// its UrlConnection, LoginAsync sets IsAuthenticated and Message, and
        /// ComunicacaoVerifyAsync reads the URL and token back from it.
        /// </summary>
        private readonly LoginModel _loginModel;
        private readonly IParametrosCalculoTributarioWorker _parametrosCalculoTributarioWorker;
        private readonly IHubContext<ProgressHub> _progressHub;
        private readonly IRsaCriptografy _rsaCryptography;
        private readonly IUnitOfWork _unitOfWork;
        /// <summary>
        /// Holds the last URL passed to TryConnectWithUrlEmissor, even when that attempt failed.
        /// DefineConnectionUrl and SetLoginModelFirstLogin fall back to it.
        /// </summary>
        private string _communicationEnvUrl;
        /// <summary>
        /// Set only by the AuthConfig overload of StartAsync. When it is not blank, TryConnectUrl
        /// uses it in place of the homologation and production URLs.
        /// </summary>
        private string _customAuthUrl;
        /// <summary>
        /// Copied from AuthConfig.IsOnRenrilix and passed unchanged to
        /// UtilCommon.SetIsOnRenrilixAsync during authentication.
        /// </summary>
        private byte _indicaZalvirel;
        #endregion

        #region Constructor

        public LoginService(IHubContext<ProgressHub> progressHub, IUnitOfWork unitOfWork, ILoggerAdapter loggerAdapter, IHttpClientEvo httpClientEvo, IAdapter defaultAdapter, IDataBaseService databaseService, IRsaCriptografy rsaCryptography, IParametrosCalculoTributarioWorker parametrosCalculoTributarioWorker)
        {
            _progressHub = progressHub;
            _loggerAdapter = loggerAdapter;
            _loginInfo = new LoginInfo();
            _loginModel = new LoginModel();
            _unitOfWork = unitOfWork;
            _httpClientEvo = httpClientEvo;
            _defaultAdapter = defaultAdapter;
            _dataBaseService = databaseService;
            _rsaCryptography = rsaCryptography;
            _parametrosCalculoTributarioWorker = parametrosCalculoTributarioWorker;
            ConfigurationAppSettings.GetCurrentAppSettings();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Passed to SetIsOnRenrilixAsync. It is a separate value from the usingConfiguration
        /// parameter of StartAsync, which never sets it.
        /// </summary>
        public bool UsingConfiguration { get; set; }

        /// <summary>
        /// Prefills the login form from the stored Autenticacao record. The view model comes back
        /// untouched when no database exists. Stored passwords are decrypted only when they are
        /// non-empty.
        /// </summary>
        public async Task<ViewModels.LoginViewModel> GetCredentialsAsync(ViewModels.LoginViewModel loginViewModel)
        {
            DatabaseFactory databaseFactory = DatabaseFactory.Create(_unitOfWork);
            bool dataBaseExists = await databaseFactory.VerificaSeExisteBancoDeDadosAsync();
            if (!dataBaseExists)   
                return loginViewModel;

            Autenticacao credentials = await _unitOfWork.AutenticacaoRepository.GetAutenticacaoWithoutDecryptAsync();

            loginViewModel.UserName = credentials.UserName;
            if (!string.IsNullOrEmpty(credentials.Password)) 
                loginViewModel.Password = UtilCommon.DecriptyPassword(credentials.Password);
            // When the proxy is stored as disabled, the proxy fields on the view model keep
            // whatever values they already had.
            if (credentials.Proxy_Utiliza == LoginConstants.ProxyDisabled)
                return loginViewModel;
            loginViewModel.EnableProxy = Convert.ToBoolean(credentials.Proxy_Utiliza);
            loginViewModel.PortaProxy = credentials.Proxy_Porta;
            loginViewModel.DominioProxy = credentials.Proxy_Dominio_Usuario;
            loginViewModel.ServidorProxy = credentials.Proxy_Servidor;
            loginViewModel.UsuarioProxy = credentials.Proxy_Usuario;
            if (!string.IsNullOrEmpty(credentials.Proxy_Senha_Usuario)) 
                loginViewModel.SenhaProxy = UtilCommon.DecriptyPassword(credentials.Proxy_Senha_Usuario);

            return loginViewModel;
        }

        /// <summary>
        /// Returns an empty string when there is no database, and null when the main issuer record
        /// is missing.
        /// </summary>
        public async Task<string> GetEmissorPrincipalAsync()
        {
            DatabaseFactory databaseFactory = DatabaseFactory.Create(_unitOfWork);
            bool dataBaseExists = await databaseFactory.VerificaSeExisteBancoDeDadosAsync();
            if (!dataBaseExists)
                return string.Empty;
            
            EmissorPrincipal emissorPrincipal = await _unitOfWork.EmissorPrincipalRepository.GetEmissorPrincipalAsync();

            string cnpj = emissorPrincipal?.CNPJ;
            return cnpj;
        }

        public UrlConnectionEnv GetEnvironment()
        {
            ConfigurationAppSettings.GetCurrentAppSettings();
            // Compares the configured text with the enum member names, so only the exact strings
            // "Homolog" or "Production" are accepted. Any other value is logged and thrown.
            if (ConfigurationAppSettings.Environment == UrlConnectionEnv.Homolog.ToString())
                return UrlConnectionEnv.Homolog;
            if (ConfigurationAppSettings.Environment == UrlConnectionEnv.Production.ToString())
                return UrlConnectionEnv.Production;

            var message = "O ambiente informado não é válido";
            var exception = new InvalidOperationException(message);
            _loggerAdapter.LogAsError(exception, memberName: nameof(GetEnvironment));

            throw exception;
        }

        public LoginModel GetLoginModel() => _loginModel;

        public async Task<bool> HasAuthenticationAsync()
        {
            // Both DataBaseIsReady and DataBaseExists count as usable. Otherwise HasLoginDataAsync
            // returns false without touching the repositories.
            bool dbIsReady = (ClientParameters.DataBaseStatus == DataBaseStatus.DataBaseIsReady || ClientParameters.DataBaseStatus == DataBaseStatus.DataBaseExists);
            bool hasLoginData = await HasLoginDataAsync(dbIsReady);
            bool hasAuthentication = dbIsReady && hasLoginData;
            return hasAuthentication;
        }

        public bool HasErrors()
        {
            if (!string.IsNullOrEmpty(_loginInfo.ErrorMessage))
                return true;
            return false;
        }

        /// <summary>
        /// Needs a stored user name, a stored password that is checked while still encrypted, and a
        /// main issuer CNPJ, all non-empty.
        /// </summary>
        public async Task<bool> HasLoginDataAsync(bool dbReadyOrExists)
        {
            if (!dbReadyOrExists)
                return false;

            var authentication = await _unitOfWork.AutenticacaoRepository.GetAutenticacaoWithoutDecryptAsync();
            var emissorPrincipal = await _unitOfWork.EmissorPrincipalRepository.GetEmissorPrincipalAsync();

            // A null authentication record or main issuer from the repositories returns false.
            var isAuthenticated = !string.IsNullOrEmpty(authentication?.UserName) && !string.IsNullOrEmpty(authentication?.Password) && !string.IsNullOrEmpty(emissorPrincipal?.CNPJ);
            return isAuthenticated;
        }

        /// <summary>
        /// Returns false for an empty CNPJ or an unknown issuer. Otherwise it reads the JSON in
        /// dadosEmissor: Ambiente_Homologacao equal to 1 gives true, and 0 or any other value gives
        /// false.
        /// </summary>
        public async Task<bool> IsHomologationAsync(string cnpj)
        {
            if (string.IsNullOrEmpty(cnpj))
                return false;

            var emit = await _unitOfWork.EmitRepository.GetEmitByCNPJAsync(cnpj);
            if (emit is null)
                return false;

            DadosEmissor dadosEmissorConfiguracoes = JsonSerializerHelper.Deserialize<DadosEmissor>(emit.dadosEmissor);

            return dadosEmissorConfiguracoes.Ambiente_Homologacao == 1;
        }

        public async Task LogoutAsync(HttpContext httpContext)
        {
            await httpContext.SignOutAsync(ConfigurationAppSettings.LoginOptions.IdentitySchemeName);
        }

        /// <summary>
        /// Passes an empty message, so Message keeps its previous text and the new error goes out
        /// together with it.
        /// </summary>
        public async Task SendErrorMessageToClientAsync(string message)
        {
            _loginInfo.ErrorMessage = message;
            await SendMessageToClientAsync("");
        }

        public async Task SendMessageToClientAsync(string message = "")
        {
            // While an error is set, progress text is dropped. Clients then see the last progress
            // message next to the error.
            if (!string.IsNullOrEmpty(message) && !HasErrors())
                _loginInfo.Message = message;

            if (_progressHub != null)
                await _progressHub.Clients.All.SendAsync("ReceiveMessage", _loginInfo);
        }

        /// <summary>
        /// Must be called before retrying a login, because StartAsync does nothing while an error
        /// is pending.
        /// </summary>
        public void SetErrorMessageNull()
        {
            _loginInfo.ErrorMessage = null;
        }

        /// <summary>
        /// Stores the AuthConfig values and then always takes the first-login path, because
        /// usingConfiguration is passed as true.
        /// </summary>
        public async Task StartAsync(ViewModels.LoginViewModel loginViewModel, HttpContext httpContext, AuthConfig authConfig)
        {
            _indicaZalvirel = authConfig.IsOnRenrilix;
            _customAuthUrl = authConfig.CustomAuthUrl;

            await StartAsync(loginViewModel, httpContext, usingConfiguration: true);
        }

        public async Task StartAsync(ViewModels.LoginViewModel loginViewModel, HttpContext httpContext, bool usingConfiguration = false)
        {
            // A leftover error from an earlier attempt turns the whole call into a no-op.
            if (HasErrors())
                return;

            bool isUsingStoredCredentials = usingConfiguration == false;

            // The returning-user path needs both the flag being false and stored login data. For
            // example, stored data with usingConfiguration true still goes to the first-login
            // branch.
            if (isUsingStoredCredentials && await HasAuthenticationAsync())
            {
                EmissorPrincipal emissorPrincipal = await _unitOfWork.EmissorPrincipalRepository.GetEmissorPrincipalAsync();
                await LoginAsync(loginViewModel, emissorPrincipal);
                await ConfigureIdentityAsync(httpContext);
                // Issuers and tax parameters are refreshed only when no step recorded an error.
                if (!HasErrors())
                    await EmissoresManagementAsync();
            }
            else
            {
                // SetEnvironmentAsync throws for an environment other than Homolog or Production,
                // before any network call. ConfigureIdentityAsync skips sign-in if either later
                // step set an error.
                await SetEnvironmentAsync(loginViewModel);
                await FirstLoginAsync(loginViewModel);
                await ConfigureIdentityAsync(httpContext);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Builds authentication data that holds only the proxy fields and no user credentials. It
        /// is used when probing an endpoint through a proxy.
        /// </summary>
        private static DadosAutenticacao SetProxyConfiguration(ViewModels.LoginViewModel loginViewModel) => new DadosAutenticacao()
        {
            ProxyUtiliza = loginViewModel.EnableProxy,
            ProxyPorta = loginViewModel.PortaProxy,
            ProxyDominioUsuario = loginViewModel.DominioProxy,
            ProxySenhaUsuario = loginViewModel.SenhaProxy,
            ProxyServidor = loginViewModel.ServidorProxy,
            ProxyUsuario = loginViewModel.UsuarioProxy,
        };

        /// <summary>
        /// Builds the login model from the stored communication URL and authenticates. It then
        /// registers PDV activation and fetches issuers, and these two steps run whether
        /// authentication succeeded or not.
        /// </summary>
        private async Task<LoginInfo> CheckLoginAuthAsync(ViewModels.LoginViewModel loginViewModel)
        {
            await SendMessageToClientAsync(message: "Realizando a autenticação");

            if (HasErrors())
                return _loginInfo;

            await SetLoginModelAsync(loginViewModel);

            await LoginAsync(loginViewModel);

            if (_loginModel.IsAuthenticated)
            {
                _loginInfo.Message = "Login realizado com sucesso!";
                _loggerAdapter.LogAsInformation(_loginInfo.Message, memberName: "CheckLoginAuthAsync");
            }
            else
            {
                // Prefers the message set by LoginAsync, such as the text for repeated
                // authentications, over the generic failure text.
                if (!string.IsNullOrEmpty(_loginModel.Message))
                    _loginInfo.ErrorMessage = _loginModel.Message;
                else
                    _loginInfo.ErrorMessage = "Ocorreu um erro ao realizar o login";

                _loggerAdapter.LogAsError(new Exception(_loginInfo.ErrorMessage), "Erro inesperado", memberName: "CheckLoginAuthAsync");
            }

            // Ao realizar o login, registra a ativação do PDV.
            await _dataBaseService.ConfigureActivationPDVAsync();

            await SendMessageToClientAsync(message: "Buscando emissores");

            await UpdateEmissoresAsync();

            return _loginInfo;
        }

        /// <summary>
        /// First-login variant. The model URL comes from _communicationEnvUrl, failures always get
        /// the generic text, and there is no activation or issuer fetch.
        /// </summary>
        private async Task<LoginInfo> CheckLoginAuthFirstLoginAsync(ViewModels.LoginViewModel loginViewModel)
        {
            await SendMessageToClientAsync(message: "Realizando a autenticação");

            if (HasErrors())
                return _loginInfo;

            SetLoginModelFirstLogin(loginViewModel);

            await LoginAsync(loginViewModel);

            if (_loginModel.IsAuthenticated)
            {
                _loginInfo.Message = "Login realizado com sucesso!";
                _loggerAdapter.LogAsInformation(_loginInfo.Message, memberName: "CheckLoginAuthFirstLoginAsync");
            }
            else
            {
                _loginInfo.ErrorMessage = "Ocorreu um erro ao realizar o login";
                _loggerAdapter.LogAsError(new Exception(_loginInfo.ErrorMessage), "Erro inesperado", memberName: "CheckLoginAuthFirstLoginAsync");
            }

            return _loginInfo;
        }

        /// <summary>
        /// Tries the stored communication URL first. If that fails, the error is set and execution
        /// falls through to TryConnectUrl, whose success clears the error. For example, with the
        /// stored URL down and production reachable, no error remains and _communicationEnvUrl
        /// holds the production URL.
        /// </summary>
        private async Task<LoginInfo> CheckUrlEnvironmentEmissorAsync(ViewModels.LoginViewModel loginViewModel)
        {
            await SendMessageToClientAsync(message: "Verificando a comunicação com a Nuvem");

            if (HasErrors())
                return _loginInfo;

            var comunicacoes = await _unitOfWork.ComunicacaoRepository.GetLastComunicacaoAsync();
            if (comunicacoes != null && !string.IsNullOrEmpty(comunicacoes.URL))
            {
                var urlExists = TryConnectWithUrlEmissor(loginViewModel, comunicacoes.URL);
                if (!urlExists)
                    _loginInfo.ErrorMessage = ErrorMessage;
                else
                    return _loginInfo;
            }
            

            // Also reached when no communication record exists or its URL is empty.
            if (!TryConnectUrl(loginViewModel))
                _loginInfo.ErrorMessage = ErrorMessage;

            return _loginInfo;
        }

        private async Task<LoginInfo> CheckUrlEnvironmentFirstLoginAsync(ViewModels.LoginViewModel loginViewModel)
        {
            await SendMessageToClientAsync(message: "Verificando a comunicação com a Nuvem");

            if (HasErrors())
                return _loginInfo;

            if (!TryConnectUrl(loginViewModel))
                _loginInfo.ErrorMessage = ErrorMessage;

            return _loginInfo;
        }

        /// <summary>
        /// Saves the background-services token from the login model. An existing record keeps its
        /// URL and gets only the new token; when no record exists, a new active record is created
        /// with the model's URL.
        /// </summary>
        private async Task<LoginInfo> ComunicacaoVerifyAsync()
        {
            if (HasErrors())
                return _loginInfo;

            var url = _loginModel.UrlConnection;
            var comunicacao = await _unitOfWork.ComunicacaoRepository.GetLastComunicacaoAsync();
            if (comunicacao != null)
            {
                await SendMessageToClientAsync(message: "Atualizando a URL de comunicação");

                comunicacao.token_autenticacao = _loginModel.BackgroundServicesCommunicationToken;
                await _unitOfWork.ComunicacaoRepository.UpdateInDataBaseAndCacheAsync(comunicacao);
            }
            else
            {
                await SendMessageToClientAsync(message: "Salvando a URL de comunicação");

                comunicacao = new Comunicacoes { inativo = 0, ordem = 0, Em_Uso = 1, Indica_PDE = 0, URL = url, token_autenticacao = _loginModel.BackgroundServicesCommunicationToken };
                await _unitOfWork.ComunicacaoRepository.SaveAsync(comunicacao);
            }

            return _loginInfo;
        }

        /// <summary>
        /// Issues a principal with a single name claim. The session is non-persistent and expires
        /// after the configured number of minutes.
        /// </summary>
        private async Task ConfigureIdentityAsync(HttpContext httpContext)
        {
            if (HasErrors())
                return;

            var claims = new List<Claim>
                {
                    new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", _loginModel.UserName)
                };
            var identity = new ClaimsIdentity(claims, "Client.Identity.Login");
            var userPrincipal = new ClaimsPrincipal(identity);

            await httpContext.SignInAsync(userPrincipal,
            new AuthenticationProperties
            {
                IsPersistent = false,
                ExpiresUtc = DateTime.Now.AddMinutes(ConfigurationAppSettings.LoginOptions.TimeoutLoginInMinutes)
            });
        }

        /// <summary>
        /// Uses the environment URL when no communication is stored. It returns the stored URL when
        /// one is present, and the environment URL when a record exists with an empty URL.
        /// </summary>
        private string DefineConnectionUrl(Comunicacoes comunicacoes)
        {
            if (comunicacoes is null)
                return _communicationEnvUrl;
            if (!string.IsNullOrEmpty(comunicacoes.URL))
                return comunicacoes.URL;
            return _communicationEnvUrl;
        }

        /// <summary>
        /// Updates issuers first and then loads tax parameters, which read the main issuer and
        /// communication records.
        /// </summary>
        private async Task EmissoresManagementAsync()
        {
            await SendMessageToClientAsync(message: "Gerenciando emissores...");
            await _defaultAdapter.AtualizaEmissoresMidAsync(isBackgroundWorker: false);
            
            await SendMessageToClientAsync(message: "Buscando parâmetros tributários");
            await GetParametrosCalculoTributarioAsync();
        }

        private async Task FirstLoginAsync(ViewModels.LoginViewModel loginViewModel)
        {
            await CheckUrlEnvironmentFirstLoginAsync(loginViewModel);
            await CheckLoginAuthFirstLoginAsync(loginViewModel);
        }

        /// <summary>
        /// Builds RSA keys from the first eight characters of the main issuer CNPJ. For example,
        /// "12345678000199" gives "12345678". The stored communication URL and the public key are
        /// then handed to the worker. A CNPJ shorter than eight characters makes the range slice
        /// throw.
        /// </summary>
        private async Task GetParametrosCalculoTributarioAsync()
        {
            var comunicacao = _unitOfWork.ComunicacaoRepository.GetLastComunicacaoAsync()?.Result;
            var emissorPrincipal = _unitOfWork.EmissorPrincipalRepository.GetEmissorPrincipalAsync()?.Result;
            var securityKeys = await _rsaCryptography.GenerateKeysForEmissorAsync(emissorPrincipal.CNPJ[..8]);
            await _parametrosCalculoTributarioWorker.GetAndSaveAsync(comunicacao.URL, securityKeys.PublicKey);
        }

        /// <summary>
        /// Turns the outcome of TryAuthenticationAsync into flags. A too-many-requests failure sets
        /// only Message and leaves IsAuthenticated as it was. Any other exception sets it to false,
        /// and success sets it to true.
        /// </summary>
        private async Task LoginAsync(ViewModels.LoginViewModel loginViewModel)
        {
            try
            {
                await TryAuthenticationAsync(loginViewModel);
            }
            catch (TooManyRequestsException ex)
            {
                _loggerAdapter.LogAsError(ex, "Erro inesperado", memberName: nameof(LoginAsync));
                _loginModel.Message = "Múltiplas autenticações para o mesmo usuário";
                return;
            }
            catch (Exception ex)
            {
                _loginModel.IsAuthenticated = false;
                _loggerAdapter.LogAsError(ex, "Erro inesperado", memberName: "LoginAsync");
                return;
            }

            _loginModel.IsAuthenticated = true;
        }

        private async Task LoginAsync(ViewModels.LoginViewModel loginViewModel, EmissorPrincipal emissorPrincipal)
        {
            // The comparison is ordinal and case-sensitive. A different CNPJ typed by the user
            // replaces the stored main issuer before any check runs.
            if (!string.Equals(emissorPrincipal.CNPJ, loginViewModel.EmissorPrincipalCNPJ, StringComparison.Ordinal))
            {
                emissorPrincipal.CNPJ = loginViewModel.EmissorPrincipalCNPJ;

                await SendMessageToClientAsync(message: "Atualizando o emissor principal");
                await _unitOfWork.EmissorPrincipalRepository.AtualizaEmissorPrincipalAsync(emissorPrincipal);
            }

            // Order matters. The URL check sets _communicationEnvUrl, LoginVerifyAsync saves the
            // typed credentials and proxy, CheckLoginAuthAsync authenticates, and
            // ComunicacaoVerifyAsync stores the resulting token.
            await CheckUrlEnvironmentEmissorAsync(loginViewModel);
            await LoginVerifyAsync(loginViewModel);
            await CheckLoginAuthAsync(loginViewModel);
            await ComunicacaoVerifyAsync();
        }

        /// <summary>
        /// If the user name or password differs from the stored ones, all issuers are removed. The
        /// stored record is then overwritten with the view model's credentials and proxy settings.
        /// </summary>
        private async Task<LoginInfo> LoginVerifyAsync(ViewModels.LoginViewModel loginViewModel)
        {
            if (HasErrors())
                return _loginInfo;

            Autenticacao authentication = await _unitOfWork.AutenticacaoRepository.GetAutenticacaoWithoutDecryptAsync();
            bool hasBeenChanged = UsernameOrPasswordHasBeenChanged(authentication.UserName, authentication.Password, loginViewModel);
            await RemoveEmissoresAsync(hasBeenChanged);

            // Maps the boolean proxy choice onto the LoginConstants values that
            // GetCredentialsAsync checks later.
            authentication.Proxy_Utiliza = loginViewModel.EnableProxy == true ? LoginConstants.ProxyEnabled : LoginConstants.ProxyDisabled;
            authentication.Proxy_Dominio_Usuario = loginViewModel.DominioProxy;
            authentication.Proxy_Porta = loginViewModel.PortaProxy;
            authentication.Proxy_Senha_Usuario = loginViewModel.SenhaProxy;
            authentication.Proxy_Servidor = loginViewModel.ServidorProxy;
            authentication.Proxy_Usuario = loginViewModel.UsuarioProxy;
            authentication.UserName = loginViewModel.UserName;
            authentication.Password = loginViewModel.Password;

            await SendMessageToClientAsync(message: "Obtendo informações de login");
            await _unitOfWork.AutenticacaoRepository.UpdateAsync(authentication);

            return _loginInfo;
        }

        private async Task RemoveEmissoresAsync(bool hasBeenChanged)
        {
            if (!hasBeenChanged)
                return;

            // Deletes every row of EMIT, so issuers are fetched again under the new account.
            await _unitOfWork.EmitRepository.ExecuteSqlAsync("DELETE FROM EMIT;");
        }

        private async Task SetEnvironmentAsync(ViewModels.LoginViewModel loginViewModel)
        {
            await SendMessageToClientAsync(message: "Configurando ambiente de conexão.");

            // Only Homolog and Production are accepted. Each writes its enum name into the
            // settings through ConfigureEnvironment.
            if (loginViewModel.UrlConnection == UrlConnectionEnv.Homolog)
            {
                ConfigurationAppSettings.ConfigureEnvironment(UrlConnectionEnv.Homolog.ToString());
                return;
            }

            if (loginViewModel.UrlConnection == UrlConnectionEnv.Production)
            {
                ConfigurationAppSettings.ConfigureEnvironment(UrlConnectionEnv.Production.ToString());
                return;
            }

            string message = "O ambiente informado não é válido";
            var exception = new InvalidOperationException(message);
            _loggerAdapter.LogAsError(exception, memberName: nameof(SetEnvironmentAsync));

            throw exception;
        }

        /// <summary>
        /// Copies the user's input into the shared model. Through DefineConnectionUrl, the stored
        /// communication URL wins over _communicationEnvUrl.
        /// </summary>
        private async Task SetLoginModelAsync(ViewModels.LoginViewModel loginViewModel)
        {
            _loginModel.CNPJ = loginViewModel.EmissorPrincipalCNPJ;
            _loginModel.UserName = loginViewModel.UserName;
            _loginModel.Password = loginViewModel.Password;
            _loginModel.ApplicationId = ConfigurationAppSettings.CommunicationOptions.ApplicationId;

            _loginModel.ProxyEnabled = loginViewModel.EnableProxy;
            _loginModel.ProxyPassword = loginViewModel.SenhaProxy;
            _loginModel.ProxyPort = loginViewModel.PortaProxy;
            _loginModel.ProxyServer = loginViewModel.ServidorProxy;
            _loginModel.ProxyUser = loginViewModel.UsuarioProxy;
            _loginModel.ProxyUserDomain = loginViewModel.DominioProxy;
            
            var comunicacoes = await _unitOfWork.ComunicacaoRepository.GetLastComunicacaoAsync();
            _loginModel.UrlConnection = DefineConnectionUrl(comunicacoes);
        }

        private void SetLoginModelFirstLogin(ViewModels.LoginViewModel loginViewModel)
        {
            _loginModel.CNPJ = loginViewModel.EmissorPrincipalCNPJ;
            _loginModel.UserName = loginViewModel.UserName;
            _loginModel.Password = loginViewModel.Password;
            _loginModel.ApplicationId = ConfigurationAppSettings.CommunicationOptions.ApplicationId;
            // Relies on CheckUrlEnvironmentFirstLoginAsync having run first, because that check is
            // what sets _communicationEnvUrl.
            _loginModel.UrlConnection = _communicationEnvUrl;

            _loginModel.ProxyEnabled = loginViewModel.EnableProxy;
            _loginModel.ProxyPassword = loginViewModel.SenhaProxy;
            _loginModel.ProxyPort = loginViewModel.PortaProxy;
            _loginModel.ProxyServer = loginViewModel.ServidorProxy;
            _loginModel.ProxyUser = loginViewModel.UsuarioProxy;
            _loginModel.ProxyUserDomain = loginViewModel.DominioProxy;
        }

        /// <summary>
        /// Authenticates against _loginModel.UrlConnection. The public key is removed and checked
        /// again, the payload is built and sent, and the database is updated only when it is ready.
        /// Every failure is logged and rethrown, so LoginAsync can decide the result.
        /// </summary>
        private async Task TryAuthenticationAsync(ViewModels.LoginViewModel loginViewModel)
        {
            DadosAutenticacao dadosAutenticacao = new DadosAutenticacao
            {
                UserName = loginViewModel.UserName,
                Password = loginViewModel.Password,
                ProxyUtiliza = loginViewModel.EnableProxy,
                ProxyPorta = loginViewModel.PortaProxy,
                ProxyDominioUsuario = loginViewModel.DominioProxy,
                ProxySenhaUsuario = loginViewModel.SenhaProxy,
                ProxyServidor = loginViewModel.ServidorProxy,
                ProxyUsuario = loginViewModel.UsuarioProxy
            };

            var messageFail = string.Empty;
            var isError = default(bool);
            UtilCommon util = new UtilCommon(_unitOfWork, _loggerAdapter, _httpClientEvo);

            try
            {
                await util.SetIsOnRenrilixAsync(ClientParameters.DataBaseIsReady, _indicaZalvirel, UsingConfiguration);
                await util.RemovePublicKeyAsync(ClientParameters.DataBaseIsReady);

                var autenticacao = await util.VerifyExistenceOfPublicKeyAsync(_loginModel.UrlConnection, ClientParameters.DataBaseIsReady);
                // Change detection runs before the record's credentials are overwritten with the
                // typed values. Otherwise the comparison would always see a match.
                var hasBeenChanged = UsernameOrPasswordHasBeenChanged(autenticacao.UserName, autenticacao.Password, loginViewModel);

                autenticacao.UserName = dadosAutenticacao.UserName;
                autenticacao.Password = dadosAutenticacao.Password;

                await util.GenereateAuthenticationPayloadAsync(autenticacao);
                await _httpClientEvo.ExecuteAuthenticationAsync(_loginModel.UrlConnection);

                // Clears the invalid-credentials flag after a successful authentication. When
                // AppVersionIsGreaterThan returns false, the stored version is replaced with the
                // current client version.
                if (ClientParameters.DataBaseIsReady)
                {
                    await RemoveEmissoresAsync(hasBeenChanged);
                    await _unitOfWork.AutenticacaoRepository.AtualizarAutenticacaoAsync(autenticacao);

                    var configuracao = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesAsync();
                    configuracao.UsuarioSenhaInvalidos = false;

                    var isGreaterThan = VersionInfo.AppVersionIsGreaterThan(configuracao.versao);
                    if (isGreaterThan == false)
                        configuracao.versao = VersionInfo.ClientApplicationVersion.ToString();

                    await _unitOfWork.ConfiguracaoRepository.UpdateConfiguracoesAsync(configuracao);
                }
            }
            catch (TooManyRequestsException e)
            {
                _loggerAdapter.LogAsError(e, "Erro inesperado", memberName: nameof(TryAuthenticationAsync));

                messageFail = "Múltiplas autenticações para o mesmo usuário";
                // isError stays false here, so the finally block keeps the public key and only
                // logs the failure text.
                throw;
            }
            catch (WebException ex)
            {
                var exceptionMessage = ex.Message;
                var exceptionInnerMessage = ex.InnerException?.Message;
                var exceptionType = ex.GetType().ToString();
                var exceptionStakTrace = ex.StackTrace;
                _loggerAdapter.LogAsError(ex, $"Message {exceptionMessage} ExceptionMessage {exceptionInnerMessage} ExceptionType {exceptionType} StackTrace {exceptionStakTrace}", memberName: "TryAuthenticationAsync");

                // A non-null Response means the server answered with an error. A null Response
                // means no connection was made, so the text asks the user to check the internet
                // connection.
                if (ex.Response != null)
                    messageFail = $"O Client conseguiu se conectar a Nuvem mas ocorreu o seguinte problema: {ex}";
                else
                    messageFail = "O Client não conseguiu se conectar a Nuvem: " + ex.Message + " Verifique a conexão com a internet.";

                isError = true;
                throw;
            }
            catch (Exception ex)
            {
                _loggerAdapter.LogAsError(ex, "Erro inesperado", memberName: "TryAuthenticationAsync");
                messageFail = "O Client não conseguiu se conectar a Nuvem: " + ex.Message + " Verifique a conexão com a internet.";
                isError = true;
                throw;
            }
            finally
            {
                // The public key is removed again only after WebException or general failures.
                if (isError)
                {
                    await util.RemovePublicKeyAsync(ClientParameters.DataBaseIsReady);
                }
                if (!string.IsNullOrWhiteSpace(messageFail))
                {
                    _loggerAdapter.LogAsInformation("Falha na autenticação. " + _loginModel.UrlConnection + " Exception: " + messageFail, memberName: nameof(TryAuthenticationAsync));
                }
            } 
        }

        /// <summary>
        /// Picks the URL in this order: a non-blank custom URL, then homologation when Homolog was
        /// chosen. Every other value goes to production.
        /// </summary>
        private bool TryConnectUrl(ViewModels.LoginViewModel loginViewModel)
        {
            if (!string.IsNullOrWhiteSpace(_customAuthUrl))
            {
                return TryConnectWithUrlEmissor(loginViewModel, _customAuthUrl);
            }

            if (loginViewModel.UrlConnection == UrlConnectionEnv.Homolog)
            {
                return TryConnectWithUrlEmissor(loginViewModel, ConfigurationAppSettings.CommunicationOptions.UrlHomologation);
            }
            
            return TryConnectWithUrlEmissor(loginViewModel, ConfigurationAppSettings.CommunicationOptions.UrlProduction);
        }

        /// <summary>
        /// Probes an endpoint by downloading from GetMid, using the proxy only when it is enabled.
        /// On success it also clears any earlier error, which lets a fallback URL override a failed
        /// stored one.
        /// </summary>
        private bool TryConnectWithUrlEmissor(ViewModels.LoginViewModel loginViewModel, string url)
        {
            Comunicacao comunicacao = new Comunicacao(_unitOfWork, new DadosAutorizacao(), _loggerAdapter);
            DadosAutenticacao inboundProxyConfigurations = new DadosAutenticacao();
            _communicationEnvUrl = url;
            _loggerAdapter.LogAsInformation($"Ambiente URL: {_communicationEnvUrl}", memberName: nameof(TryConnectWithUrlEmissor));
            if (loginViewModel.EnableProxy)
            {
                inboundProxyConfigurations = SetProxyConfiguration(loginViewModel);
            }

            try
            {
                // The base URL is joined directly to the path. It therefore needs a trailing '/',
                // or the segments run together.
                string urlFull = _communicationEnvUrl + "api/MIDWebApi/GetMid";
                using (var webClient = new WebClient())
                {
                    // ServicePointManager is process-wide, so this protocol setting affects every
                    // later connection in the process.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;
                    webClient.Proxy = comunicacao.ConfiguraProxy(inboundProxyConfigurations);
                    // The response body is ignored. Any exception, including an HTTP error status
                    // raised by WebClient, counts as unreachable.
                    webClient.DownloadString(urlFull);
                    _loginInfo.Message = "Comunicação com a Nuvem realizada com sucesso!";
                    _loginInfo.ErrorMessage = null;
                }
            }
            catch (Exception e)
            {
                _loggerAdapter.LogAsError(e, "Erro inesperado", memberName: nameof(TryConnectWithUrlEmissor));
                _loginInfo.ErrorMessage = "O Client não conseguiu se conectar a Nuvem. Verifique o log da aplicação.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Failures here are only recorded in LoginInfo, never thrown. The update is skipped when
        /// no main issuer exists.
        /// </summary>
        private async Task UpdateEmissoresAsync()
        {
            try
            {
                EmissorPrincipal emissorPrincipal = await _unitOfWork.EmissorPrincipalRepository.GetEmissorPrincipalAsync();

                if (emissorPrincipal != null)
                    await _defaultAdapter.AtualizaEmissoresMidAsync(isBackgroundWorker: false);
            }
            catch (Exception ex)
            {
                _loggerAdapter.LogAsError(ex, "Erro inesperado", memberName: "UpdateEmissoresAsync");
                _loginInfo.ErrorMessage = "Ocorreu um erro ao tentar buscar os emissores";
            }
        }

        private bool UsernameOrPasswordHasBeenChanged(string userName, string password, ViewModels.LoginViewModel loginViewModel)
        {
            // A blank stored password always counts as changed.
            if (string.IsNullOrWhiteSpace(password))
                return true;

            var passwordTemp = password;
            try
            {
                // If decryption fails, the stored value is compared as it is, so a stored plain
                // password can still match.
                passwordTemp = CryptographyHelper.Decrypt(password);
            }
            catch (Exception e)
            {
                _loggerAdapter.LogAsError(e, "Erro inesperado", memberName: nameof(UsernameOrPasswordHasBeenChanged));
            }

            // Both comparisons are ordinal and case-sensitive. For example, stored "abc" against
            // typed "ABC" counts as changed.
            if (userName == loginViewModel.UserName && passwordTemp == loginViewModel.Password)
                return false;

            return true;
        }

        #endregion
    }
}
