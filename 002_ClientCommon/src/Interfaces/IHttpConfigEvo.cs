/*
 * Exposes the application id, a Polly context and an async retry policy for HTTP calls.
 */
using Polly;
using Polly.Retry;

namespace Client.Common.Interfaces
{
    public interface IHttpConfigEvo
    {
        string MideApplicationId { get; }

        Context PollyContext { get; }

        AsyncRetryPolicy ResiliencePolicies { get; }
    }
}
