/*
 * Sends JSON over HTTP and keeps an authentication header set in the in-memory cache. GetAsync and
 * PostAsync go through SendJsonAsync. SendJsonAsync builds a fresh request on each attempt inside
 * the configured resilience policy, adds the cached auth headers when asked to, and checks the
 * reply for token-expiry codes. On expiry it drops the cached headers, calls
 * ExecuteAuthenticationAsync to fetch and cache new ones, and rethrows. Authentication reads its
 * payload and the "OnRenrilix" flag from the same cache, so both must be stored there before the
 * first authenticated call.
 */
using Client.Common.Exceptions;
using Client.Common.Extensions;
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Common.Models;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Http;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Web;

namespace Client.Infrastructure
{
    public class HttpClientEvo : IHttpClientEvo
    {
        /// <summary>
        /// SendAsync asks this factory for a new HttpClient on each call.
        /// </summary>
        private IHttpClientFactory _httpClintFactory;

        private readonly ICacheInMemory _cacheInMemory;
        /// <summary>
        /// Codes that, found anywhere in a body, mean an expired token on normal calls and bad
        /// credentials on authentication calls.
        /// </summary>
        private readonly IReadOnlyList<string> _errAuts;
        private readonly IHttpConfigEvo _httpConfigEvo;
        /// <summary>
        /// Null properties are left out, and characters such as accents or '&lt;' are written
        /// unescaped.
        /// </summary>
        private static readonly JsonSerializerOptions Options = new()
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
        };

        public HttpClientEvo(IHttpClientFactory httpClient, IHttpConfigEvo httpConfigEvo, ICacheInMemory cacheInMemory)
        {
            _httpClintFactory = httpClient;
            _cacheInMemory = cacheInMemory;
            _errAuts = InitializeErrAuts();
            _httpConfigEvo = httpConfigEvo;
        }

        /// <summary>
        /// Returns the JSON unchanged unless compact is set. Otherwise it zips the JSON,
        /// URL-encodes the result and puts "=" in front.
        /// </summary>
        private static string CompactJson(bool compact, string json)
        {
            if (!compact) return json;

            json = HttpUtility.UrlEncode(EncodeDecodeHelper.EncodeToZIP(json));

            return "=" + json;
        }

        private static IReadOnlyList<string> InitializeErrAuts()
        {
            return new List<string>
            {
                "ERRAUT003",
                "ERRAUT004",
                "ERRAUT005",
                "ERRAUT006",
                "ERRAUT007",
                "ERRAUT008"
            };
        }
        /// <summary>
        /// Reads the ErrorMessage property from a JSON error body and returns an empty string when
        /// it is absent. A body that is not JSON makes JsonDocument.Parse throw.
        /// </summary>
        private static string ParseJsonException(string content)
        {
            using JsonDocument jsonDocument = JsonDocument.Parse(content);
            if (jsonDocument.RootElement.TryGetProperty("ErrorMessage", out JsonElement errorMessage))
                return errorMessage.GetString();
            return string.Empty;
        }

        private static string SerializeObject(object value, bool compact)
        {
            string json;
            // A string is taken as ready-made text, so the authentication payload goes out as is
            // rather than as a quoted JSON string.
            if (value is string)
            {
                json = value.ToString();
            }
            else
            {
                json = JsonSerializerHelper.Serialize(value, Options);
            }

            json = CompactJson(compact, json);
            return json;
        }

        /// <summary>
        /// Builds the authentication target "auth/authentication" with the authentication timeout.
        /// When the cached "OnRenrilix" flag is true, Api becomes the service path with the payload
        /// appended to it.
        /// </summary>
        private (HttpClientData HttpClientData, bool OnRenrilix) CreateHttpClientData(string fullUrl, string authenticationPayload)
        {
            bool onRenrilix = _cacheInMemory.GetCache<bool>("OnRenrilix");

            HttpClientData httpClientData = new()
            {
                Api = "auth/authentication",
                FullUrl = fullUrl,
                TimeOutSeconds = ConstsCommon.TimeoutInSecondForAuthentication
            };

            if (onRenrilix)
            {
                httpClientData.Api = "Beltaro-TCS0101-BO-TcsAutorizacao-TcsAutorizacaoDomainService.svc/json/AuthenticateJson" + authenticationPayload;
            }

            return (httpClientData, onRenrilix);
        }

        private HttpRequestMessage CreateRequestMessage(object value, HttpMethod method, HttpClientData httpClientData)
        {
            HttpRequestMessage request = new(method, httpClientData.FullUrl + httpClientData.Api);

            // Only POST gets a body. For GET the value is ignored, which is why GetAsync can pass
            // null.
            if (method == HttpMethod.Post)
            {
                var json = SerializeObject(value, httpClientData.Compact);
                request.Content = new StringContent(json, Encoding.UTF8, httpClientData.JsonMediaType);
            }

            request.Headers.Accept.Clear();
            request.Headers.Accept.Add(new(httpClientData.JsonMediaType));

            if (!string.IsNullOrEmpty(httpClientData.Header))
            {
                request.Headers.Add(ConstsCommon.HeaderXPublicKey, httpClientData.Header);
            }

            return request;
        }

