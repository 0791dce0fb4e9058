/*
 * Plain holder for a private key, a public key and an SHApassword string.
 */
namespace Client.Common.Models.Certificado
{
    public class SecurityKeys
    {
        public string PrivateKey { get; set; }
        public string PublicKey { get; set; }
        public string SHApassword { get; set; }
    }
}
