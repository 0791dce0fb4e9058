/*
 * Wraps one HttpClient created by IHttpClientFactory, so callers can reset its Accept header to a
 * single media type and then send requests through it. Any header change stays in effect for every
 * later request on this instance.
 */
using Client.Common.Interfaces;
using System.Net.Http.Headers;

namespace Client.Common.Handler
{
    public class HttpClientFactoryHandler : IHttpClientFactoryHandler
    {
        private readonly HttpClient _client;

        public HttpClientFactoryHandler(IHttpClientFactory httpClient)
        {
            _client = httpClient.CreateClient();
        }

        public void CleanDefaultRequestHeaders(string jsonMediaType)
        {
            _client.DefaultRequestHeaders.Accept.Clear();
            _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(jsonMediaType));
        }

        public async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token)
        {
            return await _client.SendAsync(request, token);
        }
    }
}
