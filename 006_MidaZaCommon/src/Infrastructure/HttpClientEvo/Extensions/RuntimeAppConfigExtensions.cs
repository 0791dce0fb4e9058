/*
 * Typed accessors over IRuntimeAppConfig. Each one reads a string setting by a pair of keys, a
 * config id and a value name, and falls back to an empty string. The Mide user and password share
 * one config id. The Mide and portal base URLs share the value name url-base under different ids,
 * and the portal key has an id of its own.
 */
using MidaZa.Domain.Interfaces;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace MidaZa.Common.Infrastructure.HttpClientEvo.Extensions
{
    [ExcludeFromCodeCoverage]
    public static class RuntimeAppConfigExtensions
    {
        /// <summary>
        /// The id under which the Mide user and password are kept.
        /// </summary>
        private const string MideCredentialConfigId = "mide-credential";
        /// <summary>
        /// Value names read under the mide-credential id.
        /// </summary>
        private const string MideCredentialPassword = "mide-credential-password";
        private const string MideCredentialUser = "mide-credential-user";
        private const string PortalCredential = "portal-credential";
        private const string PortalKey = "portal-key";
        private const string PortalUrlConfigId = "portal-url";
        private const string UrlConfigId = "mide-url";
        /// <summary>
        /// A shared value name, read under mide-url for the Mide base address and under portal-url
        /// for the portal one.
        /// </summary>
        private const string UrlBase = "url-base";
        /// <summary>
        /// An unset value comes back as an empty string rather than null. HttpClientSettings
        /// rejects an empty or whitespace user or password.
        /// </summary>
        public static async Task<string> GetMideCredentialPasswordAsync(this IRuntimeAppConfig runtimeAppConfig)
            => await runtimeAppConfig.GetStringValueAsync(MideCredentialConfigId, MideCredentialPassword, string.Empty);

        public static async Task<string> GetMideCredentialUserAsync(this IRuntimeAppConfig runtimeAppConfig)
            => await runtimeAppConfig.GetStringValueAsync(MideCredentialConfigId, MideCredentialUser, string.Empty);

        public static async Task<string> GetMideUrlBaseAsync(this IRuntimeAppConfig runtimeAppConfig)
            => await runtimeAppConfig.GetStringValueAsync(UrlConfigId, UrlBase, string.Empty);

        /// <summary>
        /// The key sits under its own id, portal-credential, separate from the portal URL under
        /// portal-url.
        /// </summary>
        public static async Task<string> GetPortalKeyAsync(this IRuntimeAppConfig runtimeAppConfig)
            => await runtimeAppConfig.GetStringValueAsync(PortalCredential, PortalKey, string.Empty);
        /// <summary>
        /// Same value name as GetMideUrlBaseAsync, but under the portal-url id.
        /// </summary>
        public static async Task<string> GetPortalUrlBaseAsync(this IRuntimeAppConfig runtimeAppConfig)
            => await runtimeAppConfig.GetStringValueAsync(PortalUrlConfigId, UrlBase, string.Empty);
    }
}
