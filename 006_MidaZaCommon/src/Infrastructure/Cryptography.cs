/*
 * Derives a DES key and IV from one text key, then encrypts UTF-8 text to Base64 and decrypts it
 * back. Instances come only from the two factory methods.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace MidaZa.Common.Infrastructure
{
    /// <summary>
    /// DES text encryption of the Mide tokens (Base64 out), with a given key or the default one.
    /// </summary>
    public sealed class Cryptography
    {
        private const string DefaultKey = "DES_KEY_PLACEHOLDER";

        private readonly byte[] _key;
        private readonly byte[] _iv;

        private Cryptography(string key)
        {
            // Bytes 0 to 7 of the 32-byte SHA-256 hash become the key and bytes 8 to 15 the IV.
            // Equal key text therefore always gives equal key and IV, so equal input gives equal
            // ciphertext.
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(key));
            _key = hash[..8];
            _iv = hash[8..16];
        }

        public static Cryptography DESWithDefaultKey() => new(DefaultKey);

        public static Cryptography DESWithKey(string key) => new(key);

        public string Decrypt(string value)
        {
            using var des = DES.Create();
            des.Key = _key;
            // Text that is not valid Base64 throws FormatException. A wrong key usually fails the
            // padding check with CryptographicException.
            return Encoding.UTF8.GetString(des.DecryptCbc(Convert.FromBase64String(value), _iv));
        }

        public string Encrypt(string value)
        {
            using var des = DES.Create();
            des.Key = _key;
            // CBC uses the default PKCS7 padding. For example, 'abc' is 3 UTF-8 bytes padded to
            // one 8-byte block, which comes out as 12 Base64 characters.
            return Convert.ToBase64String(des.EncryptCbc(Encoding.UTF8.GetBytes(value), _iv));
        }
    }
}
