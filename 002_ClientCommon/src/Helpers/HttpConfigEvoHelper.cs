/*
 * Builds the shared retry setup for Evo HTTP calls. The Polly async policy retries exactly once,
 * after 1 ms, for selected authentication and validation exceptions, and is packaged with a named
 * context and a fixed identifier string.
 */
using Client.Common.Exceptions;
using Client.Common.Models;
using Polly;
using Polly.Retry;
using System;

namespace Client.Common.Helpers
{
    public static class HttpConfigEvoHelper
    {
        public static HttpConfigEvo CreatePolicy()
        {
            var retryAuthPolicyContext = new Context("Retry ERRAUT003 ERRAUT004");

            // Only expired-token errors mentioning ERRAUT003 or ERRAUT004 and public-key errors
            // mentioning ERRAUT011 match. The issuer and event-date exceptions always match. With
            // retryCount 1 there are at most two attempts.
            var policy = Policy
            .Handle<ExpiredTokenException>(ex => ex.Message.Contains("ERRAUT003") || ex.Message.Contains("ERRAUT004"))
            .Or<InvalidPublicKeyException>(ex => ex.Message.Contains("ERRAUT011"))
            .Or<IssuerDoesNotExistException>()
            .Or<InvalidEventDateException>()
            .WaitAndRetryAsync(retryCount: 1, _ => TimeSpan.FromMilliseconds(1));

            return new HttpConfigEvo("00000000-0000-0000-0000-000000000000", retryAuthPolicyContext, policy);
        }
    }
}
