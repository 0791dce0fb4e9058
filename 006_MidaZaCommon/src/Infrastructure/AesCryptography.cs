/*
 * Encrypts text with AES under a fresh random key and IV on every call, and keeps that pair in the
 * instance so ExportKeyAndIV can hand it out. Decrypt turns bytes back into text using a key and
 * IV the caller passes in, and never reads the stored pair. Callers must export the key and IV
 * after each Encrypt and before the next one on the same instance, because every call overwrites
 * them.
 */
using System.IO;
using System.Security.Cryptography;


namespace MidaZa.Common.Infrastructure
{    
    public class AesCryptography
    {
#pragma warning disable CA1819 // As propriedades não devem retornar matrizes
        /// <summary>
        /// Key and IV from the most recent Encrypt call. Both stay null until Encrypt runs, and
        /// ExportKeyAndIV returns nulls before then.
        /// </summary>
        private byte[] IV;

        private byte[] Key;
#pragma warning restore CA1819 // As propriedades não devem retornar matrizes

        /// <summary>
        /// https://docs.microsoft.com/en-us/dotnet/api/system.security.cryptography.aes?redirectedfrom=MSDN&view=netcore-3.1
        /// </summary>
        /// <param name="data"></param>
        /// <param name="key"></param>
        /// <param name="iv"></param>
        /// <returns></returns>
        public string Decrypt(byte[] data, byte[] key, byte[] iv)
        {
            string returnValue = null;
            using (Aes myAes = Aes.Create())
            {
                myAes.Key = key;
                myAes.IV = iv;

                // The key and IV must be the pair that produced the data. A key of the wrong
                // length already throws when it is assigned above.
                ICryptoTransform decryptor = myAes.CreateDecryptor(myAes.Key, myAes.IV);

                // Create the streams used for decryption.
                using (MemoryStream msDecrypt = new MemoryStream(data))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            // Reads the decrypted bytes as text. StreamReader honours a byte order
                            // mark and otherwise decodes UTF-8, which matches the default encoding
                            // of the StreamWriter in Encrypt.
                            returnValue = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// https://docs.microsoft.com/en-us/dotnet/api/system.security.cryptography.aes?redirectedfrom=MSDN&view=netcore-3.1
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public byte[] Encrypt(string data)
        {
            byte[] encryptedData;
            using (Aes myAes = Aes.Create())
            {
                // A new key and IV are generated on each call, so each result can be decrypted
                // only with the pair exported right after it.
                myAes.GenerateKey();
                Key = myAes.Key;
                myAes.GenerateIV();
                IV = myAes.IV;

                ICryptoTransform encryptor = myAes.CreateEncryptor(myAes.Key, myAes.IV);

               using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            swEncrypt.Write(data);
                        }

                        // Taken only after the StreamWriter is disposed, because that disposal
                        // flushes the CryptoStream and writes the final padded block; reading
                        // earlier would miss that block. ToArray still works on the closed
                        // MemoryStream.
                        encryptedData = msEncrypt.ToArray();                        
                    }
                }
            }

            return encryptedData;
        }

        public (byte[] Key, byte[] IV) ExportKeyAndIV()
        {
            return (Key, IV);
        }
    }
}
