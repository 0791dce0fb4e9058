/*
 * Settings for Mide HTTP calls: application id, request timeout and a Polly policy.
 */
using System;
using Polly;

namespace MidaZa.Domain.Interfaces
{
    public interface IMideHttpConfig
    {
        string MideApplicationId { get; }

        TimeSpan RequestTimeout { get; }

        Policy ResiliencePolicies { get; }
    }
}
