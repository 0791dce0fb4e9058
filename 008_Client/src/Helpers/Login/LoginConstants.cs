/*
 * Named byte values for the proxy setting: 0 off, 1 on.
 */
namespace Client.Helpers.Login
{
    public static class LoginConstants
    {
        public const byte ProxyDisabled = 0;
        public const byte ProxyEnabled = 1;
    }
}
