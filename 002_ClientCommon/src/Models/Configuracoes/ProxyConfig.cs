/*
 * Proxy settings. EnableProxy is an int rather than a bool, and ProxyPorta stays null when no port
 * is supplied.
 */
namespace Client.Common.Models.Configuracoes
{
    public class ProxyConfig
    {
        public int EnableProxy { get; set; }

        public string ProxyIp { get; set; }

        public int? ProxyPorta { get; set; }

        public string ProxySenha { get; set; }

        public string ProxyUser { get; set; }
    }
}