        /// <summary>
        /// A 500 throws InvalidOperationException carrying the body. A body containing any _errAuts
        /// code throws ExpiredTokenException. Any other status, including other error statuses,
        /// returns the body.
        /// </summary>
        private async Task<string> EnsureTokenIsValidAsync(HttpResponseMessage response)
        {
            var content = await response.Content.ReadAsStringAsync();

            if (response.StatusCode == HttpStatusCode.InternalServerError)
            {
                throw new System.InvalidOperationException(content);
            }

            if (_errAuts.Any(erros => content.Contains(erros)))
            {
                using JsonDocument jsonDocument = JsonDocument.Parse(content);
                var errorMessage = string.Empty;

                if (jsonDocument.RootElement.TryGetProperty("xMotivo", out JsonElement errorMessageOrigem))
                {
                    errorMessage = errorMessageOrigem.GetString();
                }

                throw new ExpiredTokenException(errorMessage + " " + content);
            }

            return content;
        }

        /// <summary>
        /// A 429 throws TooManyRequestsException. On a 500, ERRAUT011 is tested before the shared
        /// list, so it yields InvalidPublicKeyException. A listed code yields
        /// InvalidUsernamePasswordException, and any other 500 yields InvalidOperationException.
        /// Other statuses return the body.
        /// </summary>
        private async Task<string> EnsureUserIsValidAsync(HttpResponseMessage response)
        {
            string content = await response.Content.ReadAsStringAsync();

            if (response.StatusCode == HttpStatusCode.TooManyRequests)
            {
                throw new TooManyRequestsException($"{HttpStatusCode.TooManyRequests}");
            }
            if (response.StatusCode == HttpStatusCode.InternalServerError)
            {
                if (content.Contains("ERRAUT011"))
                    throw new InvalidPublicKeyException(ParseJsonException(content) + " " + content);

                if (_errAuts.Any(erros => content.Contains(erros)))
                    throw new InvalidUsernamePasswordException(ParseJsonException(content) + " " + content);

                throw new System.InvalidOperationException(content);
            }

            return content;
        }
        private async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token)
        {
            using var httpClient = _httpClintFactory.CreateClient();
            return await httpClient.SendAsync(request, token);
        }

        private async Task<string> SendJsonAsync<T>(T value, HttpMethod method, HttpClientData httpClientData)
        {
            CancellationTokenSource? tokenSource = null;

            return await _httpConfigEvo.ResiliencePolicies.ExecuteAsync(async ctx =>
            {
                try
                {
                    // The request is rebuilt inside the lambda on every attempt, so a rerun picks
                    // up headers cached by a re-authentication.
                    HttpRequestMessage request = CreateRequestMessage(value, method, httpClientData);

                    tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(httpClientData.TimeOutSeconds));

                    if (httpClientData.UseAuthentication)
                    {
                        SetAuthenticationData(request);
                    }

                    var response = await SendAsync(request, tokenSource.Token);

                    return await EnsureTokenIsValidAsync(response);
                }
                catch (ExpiredTokenException)
                {
                    // The stale headers are removed first, so SetAuthenticationData cannot reuse
                    // them if authentication fails.
                    _cacheInMemory.RemoveCache("AuthenticateToken");
                    await ExecuteAuthenticationAsync(httpClientData.FullUrl);
                    // The exception is rethrown so the policy sees the failure and decides whether
                    // to run the lambda again.
                    throw;
                }
                finally
                {
                    tokenSource?.Dispose();
                }
            }, _httpConfigEvo.PollyContext);
        }

        /// <summary>
        /// Copies each cached header pair onto the request. With nothing cached it throws
        /// ExpiredTokenException("ERRAUT003"), which SendJsonAsync answers by authenticating.
        /// </summary>
        private void SetAuthenticationData(HttpRequestMessage request)
        {
            IDictionary<string, string>? headersDictionary = _cacheInMemory.GetCache<IDictionary<string, string>>("AuthenticateToken");

            if (headersDictionary == null) throw new ExpiredTokenException("ERRAUT003");

            foreach (KeyValuePair<string, string> item in headersDictionary)
            {
                request.Headers.Add(item.Key, item.Value);
            }
        }

        /// <summary>
        /// Runs one authentication outside the resilience policy and caches the resulting headers
        /// under "AuthenticateToken", replacing any earlier set.
        /// </summary>
        public async Task<Dictionary<string, string>> ExecuteAuthenticationAsync(string fullUrl)
        {
            var authenticationPayload = _cacheInMemory.GetCache<string>("AuthenticatePayload");

            (var httpClientData, var onRenrilix) = CreateHttpClientData(fullUrl, authenticationPayload);

            var method = HttpMethod.Post;

            // In the "OnRenrilix" case the payload already sits in the URL, so GET is used and no
            // body is sent.
            if (onRenrilix)
            {
                method = HttpMethod.Get;
            }

            HttpRequestMessage request = CreateRequestMessage(authenticationPayload, method, httpClientData);

            using var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(httpClientData.TimeOutSeconds));

            var response = await SendAsync(request, tokenSource.Token);

            var content = await EnsureUserIsValidAsync(response);

            // These pairs are what SetAuthenticationData later copies onto requests.
            Dictionary<string, string> headersDictionary = content.GetHeaders(_httpConfigEvo.MideApplicationId);

            _cacheInMemory.SetCache("AuthenticateToken", headersDictionary);

            return headersDictionary;
        }

        public async Task<string> GetAsync(HttpClientData httpClientData)
        {
            return await SendJsonAsync<object>(null, HttpMethod.Get, httpClientData);
        }

        public ICacheInMemory GetCacheInMemory()
        {
            return _cacheInMemory;
        }

        public IHttpConfigEvo GetHttpConfigEvo()
        {
            return _httpConfigEvo;
        }

        public async Task<string> PostAsync<T>(HttpClientData httpClientData, T value)
        {
            return await SendJsonAsync(value, HttpMethod.Post, httpClientData);
        }
    }
}
