/*
 * AES contract that encrypts a string to bytes and decrypts bytes back, given a key and a vector.
 */
namespace Client.Common.Interfaces
{
    public interface IAesCriptografy
    {
        string AesDecrypt(byte[] data, byte[] chave, byte[] vetor);
        byte[] AesEncrypt(string data, byte[] chave, byte[] vetor);
    }
}
