/*
 * Bundles HTTP client settings behind IMideHttpConfig: an application identifier, a request
 * timeout and a Polly Policy holding the resilience rules. All three are fixed by the constructor
 * behind private setters.
 */
using MidaZa.Domain.Interfaces;
using Polly;
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models
{
    [ExcludeFromCodeCoverage]
    public class MideHttpConfig : IMideHttpConfig
    {
        public string MideApplicationId { get; private set; }

        public MideHttpConfig(
            string mideApplicationId,
            TimeSpan requestTimeout,
            Policy resiliencePolicies)
        {
            MideApplicationId = mideApplicationId;
            RequestTimeout = requestTimeout;
            ResiliencePolicies = resiliencePolicies;
        }

        public TimeSpan RequestTimeout { get; private set; }

        public Policy ResiliencePolicies { get; private set; }
    }
}
