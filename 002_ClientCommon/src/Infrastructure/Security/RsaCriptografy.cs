/*
 * Derives SecurityKeys for each CNPJ root from two parts. The first is a SHA-256 hex password
 * built from the stored authentication fields plus the root. The second is an RSA key pair, reused
 * from an Emit row when one exists and otherwise generated fresh. The private key is kept as
 * encrypted PKCS#8 protected by that password, and DecryptRsa needs the same password to import
 * it.
 */
using Client.VALNENEX;
using Client.VALNENEX.Interface;
using Client.Common.Interfaces;
using Client.Common.Models.Certificado;
using Microsoft.EntityFrameworkCore;
using System.Security.Cryptography;

namespace Client.Common.Infrastructure.Security
{
    public class RsaCriptografy : IRsaCriptografy
    {
        private readonly IUnitOfWork _unitOfWork;

        public RsaCriptografy(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        private async Task<(string privateKey, string publicKey)> GenerateKeyPairAsync(string cnpjRaiz, string SHApassword)
        {
            var emit = await _unitOfWork.GetRepository<Emit>().FindQuery()
                .AsNoTracking()
                .FirstOrDefaultAsync(x => x.CNPJ.StartsWith(cnpjRaiz) && !string.IsNullOrEmpty(x.PrivateKey));

            // Reuses the keys of the first Emit whose CNPJ starts with the root and whose private
            // key is set. A freshly generated pair is not stored by this class.
            if (emit?.PrivateKey != null && emit.PublicKey != null)
            {
                return (emit.PrivateKey, emit.PublicKey);
            }

            using RSA rsa = RSA.Create(2048);

            string publicKey = Convert.ToBase64String(rsa.ExportRSAPublicKey());

            // Exported as PKCS#8 encrypted with AES-256-CBC and SHA-256 over 100000 iterations,
            // using the UTF-8 bytes of the SHA password as the key.
            string privateKey = Convert.ToBase64String(rsa.ExportEncryptedPkcs8PrivateKey(
                System.Text.Encoding.UTF8.GetBytes(SHApassword),
                new PbeParameters(PbeEncryptionAlgorithm.Aes256Cbc, HashAlgorithmName.SHA256, 100000)));

            return (privateKey, publicKey);
        }

        public byte[] DecryptRsa(byte[] privateKey, byte[] data, string SHApassword)
        {
            // The imported key replaces the 2048-bit key created here. The OAEP SHA-256 padding
            // must match the side that encrypted the data.
            using var rsa = RSA.Create(2048);
            rsa.ImportEncryptedPkcs8PrivateKey(SHApassword, privateKey, out _);

            return rsa.Decrypt(data, RSAEncryptionPadding.OaepSHA256);
        }

        public async Task<SecurityKeys> GenerateKeysForEmissorAsync(string cnpjRaiz)
        {
            var autenticacao = await _unitOfWork
                .GetRepository<Autenticacao>()
                .FindQuery()
                .AsNoTracking()
                .FirstOrDefaultAsync();

            // The fields are concatenated with no separator. A missing Autenticacao row makes
            // autenticacao null, so this line throws.
            var passwordData = autenticacao.applicationId + autenticacao.UserName + autenticacao.Password + cnpjRaiz;

            var securityKeys = new SecurityKeys()
            {
                SHApassword = GenerateSHAPassword(passwordData)
            };

            (securityKeys.PrivateKey, securityKeys.PublicKey) = await GenerateKeyPairAsync(cnpjRaiz, securityKeys.SHApassword);

            return securityKeys;
        }

        public string GenerateSHAPassword(string rawData)
        {
            byte[] hashedBytes = SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(rawData));

            // Hex-encodes the 32-byte hash as 64 lowercase characters; for example, bytes 0xAB and
            // 0x01 become "ab01".
            return BitConverter.ToString(hashedBytes).Replace("-", "").ToLowerInvariant();
        }
    }
}
