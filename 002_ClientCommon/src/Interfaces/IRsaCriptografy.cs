/*
 * RSA contract: generate security keys for a CNPJ root, decrypt data with a private key and
 * password, and derive a SHA password string from raw data.
 */
using Client.Common.Models.Certificado;
using System.Threading.Tasks;

namespace Client.Common.Interfaces
{
    public interface IRsaCriptografy
    {
        byte[] DecryptRsa(byte[] privateKey, byte[] data, string SHApassword);

        Task<SecurityKeys> GenerateKeysForEmissorAsync(string cnpjRaiz);

        string GenerateSHAPassword(string rawData);
    }
}
