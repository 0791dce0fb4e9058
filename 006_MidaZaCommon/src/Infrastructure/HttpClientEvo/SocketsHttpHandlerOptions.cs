/*
 * Settings read by UseDefaultSocketsHttpHandler, whose defaults apply when no instance is passed.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Common.Infrastructure.HttpClientEvo
{
   
    [ExcludeFromCodeCoverage]
    public class SocketsHttpHandlerOptions
    {
        /// <summary>
        /// Defaults to false, so redirect responses go back to the caller unfollowed.
        /// </summary>
        public bool AllowAutoRedirect { get; set; }
        public int ConnectTimeoutInSeconds { get; set; } = 15;
        public bool EnableMultipleHttp2Connections { get; set; } = true;
        public int MaxConnectionsPerServer { get; set; } = 100;
        /// <summary>
        /// Whole minutes, converted with TimeSpan.FromMinutes, so sub-minute values cannot be set.
        /// </summary>
        public int PooledConnectionIdleTimeoutInMinutes { get; set; } = 1;
        public int PooledConnectionLifetimeInMinutes { get; set; } = 2;
        public int TimeoutInSeconds { get; set; } = 30;

    }
}
