using System;
using System.Security.Cryptography;
using System.Text;

namespace MidaZa.Domain.Helpers
{
    /// <summary>
    /// Encrypts data for the holder of an RSA key pair: the data, as base64 text, with a new AES key,
    /// and that key and its IV with the RSA public key (PKCS#1, OAEP SHA-256), so only the private
    /// key recovers them.
    /// </summary>
    public static class HybridCryptographyHelper
    {
        public static (byte[] encryptedData, byte[] encryptedAesKey, byte[] iv) HybridEncrypt(byte[] publicKey, byte[] data)
        {
            using var rsa = RSA.Create();
            rsa.ImportRSAPublicKey(publicKey, out _);

            using var aes = Aes.Create();
            var encryptedData = aes.EncryptCbc(Encoding.UTF8.GetBytes(Convert.ToBase64String(data)), aes.IV);

            return (encryptedData,
                rsa.Encrypt(aes.Key, RSAEncryptionPadding.OaepSHA256),
                rsa.Encrypt(aes.IV, RSAEncryptionPadding.OaepSHA256));
        }
    }
}
