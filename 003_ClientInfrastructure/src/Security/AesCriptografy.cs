/*
 * Encrypts a string to AES bytes and decrypts such bytes back to a string, using the caller's key
 * and IV and the platform's default AES settings (CBC mode, PKCS7 padding). A key that is not 16,
 * 24 or 32 bytes, or an IV that is not 16 bytes, makes the setter throw.
 */
using Client.Common.Interfaces;
using System.IO;
using System.Security.Cryptography;

namespace Client.Infrastructure.Security;

public class AesCriptografy : IAesCriptografy
{
    public string AesDecrypt(byte[] data, byte[] chave, byte[] vetor)
    {
        string texto = null;

        using (Aes aesAlg = Aes.Create())
        {
            aesAlg.Key = chave;
            aesAlg.IV = vetor;

            var decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);
            using var msDecrypt = new MemoryStream(data);
            using var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read);
            using var srDecrypt = new StreamReader(csDecrypt);
            texto = srDecrypt.ReadToEnd();
        }

        return texto;
    }

    public byte[] AesEncrypt(string data, byte[] chave, byte[] vetor)
    {
        byte[] resultado;

        using (Aes aesAlg = Aes.Create())
        {
            aesAlg.Key = chave;
            aesAlg.IV = vetor;

            var encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);
            using var msEncrypt = new MemoryStream();
            using var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);
            // The writer must be disposed before ToArray. Closing it closes the CryptoStream,
            // which writes the final padded block, and MemoryStream.ToArray still works on the
            // closed stream.
            using (var swEncrypt = new StreamWriter(csEncrypt))
            {
                swEncrypt.Write(data);
            }
            resultado = msEncrypt.ToArray();
        }
        return resultado;
    }
}
