/*
 * Plain data holder for a CNPJ, a password and a public key.
 */
namespace Client.Common.Models.Certificado
{
    public class CertificadoRequest
    {
        public string Cnpj { get; set; }
        public string Password { get; set; }
        public string PublicKey { get; set; }
    }
}
