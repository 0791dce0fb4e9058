/*
 * Produces RSA key material for a CNPJ root. GenerateKeysForEmissorAsync hashes the stored
 * application id, user name and password with the root to get a key password. GenerateKeyPairAsync
 * then reuses keys held by a matching emitente or creates a new 2048-bit pair whose private key is
 * encrypted with that password. DecryptRsa uses such a key and password to decrypt OAEP SHA-256
 * data.
 */
using Client.VALNENEX;
using Client.Infrastructure.Interfaces.Repositories;
using System.Security.Cryptography;
using System.Text;
using Client.Common.Interfaces;
using Client.Common.Models.Certificado;
using Microsoft.Extensions.DependencyInjection;

namespace Client.Infrastructure.Security
{
    public class RsaCriptografy : IRsaCriptografy
    {
        private readonly IServiceScopeFactory _serviceScopeFactory;

        public RsaCriptografy(IServiceScopeFactory serviceScopeFactory) => _serviceScopeFactory = serviceScopeFactory;
        private async Task<(string PrivateKey, string PublicKey)> GenerateKeyPairAsync(string cnpjRaiz, string SHApassword)
        {
            var scope = _serviceScopeFactory.CreateScope();
            var unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();

            // An emitente matches when its CNPJ starts with the root and it has a private key. It
            // must also have a public key to be reused; otherwise a new pair is returned without
            // being saved here.
            var emitente = await unitOfWork.EmitRepository.FirstOrDefaultAsync(x => x.CNPJ.StartsWith(cnpjRaiz) && !string.IsNullOrEmpty(x.PrivateKey));
            if (emitente?.PrivateKey != null && emitente.PublicKey != null)
            {
                return (emitente.PrivateKey,emitente.PublicKey);
            }
            using (RSA rsa = RSA.Create(2048))
            {
                string publicKey = Convert.ToBase64String(rsa.ExportRSAPublicKey());
                // The private key is exported as encrypted PKCS#8, using AES-256-CBC with a key
                // derived by SHA-256 over 100000 iterations from the UTF-8 bytes of SHApassword.
                // The public key is PKCS#1, and both are Base64.
                string privateKey = Convert.ToBase64String(
                    rsa.ExportEncryptedPkcs8PrivateKey(
                        Encoding.UTF8.GetBytes(SHApassword), 
                        new PbeParameters(
                            PbeEncryptionAlgorithm.Aes256Cbc, 
                            HashAlgorithmName.SHA256, 
                            100000)));

                return (privateKey,publicKey);
            }
        }


        public byte[] DecryptRsa(byte[] privateKey, byte[] data, string SHApassword)
        {
            using (RSA rsa = RSA.Create(2048))
            {
                rsa.ImportEncryptedPkcs8PrivateKey(SHApassword, privateKey, out _);
                byte[] plainText = rsa.Decrypt(data, RSAEncryptionPadding.OaepSHA256);
                // Both input arrays are zeroed, so the caller's privateKey and data buffers hold
                // only zeros after this call.
                CryptographicOperations.ZeroMemory(privateKey);
                CryptographicOperations.ZeroMemory(data);

                return plainText;
            }
        }
        public async Task<SecurityKeys> GenerateKeysForEmissorAsync(string cnpjRaiz)
        {
            var scope = _serviceScopeFactory.CreateScope();
            var unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();
            var authData = await unitOfWork.AutenticacaoRepository.FirstOrDefaultAsync();

            // Password is the value as read from the repository, not passed through any
            // decryption.
            string keyStr = authData.applicationId + authData.UserName + authData.Password + cnpjRaiz;
            SecurityKeys securityKeys = new SecurityKeys()
            {
                SHApassword = GenerateSHAPassword(keyStr),

            };

            var pair = await GenerateKeyPairAsync(cnpjRaiz,securityKeys.SHApassword);
            securityKeys.PrivateKey = pair.PrivateKey;
            securityKeys.PublicKey = pair.PublicKey;
            return securityKeys;
        }

        /// <summary>
        /// Returns lowercase hex of the SHA-256 hash of the ASCII bytes, always 64 characters:
        /// BitConverter gives "AB-CD-…", then the dashes are removed and the text lowercased.
        /// Non-ASCII characters become '?' before hashing.
        /// </summary>
        public string GenerateSHAPassword(string rawData)
        {
            return BitConverter.ToString(
                SHA256.HashData(Encoding.ASCII.GetBytes(rawData))
                ).Replace("-", "").ToLowerInvariant();

        }
    }

}
