/*
 * Contract that authenticates with a client configuration and asynchronously returns the resulting
 * string pairs as a dictionary.
 */
using MidaZa.Common.Infrastructure.HttpClientEvo.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MidaZa.Common.Infrastructure.HttpClientEvo.Interfaces
{
    public interface IAuthenticationStrategy
    {
        Task<IDictionary<string, string>> AuthenticateAsync(HttpClientConfiguration config);
    }
}
