using System.Collections.Generic;

namespace MidaZa.Common.Infrastructure.HttpClientEvo.Interfaces
{
    /// <summary>
    /// Keeps sign-in data by key for a number of seconds; a missing or expired key reads as null.
    /// </summary>
    public interface IAuthenticationTokenStore
    {
        T GetAuthenticateToken<T>(string key);

        void RemoveAuthenticateToken(string key);

        void SetAuthenticateToken(IDictionary<string, string> value, int timeoutInSeconds, string key);
    }
}
