/*
 * Finds the client IP for a request, preferring the X-Forwarded-For header over the connection's
 * remote address.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using System.Linq;

namespace MidaZa.Domain.Helpers
{
    public static class HttpContextRetrieveHelper
    {
        public const string XForwardedForHeaderName = "X-Forwarded-For";

        public static string RetrieveRequestIPAddress(HttpContext requestContext)
        {
            // Returns the header's first value as it stands: a comma-separated chain inside that
            // value is not split.
            if (requestContext.Request.Headers.TryGetValue(XForwardedForHeaderName, out StringValues ipAddress))
                return ipAddress.FirstOrDefault();

            // Null when the connection has no remote address.
            return requestContext.Connection.RemoteIpAddress?.ToString();
        }
    }
}
