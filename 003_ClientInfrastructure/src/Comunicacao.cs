/*
 * Sends authenticated HTTP calls to a cloud service and obtains the tokens they need.
 * ExecutaHttpAsync loads the stored sign-in data and the token list held in the shared
 * DadosAutorizacao. It signs in through AuthenticateAsync when no usable token is held, sends the
 * request with the token headers, and retries once after signing in again if the response or error
 * carries a token-expiry code. AuthenticateAsync builds its payload either as a query string or as
 * an RSA-encrypted JSON body, chosen by a configuration flag that is refreshed before each use,
 * and it saves the new token when the database is ready. Timings are kept in public string
 * properties, and ExecutaHttpSAP is a separate Basic-auth path that uses neither the token nor the
 * proxy.
 */
using Client.VALNENEX.Model;
using Client.Common;
using Client.Common.Exceptions;
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Common.Util;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Security;
using Client.Tools.ApplicationSettings;
using MidaZa.Domain.Models;
using System.Diagnostics;
using System.Net;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Client.Infrastructure
{
    public class Comunicacao
    {
        /// <summary>
        /// Holds the base URL and the serialized token headers. RetornaDadosComunicacao fills it
        /// from the last saved communication, and a token expiry clears its token so that the next
        /// attempt signs in again.
        /// </summary>
        private readonly DadosAutorizacao _dadosautorizacao;
        private readonly ILoggerAdapter _logger;
        private readonly Erros _msgErros;
        /// <summary>
        /// Current credentials and proxy settings. DadosAutenticacaoAsync replaces it, and so does
        /// ConfiguraProxy when it gets a non-null argument. The payload, key and proxy methods read
        /// it, so it must be set before they run.
        /// </summary>
        private DadosAutenticacao dadosAutenticacao;
        /// <summary>
        /// Set from the configuration's Indica_Zalvirel each time DadosAutenticacaoAsync runs; when
        /// true, sign-in uses a query string and no public key.
        /// </summary>
        private bool isOnRenrilix;
        private IUnitOfWork _unitOfWork;

        public Comunicacao(IUnitOfWork unitOfWork, DadosAutorizacao dadosAutorizacao, ILoggerAdapter logger)
        {
            _unitOfWork = unitOfWork;
            _dadosautorizacao = dadosAutorizacao;
            _logger = logger;
            _msgErros = new Erros();
            // Starts empty so that the first timing appended by ExecuteHttpRequestAsync gets no
            // separator.
            Tempo_Autorizacao = "";
        }

        /// <summary>
        /// Time elapsed since ExecuteHttpRequestAsync started, rewritten after every attempt.
        /// </summary>
        public string CommunicationTime { get; private set; }
        public string Tempo_Autenticacao { get; private set; }
        /// <summary>
        /// Accumulates over the instance's lifetime: every request attempt and every ExecutaHttpSAP
        /// call appends to it.
        /// </summary>
        public string Tempo_Autorizacao { get; private set; }

        /// <summary>
        /// ERRAUT003 and ERRAUT004 mark a rejected token. With runAgain the caller gets an
        /// ExpiredTokenException it can retry on; otherwise it gets an InvalidOperationException
        /// carrying the full content.
        /// </summary>
        private static void EnsureTokenIsValid(string content, bool runAgain)
        {
            ValidateErrorToken(content, "ERRAUT003", runAgain);
            ValidateErrorToken(content, "ERRAUT004", runAgain);
        }

        private static void ValidateErrorToken(string content, string errorToken, bool runAgain)
        {
            // This is a plain substring test, so the code matches anywhere in a response body or
            // in exception text.
            if (!content.Contains(errorToken))
                return;

            if (runAgain)
                throw new ExpiredTokenException(content);

            throw new InvalidOperationException(content);
        }

        /// <summary>
        /// Always refreshes the Renrilix flag from configuration, even when data is passed in,
        /// because payload and URL choices depend on it.
        /// </summary>
        private async Task<DadosAutenticacao> DadosAutenticacaoAsync(DadosAutenticacao dadosAutenticacao)
        {
            var configuracao = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();
            isOnRenrilix = configuracao.Indica_Zalvirel == ConstsCommon.IsOnRenrilix;

            if (dadosAutenticacao != null)
                return dadosAutenticacao;

            // Reached only with a null argument: loads the stored sign-in data and fails with the
            // no-token cloud error when none exists.
            dadosAutenticacao = await _unitOfWork.AutenticacaoRepository.BuscaDadosAutenticacaoAsync();

            if (dadosAutenticacao == null)
                throw new InvalidOperationException(_msgErros.RetornaErro(CodigosErro.ERRO_NUVEM_SEM_TOKEN).xMotivo);

            return dadosAutenticacao;
        }

        /// <summary>
        /// Checks the text for the credential-rejection codes in turn. The first match marks the
        /// credentials invalid and throws, so later codes are not checked.
        /// </summary>
        private async Task EnsureUserIsValidAsync(string content, bool databaseIsReady)
        {
            await ValidateErrorAuthenticationAsync(content, "ERRAUT005", databaseIsReady);
            await ValidateErrorAuthenticationAsync(content, "ERRAUT006", databaseIsReady);
            await ValidateErrorAuthenticationAsync(content, "ERRAUT007", databaseIsReady);
            await ValidateErrorAuthenticationAsync(content, "ERRAUT008", databaseIsReady);
            await ValidateErrorAuthenticationAsync(content, "ERRAUT011", databaseIsReady);
        }

        /// <summary>
        /// timeOut is in seconds, and 0 keeps WebClientWithTimeout's own default. For GET, conteudo
        /// is appended to the URL; for other methods it is the body. GetHeaders keeps the response
        /// headers of non-GET calls in MyWebHeaderCollection.
        /// </summary>
        private async Task<string> ExecuteHttpRequestAsync(TipoHttp t, string api, string conteudo, string contentType, int timeOut, bool GetHeaders, string publicKey = null)
        {
            var totalTime = new Stopwatch();
            totalTime.Start();

            var url = _dadosautorizacao.UrlAutorizacao;
            var dtInicio = DateTime.Now;
            var tentativas = 0;
            string result = "";

            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;
            // Starts true so that the first token expiry reported through a WebException triggers
            // one retry. It is set false on any expiry, so a second expiry ends the call.
            bool Run_Again = true;

            // Loops only to retry after a token expiry: success breaks out, and every other error
            // leaves through an exception. Both expiry guards turn off after the first attempt or
            // the first expiry, so at most one retry happens.
            while (true)
            {
                tentativas++;

                // Reloads the stored sign-in data and the Renrilix flag on every attempt, so a
                // retry sees the current configuration.
                dadosAutenticacao = await DadosAutenticacaoAsync(null);

                // A missing or unparsable token forces a sign-in, and the freshly returned headers
                // are used for this attempt.
                var (precisaAutenticar, tokenResult) = GetToken();
                if (precisaAutenticar)
                {
                    tokenResult = await AuthenticateAsync(null, url);
                }

                //Realiza a comunicação
                try
                {
                    var webClient = new WebClientWithTimeout();

                    // define time out
                    if (timeOut != 0) webClient.TimeOut = timeOut * 1000;

                    //configura o proxy nessa propriedade
                    webClient.Proxy = ConfiguraProxy(dadosAutenticacao);

                    // api is appended directly to the base URL, with no separator added.
                    var urlPost = url + api;
                    ServicePointManager.FindServicePoint(new Uri(urlPost));
                    ServicePointManager.Expect100Continue = false;

                    // monta o cabeçalho
                    if (t != TipoHttp.Get)
                        webClient.Headers[HttpRequestHeader.ContentType] = contentType;

                    // Each of the first five maps in the token list becomes one header, taking the
                    // map's first key and last value. A list with fewer than five maps throws, and
                    // the error leaves as InvalidOperationException.
                    webClient.Headers.Add(tokenResult[0].Keys.First(), tokenResult[0].Values.Last());
                    webClient.Headers.Add(tokenResult[1].Keys.First(), tokenResult[1].Values.Last());
                    webClient.Headers.Add(tokenResult[2].Keys.First(), tokenResult[2].Values.Last());
                    webClient.Headers.Add(tokenResult[3].Keys.First(), tokenResult[3].Values.Last());
                    webClient.Headers.Add(tokenResult[4].Keys.First(), tokenResult[4].Values.Last());
                    if (!string.IsNullOrWhiteSpace(publicKey))
                        webClient.Headers.Add(ConstsCommon.HeaderXPublicKey, publicKey);

                    webClient.Encoding = new UTF8Encoding();

                    dtInicio = DateTime.Now;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;

                    // Cleared before every attempt so that headers from an earlier call never
                    // remain; only a non-GET call with GetHeaders sets it again.
                    MyWebHeaderCollection = null;

                    if (t == TipoHttp.Get)
                        result = webClient.DownloadString(urlPost + conteudo);
                    else
                    {
                        result = webClient.UploadString(urlPost, conteudo);

                        if (GetHeaders)
                            MyWebHeaderCollection = webClient.ResponseHeaders;
                    }

                    // Only the first attempt may report an expired token for a retry; on later
                    // attempts the same code ends the call.
                    EnsureTokenIsValid(result, tentativas == 1);

                    // A successful response clears the stored invalid-credentials flag.
                    await Marca_Usuario_Senha_InvalidosAsync(false);

                    break;
                }
                catch (ExpiredTokenException)
                {
                    Run_Again = false;
                    _logger.LogAsInformation("result", result);
                    // Dropping the token makes GetToken ask for a new sign-in on the next pass;
                    // the finally block still records this attempt's timing.
                    _dadosautorizacao.TokenAutorizacao = null;
                    continue;
                }
                catch (WebException WEx)
                {
                    // Token codes may appear in the inner exception's message or anywhere in the
                    // full exception text, so both are checked.
                    string Inner_Exception = WEx.InnerException?.Message;

                    try
                    {
                        if (!string.IsNullOrEmpty(Inner_Exception))
                            EnsureTokenIsValid(Inner_Exception, Run_Again);

                        EnsureTokenIsValid(WEx.ToString(), Run_Again);

                        // A WebException without a token code ends the call with its error.
                        throw new InvalidOperationException(WEx.Message);
                    }
                    catch (ExpiredTokenException)
                    {
                        Run_Again = false;
                        _dadosautorizacao.TokenAutorizacao = null;
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    // An InvalidOperationException from a second token expiry in the response, or
                    // from a short token list, also ends here and is rethrown with only its
                    // message.
                    _logger.LogAsError(ex, "Erro inesperado");
                    throw new InvalidOperationException(ex.Message);
                }
                finally
                {
                    CommunicationTime = totalTime.Elapsed.Duration().ToString();

                    // While Tempo_Autorizacao is blank the time is appended alone. After that,
                    // each attempt adds ' | n =' with its attempt number before the time, e.g. ' |
                    // 2 =' for a retry.
                    Tempo_Autorizacao +=
                        (string.IsNullOrWhiteSpace(Tempo_Autorizacao) ? "" : $" | {tentativas} =") +
                        InfrastructureUtil.Tempo_Processamento(dtInicio);
                }
            }

            return result;
        }

        private async Task<string> GenerateAuthenticationPayloadAsync(string publicKey, bool databaseIsReady)
        {
            // A payload stored with the sign-in data is reused as it is, which skips the key and
            // the encryption.
            if (!string.IsNullOrWhiteSpace(dadosAutenticacao.AuthenticationPayload))
                return dadosAutenticacao.AuthenticationPayload;

            if (isOnRenrilix)
            {
                // Renrilix sign-in sends credentials in the query string, so only the password is
                // escaped here.
                return $"?userName={dadosAutenticacao.UserName}&password={Uri.EscapeDataString(dadosAutenticacao.Password)}&applicationId={"YOUR-APPLICATION-ID"}";
            }

            // JsonEncodedText escapes quotes and control characters in the credentials, and null
            // values become empty strings.
            string authJson = $"{{ \"UserName\":\"{JsonEncodedText.Encode(dadosAutenticacao.UserName ?? string.Empty)}\",\"Password\":\"{JsonEncodedText.Encode(dadosAutenticacao.Password ?? string.Empty)}\" }}";

            // The imported key replaces the key size given here. The base64 key must be in PKCS#1
            // RSAPublicKey form, and with OAEP-SHA256 the JSON must fit the key's limit, which is
            // 190 bytes for a 2048-bit key.
            using var rsa = RSA.Create(2048);
            rsa.ImportRSAPublicKey(Convert.FromBase64String(publicKey), out _);
            var encryptedBytes = rsa.Encrypt(Encoding.UTF8.GetBytes(authJson), RSAEncryptionPadding.OaepSHA256);
            var encryped = Convert.ToBase64String(encryptedBytes);

            // The ciphertext is base64, so it can go into the JSON string without escaping.
            authJson = "{ \"AuthenticationPayload\":\"" + encryped + "\" }";

            // When the database is ready, the key and the finished payload are written back to the
            // stored authentication record.
            if (databaseIsReady)
            {
                var autenticacao = await _unitOfWork.AutenticacaoRepository.GetAutenticacaoWithoutDecryptAsync();
                autenticacao.PublicKey = publicKey;
                autenticacao.AuthenticationPayload = authJson;
                await _unitOfWork.AutenticacaoRepository.SaveAuthenticationWithoutEncryptAsync(autenticacao);
            }

            return authJson;
        }

        /// <summary>
        /// Returns null for Renrilix, which needs no key; otherwise a stored key is reused before
        /// asking the server.
        /// </summary>
        private string GetPublicKey(string url, WebClientWithTimeout webClient)
        {
            if (isOnRenrilix)
                return null;

            if (!string.IsNullOrWhiteSpace(dadosAutenticacao.PublicKey))
                return dadosAutenticacao.PublicKey;

            try
            {
                string urlGetPublicKey = url + "services/getpublickey";
                ServicePointManager.FindServicePoint(new Uri(urlGetPublicKey));
                // Uses the sign-in client, so the same proxy and 10-second timeout apply.
                var json = webClient.DownloadString(urlGetPublicKey);

                if (string.IsNullOrEmpty(json))
                    throw new AuthenticationException("api não retornou publicKey");

                using var jsonDocument = JsonDocument.Parse(json);
                // Only the first property of the response object is read. It must be named
                // publicKey, otherwise the whole body is thrown as the error; an empty object
                // makes First throw.
                var property = jsonDocument.RootElement.EnumerateObject().First();

                if (property.Name != "publicKey")
                    throw new AuthenticationException(json);

                return property.Value.ToString();
            }
            catch (Exception ex)
            {
                // Every failure, including the checks above, is logged and rethrown unchanged.
                _logger.LogAsError(ex, "Erro inesperado");
                throw;
            }
        }

        /// <summary>
        /// A missing token and one that fails to deserialize both mean a sign-in is needed; a parse
        /// failure is logged, not thrown.
        /// </summary>
        private (bool precisaAutenticar, List<Dictionary<string, string>> ListaHeaders) GetToken()
        {
            if (string.IsNullOrWhiteSpace(_dadosautorizacao.TokenAutorizacao))
                return (true, null);

            try
            {
                return (false, JsonSerializerHelper.Deserialize<List<Dictionary<string, string>>>(_dadosautorizacao.TokenAutorizacao));
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Erro inesperado");
                return (true, null);
            }
        }

        /// <summary>
        /// Reads the current configuration, sets only the invalid-credentials flag, and writes the
        /// configuration back to the database and cache.
        /// </summary>
        private async Task Marca_Usuario_Senha_InvalidosAsync(bool bInvalido)
        {
            // Salva indicador de senha inválida no banco
            var configuracao = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();
            configuracao.UsuarioSenhaInvalidos = bInvalido;
            await _unitOfWork.ConfiguracaoRepository.UpdateConfiguracoesInDatabaseAndCacheAsync(configuracao);
        }

        private async Task ValidateErrorAuthenticationAsync(string content, string errorAuthentication, bool databaseIsReady)
        {
            if (!content.Contains(errorAuthentication))
                return;

            // Without a ready database the flag is not stored, but the exception is still thrown.
            if (databaseIsReady)
                await Marca_Usuario_Senha_InvalidosAsync(true);

            throw new InvalidUsernamePasswordException(content);
        }

        /// <summary>
        /// Signs in against url and returns the token header list. A null dados_Autenticacao loads
        /// the stored sign-in data, and a false databaseIsReady skips the payload, flag and token
        /// writes.
        /// </summary>
        public async Task<List<Dictionary<string, string>>> AuthenticateAsync(DadosAutenticacao dados_Autenticacao, string url, bool databaseIsReady = true)
        {
            var dtInicio = DateTime.Now;

            dadosAutenticacao = await DadosAutenticacaoAsync(dados_Autenticacao);

            // The timeout is ten seconds, given in milliseconds, and the proxy comes from the
            // sign-in data just loaded.
            var webClient = new WebClientWithTimeout
            {
                TimeOut = 10000,
                Proxy = ConfiguraProxy(dadosAutenticacao)
            };


            string urlPostAuthentication = null;

            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;

                // The key is fetched first because the non-Renrilix payload is encrypted with it.
                var publicKey = GetPublicKey(url, webClient);
                var authJson = await GenerateAuthenticationPayloadAsync(publicKey, databaseIsReady);

                urlPostAuthentication = url + "auth/authentication";

                if (isOnRenrilix)
                {
                    urlPostAuthentication = url + "Beltaro-TCS0101-BO-TcsAutorizacao-TcsAutorizacaoDomainService.svc/json/AuthenticateJson";
                }

                ServicePointManager.FindServicePoint(new Uri(urlPostAuthentication));
                webClient.Encoding = System.Text.Encoding.UTF8;
                webClient.Headers[HttpRequestHeader.ContentType] = "application/json";

                string result;

                // Renrilix takes the payload as a GET query string; the other service takes it as
                // a JSON POST body.
                if (isOnRenrilix)
                    result = webClient.DownloadString(urlPostAuthentication + authJson);
                else
                    result = webClient.UploadString(urlPostAuthentication, authJson);

                //Valida o retorno
                var tokenResult = Authentication.InitializeFromResponseJson(result, ConfigurationAppSettings.CommunicationOptions.ApplicationId);
                // Serialized as a list of string maps, the same shape GetToken deserializes.
                var jsonToken = JsonSerializerHelper.Serialize(tokenResult.AuthenticateJsonResult);

                // Grava o login no banco
                if (databaseIsReady)
                    await _unitOfWork.ComunicacaoRepository.SaveTokenAsync(url, jsonToken);

                // Set only on success, so a failed sign-in leaves the earlier value in place.
                Tempo_Autenticacao = InfrastructureUtil.Tempo_Processamento(dtInicio);

                return tokenResult.AuthenticateJsonResult;
            }
            catch (WebException webex)
            {
                string Inform_Error = webex.InnerException?.Message;

                // Credential-rejection codes turn the error into InvalidUsernamePasswordException;
                // any other WebException is rethrown as it is.
                if (!string.IsNullOrEmpty(Inform_Error))
                    await EnsureUserIsValidAsync(Inform_Error, databaseIsReady);

                await EnsureUserIsValidAsync(webex.ToString(), databaseIsReady);
                throw;
            }
            catch (Exception ex)
            {
                // The sign-in URL in the log is still null when the failure came before the URL
                // was built, for example while reading the key.
                _logger.LogAsInformation($"Falha na autenticação. {urlPostAuthentication} Exception: O Client não conseguiu se conectar a Nuvem: {ex.Message} Verifique a conexão com a internet.");
                throw;
            }
        }

        /// <summary>
        /// Builds the proxy for a client, or returns null for a direct connection. A non-null
        /// argument also replaces the instance's sign-in data, which the later payload and key
        /// steps read; with null, the instance data must already be set.
        /// </summary>
        public WebProxy? ConfiguraProxy(DadosAutenticacao dados_Autenticacao)
        {
            WebProxy? Proxy = null;

            //verifica se não é nulo, se for null o Dados_Autenticacao vai tirar os dados registrados no banco
            if (dados_Autenticacao != null)
            {
                dadosAutenticacao = dados_Autenticacao;
            }

            if (!dadosAutenticacao.ProxyUtiliza)
            {
                return Proxy;
            }

            // The port is optional; without it, the server string alone is used as the proxy
            // address.
            if (dadosAutenticacao.ProxyPorta.HasValue)
                Proxy = new WebProxy(dadosAutenticacao.ProxyServidor, dadosAutenticacao.ProxyPorta.Value);
            else
                Proxy = new WebProxy(dadosAutenticacao.ProxyServidor);

            /// Caso o usuário seja informado cria um novo proxy com as credenciais
            /// caso não seja informado utiliza os parametros default do usuário da estação
            if (!string.IsNullOrWhiteSpace(dadosAutenticacao.ProxyUsuario) && !string.IsNullOrWhiteSpace(dadosAutenticacao.ProxySenhaUsuario))
                Proxy.Credentials = new NetworkCredential(dadosAutenticacao.ProxyUsuario, dadosAutenticacao.ProxySenhaUsuario, dadosAutenticacao.ProxyDominioUsuario);
            else
                Proxy.Credentials = CredentialCache.DefaultCredentials;

            return Proxy;
        }

        /// <summary>
        /// Public wrapper for token-authenticated calls; the retry and timing rules are in
        /// ExecuteHttpRequestAsync.
        /// </summary>
        public async Task<string> ExecutaHttpAsync(TipoHttp t, string api, string conteudo, string contentType = ConstsCommon.ContentTypeJsonUtf8, int timeOut = 0, bool getHeaders = false, string publicKey = null)
        {
            return await ExecuteHttpRequestAsync(t, api, conteudo, contentType, timeOut, getHeaders, publicKey);
        }

        /// <summary>
        /// Sends one request with Basic authentication and no retry, token or proxy. UsuarioSenha
        /// is 'user|password': without a '|', reading parts[1] throws before the try, and any text
        /// after a second '|' is dropped. GET appends conteudo to API and ignores Complemento;
        /// DELETE, PUT and POST send conteudo as the body to API + Complemento, with POST used for
        /// any other method.
        /// </summary>
        public string ExecutaHttpSAP(TipoHttp t, string API, string Complemento, string conteudo, string contentType, string UsuarioSenha)
        {
            var dtInicio = DateTime.Now;

            string result = "";
            string MensagemErro = "";

            var parts = UsuarioSenha.Split('|');
            string Usuario = parts[0];
            string Senha = parts[1];

            try
            {
                _logger.LogAsInformation("URL=" + API + " Conteudo=" + conteudo);

                using (var webClient = new WebClient())
                {
                    ServicePointManager.FindServicePoint(new Uri(API));
                    ServicePointManager.Expect100Continue = false;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;

                    webClient.Headers.Add("cache-control", "no-cache");
                    // The credentials become bytes through Encoding.Default before base64, so how
                    // non-ASCII characters are sent depends on that encoding.
                    webClient.Headers.Add("authorization", "Basic " + Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(Usuario + ":" + Senha)));

                    if (t != TipoHttp.Get)
                        webClient.Headers[HttpRequestHeader.ContentType] = contentType;

                    webClient.Encoding = new UTF8Encoding();

                    if (t == TipoHttp.Get)
                    {
                        result = webClient.DownloadString(API + conteudo);
                    }
                    else if (t == TipoHttp.Delete)
                    {
                        result = webClient.UploadString(API + Complemento, "DELETE", conteudo);
                    }
                    else
                    {
                        result = webClient.UploadString(API + Complemento, t == TipoHttp.Put ? "PUT" : "POST", conteudo);
                    }
                }
            }
            catch (WebException webex)
            {
                string Inform_Error = webex.InnerException?.Message;
                MensagemErro = $"{webex} {Inform_Error}";
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Erro inesperado");
                MensagemErro = ex.Message;
            }

            // The time is appended with no separator, even when the call failed, before any error
            // is thrown.
            Tempo_Autorizacao += InfrastructureUtil.Tempo_Processamento(dtInicio);

            // Both error branches end here as InvalidOperationException; for a WebException the
            // message holds its full text followed by the inner message.
            if (!string.IsNullOrEmpty(MensagemErro))
                throw new InvalidOperationException(MensagemErro);

            return result;
        }

        public WebHeaderCollection? MyWebHeaderCollection { get; private set; }

        /// <summary>
        /// Loads the last saved communication into the instance's own authorization data, the token
        /// and URL that ExecuteHttpRequestAsync uses. The argument is returned unchanged in both
        /// cases. When nothing is saved, the offline error is returned and the instance data is
        /// left as it is.
        /// </summary>
        public async Task<(RetornoPadrao?, DadosAutorizacao? dadosAutorizacao)> RetornaDadosComunicacao(DadosAutorizacao dadosAutorizacao)
        {
            var comunicacao = await _unitOfWork.ComunicacaoRepository.GetLastComunicacaoAsync();

            if (comunicacao == null)
                return (_msgErros.RetornaErro(CodigosErro.ERRO_NUVEM_OFFLINE), dadosAutorizacao);

            _dadosautorizacao.TokenAutorizacao = comunicacao.token_autenticacao;
            _dadosautorizacao.UrlAutorizacao = comunicacao.URL;

            return (null, dadosAutorizacao);
        }
    }
}
