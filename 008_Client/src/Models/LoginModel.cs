namespace Client.Models
{
    /// <summary>
    /// Session and connection state for the platform login, including proxy settings for outbound
    /// calls.
    /// </summary>
    public class LoginModel
    {
        public string ApplicationId { get; set; }

        /// <summary>
        /// Token passed to background services for their own calls. It is held separately from the
        /// user credentials.
        /// </summary>
        public string BackgroundServicesCommunicationToken { get; set; }

        public string CNPJ { get; set; }
        /// <summary>
        /// Set after a login attempt. Message carries the outcome text.
        /// </summary>
        public bool IsAuthenticated { get; set; }

        public string Message { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Indica se o proxy pode ser utilizado.
        /// </summary>
        public bool ProxyEnabled { get; set; }

        /// <summary>
        /// Senha do proxy.
        /// </summary>
        public string ProxyPassword { get; set; }

        /// <summary>
        /// A porta do proxy.
        /// </summary>
        public int? ProxyPort { get; set; }

        /// <summary>
        /// Servidor do proxy.
        /// </summary>
        public string ProxyServer { get; set; }

        /// <summary>
        /// Login do proxy.
        /// </summary>
        public string ProxyUser { get; set; }

        /// <summary>
        /// Domínio do login do proxy.
        /// </summary>
        public string ProxyUserDomain { get; set; }

        public string PublicKey { get; set; }

        public string UrlConnection { get; set; }

        public string UserName { get; set; }
    }
}
