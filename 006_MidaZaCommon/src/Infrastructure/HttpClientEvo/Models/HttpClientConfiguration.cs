/*
 * Per-request settings filled by HttpClientSettings: two base addresses, the Mide credential, the
 * portal key and two timeouts in seconds.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;

namespace MidaZa.Common.Infrastructure.HttpClientEvo.Models
{
    [ExcludeFromCodeCoverage]
    public class HttpClientConfiguration
    {
        public Uri BaseAddress { get; set; }
        public NetworkCredential Credential { get; set; }
        public Uri PortalBaseAddress { get; set; }
        public string PortalKey { get; set; }
        public int TimeoutHttpClientInSeconds { get; set; }
        public int TimeoutMemoryCacheInSeconds { get; set; }
    }
}
