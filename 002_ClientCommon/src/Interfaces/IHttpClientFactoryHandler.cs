/*
 * Contract for resetting the Accept header and sending requests through one shared client.
 */
namespace Client.Common.Interfaces
{
    public interface IHttpClientFactoryHandler
    {
        void CleanDefaultRequestHeaders(string jsonMediaType);
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token);
    }
}
