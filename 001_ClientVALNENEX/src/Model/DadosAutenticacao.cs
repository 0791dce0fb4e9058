/*
 * Holds nullable strings for credentials, a public key and proxy details, with ProxyUtiliza as the
 * only non-nullable flag.
 */
namespace Client.VALNENEX.Model
{
    public class DadosAutenticacao
    {
        public string? Application { get; set; }

        public string? AuthenticationPayload { get; set; }

        public string? Password { get; set; }

        public string? UserName { get; set; }
        
        public string? ProxyDominioUsuario { get; set; }

        /// <summary>
        /// The port is nullable, so an unset port stays null rather than becoming 0.
        /// </summary>
        public int? ProxyPorta { get; set; }

        public string? ProxySenhaUsuario { get; set; }

        public string? ProxyServidor { get; set; }

        public string? ProxyUsuario { get; set; }

        public bool ProxyUtiliza { get; set; }

        public string? PublicKey { get; set; }
    }
}
