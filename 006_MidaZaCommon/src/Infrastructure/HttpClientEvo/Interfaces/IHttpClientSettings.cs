/*
 * Contract that supplies the HTTP client configuration asynchronously.
 */
using MidaZa.Common.Infrastructure.HttpClientEvo.Models;
using System.Threading.Tasks;

namespace MidaZa.Common.Infrastructure.HttpClientEvo.Interfaces
{
    public interface IHttpClientSettings
    {
        Task<HttpClientConfiguration> GetConfigurationAsync();
    }
}
