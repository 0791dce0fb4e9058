/*
 * Implements IHttpConfigEvo by holding an application id, a Polly Context and an AsyncRetryPolicy.
 * The setters are private, so the constructor fixes all three values, and null arguments are
 * stored as given.
 */
using Client.Common.Interfaces;
using Polly;
using Polly.Retry;
using System.Net.Http;

namespace Client.Common.Models
{
    public class HttpConfigEvo : IHttpConfigEvo
    {
        public HttpConfigEvo(string mideApplicationId, Context pollyContext, AsyncRetryPolicy resiliencePolicies)
        {
            MideApplicationId = mideApplicationId;
            PollyContext = pollyContext;
            ResiliencePolicies = resiliencePolicies;
        }

        public string MideApplicationId { get; private set; }
        public Context PollyContext { get; private set; }
        public AsyncRetryPolicy ResiliencePolicies { get; private set; }
    }
}
