/*
 * Fetches the tax-calculation parameters from a remote API through IHttpClientEvo, using the fixed
 * route, the caller's base address and header, and a 30-second timeout.
 */
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Interfaces.ParametrosCalculoTributario;

namespace Client.Handlers.ParametrosCalculoTributario
{
    public class ParametrosCalculoTributarioHandlerHttpClient : IParametrosCalculoTributarioHandler
    {
        private const char TrimChar = '"';
        private readonly IHttpClientEvo _httpClientEvo;
        private const string UriSuffix = "/client/GetParametrosCalculoTributarioZipped";

        public async Task<string> GetAsync(string baseAddress, string header)
        {
            var httpClientData = new HttpClientData
            {
                Api = UriSuffix,
                FullUrl = baseAddress,
                TimeOutSeconds = 30,
                Header = header
            };

            var result = await _httpClientEvo.GetAsync(httpClientData);
            // Trim removes every leading and trailing double quote, so a reply of "abc" comes back
            // as abc; quotes in the middle are kept.
            return result.Trim(TrimChar);
        }

        public ParametrosCalculoTributarioHandlerHttpClient(IHttpClientEvo httpClientEvo)
        {
            _httpClientEvo = httpClientEvo;
        }
    }
}
