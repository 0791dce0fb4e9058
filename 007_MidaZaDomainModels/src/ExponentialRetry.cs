/*
 * Holds retry settings through IExponentialRetry: a minimum and a maximum backoff interval and a
 * maximum retry count. All three are set once by the constructor and are read-only afterwards.
 */
using MidaZa.Domain.Interfaces;
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models
{
    [ExcludeFromCodeCoverage]
    public class ExponentialRetry : IExponentialRetry
    {
        public ExponentialRetry(TimeSpan minimumBackoff, TimeSpan maximumBackoff, int maximumRetryCount)
        {
            MinimumBackoff = minimumBackoff;
            MaximumBackoff = maximumBackoff;
            MaximumRetryCount = maximumRetryCount;
        }

        public TimeSpan MaximumBackoff { get; private set; }

        public int MaximumRetryCount { get; private set; }

        public TimeSpan MinimumBackoff { get; private set; }
    }
}
