/*
 * IsLocal is true when the host environment name equals Local, compared case-insensitively.
 */
using Microsoft.Extensions.Hosting;

namespace MidaZa.Domain.Extensions
{
    public static class HostEnvironmentExtensions
    {
        public static bool IsLocal(this IHostEnvironment environment) => environment.IsEnvironment("Local");
    }
}
