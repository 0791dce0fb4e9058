/*
 * Wraps RijndaelSimple with one fixed set of key-derivation parameters, so callers pass only the
 * text. Encrypt returns base64 ciphertext and Decrypt reverses it. Both reject null or empty input
 * with CriptografiaException. Any failure inside the cipher is rethrown as CriptografiaException
 * with the original as the inner exception. A value encrypted here decrypts only while all six
 * fields stay unchanged.
 */
using MidaZa.Domain.Exceptions;
using System;

namespace MidaZa.Domain.Helpers
{
    public static class CryptographyHelper
    {
        private static readonly string hashAlgorithm = "SHA1";
        private static readonly string initVector = "IV_PLACEHOLDER16";
        /// <summary>
        /// 256 bits means RijndaelSimple derives keySize / 8 = 32 key bytes.
        /// </summary>
        private static readonly int keySize = 256;
        private static readonly string passPhrase = "PASSPHRASE_PLACEHOLDER";
        private static readonly int passwordIterations = 2;
        private static readonly string saltValue = "SALT_PLACEHOLDER";

        public static string Decrypt(string valor)
        {
            string retorno;

            if (string.IsNullOrEmpty(valor))
            {
                var exception = new CriptografiaException("O valor a ser descriptografado está nulo ou em branco.")
                {
                    Source = "Criptografia.Criptografa(string valor)"
                };

                throw exception;
            }

            try
            {
                retorno = RijndaelSimple.Decrypt(valor, passPhrase, saltValue, hashAlgorithm, passwordIterations, initVector, keySize);
            }
            catch (Exception ex)
            {
                // Bad base64, or text made with other parameters, ends up here, so callers only
                // ever see CriptografiaException from this method.
                throw new CriptografiaException("Falha na hora de descriptografar o valor informado.", ex);
            }

            return retorno;
        }

        public static string Encrypt(string valor)
        {
            string retorno;

            if (string.IsNullOrEmpty(valor))
            {
                var exception = new CriptografiaException("O valor a ser criptografado está nulo ou em branco.")
                {
                    Source = "Criptografia.Criptografa(string valor)"
                };

                throw exception;
            }

            try
            {
                retorno = RijndaelSimple.Encrypt(valor, passPhrase, saltValue, hashAlgorithm, passwordIterations, initVector, keySize);
            }
            catch (Exception ex)
            {
                throw new CriptografiaException("Falha na hora de criptografar o valor informado.", ex);
            }

            return retorno;
        }
    }
}
