/*
 * Exponential retry settings: how many retries, and the lower and upper backoff bounds.
 */
using System;

namespace MidaZa.Domain.Interfaces
{
    public interface IExponentialRetry
    {
        TimeSpan MaximumBackoff { get; }

        int MaximumRetryCount { get; }

        TimeSpan MinimumBackoff { get; }
    }
}
