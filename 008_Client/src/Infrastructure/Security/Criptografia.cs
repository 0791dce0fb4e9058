/*
 * Encrypts and decrypts strings with AES-256 in CBC mode and also builds an eight-character
 * machine fingerprint. When carregarValores is true, both cipher methods first fill the key table.
 * They then take the first 16 characters of the chosen key as the PBKDF2 salt and read the
 * configuration through the unit of work: CodigoAtivacao, passed through Descriptografa, becomes
 * the password, and the first 16 characters of ChavePublica become the IV. These values persist in
 * instance fields, so a call with carregarValores false reuses whatever the previous call loaded.
 * Encryption zero-pads and decryption strips trailing NULs, so the two work as a pair.
 */
using Client.VALNENEX;
using Client.Common.Util;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Tools.Management;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Client.Infrastructure.Security
{


    public class Criptografia
    {
        /// <summary>
        /// Filled lazily by CarregaChaves with indices 1 to 10.
        /// </summary>
        private readonly Dictionary<int, string> chaves = new();

        /// <summary>
        /// Sums each character code times its 1-based position, then right-pads the decimal total
        /// with zeros and cuts it to eight characters. For example, "AB" gives 65*1 + 66*2 = 197,
        /// which becomes "19700000".
        /// </summary>
        private static String Pack(string text)
        {
            int size = 8;
            int total = 0, index = 0;
            foreach (char c in text)
            {
                index++;
                total += c * index;
            }
            string packed = total.ToString() + "00000000";
            return packed.Substring(0, size);
        }

        private readonly IUnitOfWork _unitOfWork;
        private string sBeltaroSistemas = "<SALT_PLACEHOLDER>";
        private string sIV = "<IV_PLACEHOLDER>";
        private string sPasswordHash = "<PASSWORD_PLACEHOLDER>";

        /// <summary>
        /// Leaves _unitOfWork unset, so instances built this way suit only calls with
        /// carregarValores false.
        /// </summary>
        public Criptografia() { }

        public Criptografia(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        private void CarregaChaves()
        {
            // Filling only when empty keeps repeat calls from throwing on duplicate keys in
            // Dictionary.Add.
            if (chaves.Count.Equals(0))
            {
                chaves.Add(1, "<CHAVE_01_PLACEHOLDER>");
                chaves.Add(2, "<CHAVE_02_PLACEHOLDER>");
                chaves.Add(3, "<CHAVE_03_PLACEHOLDER>");
                chaves.Add(4, "<CHAVE_04_PLACEHOLDER>");
                chaves.Add(5, "<CHAVE_05_PLACEHOLDER>");
                chaves.Add(6, "<CHAVE_06_PLACEHOLDER>");
                chaves.Add(7, "<CHAVE_07_PLACEHOLDER>");
                chaves.Add(8, "<CHAVE_08_PLACEHOLDER>");
                chaves.Add(9, "<CHAVE_09_PLACEHOLDER>");
                chaves.Add(10, "<CHAVE_10_PLACEHOLDER>");
            }
        }

        public static string Code()
        {
            // Five OSManagement identifiers joined with '|' are packed into the eight-character
            // result.
            var serial = $"{OSManagement.Instance.GetCPUIdentifier()}|{OSManagement.Instance.GetBIOSId()}|{OSManagement.Instance.GetDiskIdentifier()}|{OSManagement.Instance.GetBoardId()}|{OSManagement.Instance.GetVideoAdapterId()}";
            string retorno = Pack(serial);
            return retorno;
        }

        public string BuscaChave(int indice)
        {
            if (chaves.TryGetValue(indice, out string value)) return value;
            return string.Empty;
        }

        public async Task<string> DecryptAsync(string encryptedText, int indiceChave, bool carregarValores = true)
        {
            if (carregarValores)
            {
                CarregaChaves();

                // An index outside 1 to 10 gives an empty string, and the [..16] slice then throws
                // ArgumentOutOfRangeException.
                sBeltaroSistemas = BuscaChave(indiceChave)[..16];

                var config = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();
                sPasswordHash = config.CodigoAtivacao.Descriptografa();

                // When ChavePublica is empty, the IV from the last load or the field's initial
                // value is kept.
                if (!string.IsNullOrEmpty(config.ChavePublica))
                    sIV = config.ChavePublica[..16];
            }

            byte[] inputByteArray = Convert.FromBase64String(encryptedText);
            // PBKDF2 with its default iteration count and SHA-1 derives 32 bytes, an AES-256 key.
            byte[] key = new Rfc2898DeriveBytes(sPasswordHash, Encoding.ASCII.GetBytes(sBeltaroSistemas)).GetBytes(32);

            // No padding removal here because EncryptAsync zero-pads. The zeros come back as NULs
            // and are trimmed on return, so plaintext that really ends in NULs loses them.
            var rijndael = new RijndaelManaged
            {
                Mode = CipherMode.CBC,
                Padding = PaddingMode.None
            };

            // The IV must encode to exactly 16 ASCII bytes, the AES block size, which the [..16]
            // slices provide.
            var decryptor = rijndael.CreateDecryptor(key, Encoding.ASCII.GetBytes(sIV));
            await using var memoryStream = new MemoryStream(inputByteArray);
            await using var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
            // Plaintext is never longer than the ciphertext, so a buffer of that size suffices.
            byte[] plainTextBytes = new byte[inputByteArray.Length];
            int decryptedByteCount = await cryptoStream.ReadAsync(plainTextBytes);

            return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount).TrimEnd("\0".ToCharArray());
        }

        public async Task<string> EncryptAsync(string plainText, int indiceChave, bool carregarValores = true)
        {
            if (carregarValores)
            {
                CarregaChaves();

                sBeltaroSistemas = BuscaChave(indiceChave)[..16];

                var config = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();
                sPasswordHash = config.CodigoAtivacao.Descriptografa();

                if (!string.IsNullOrEmpty(config.ChavePublica))
                    sIV = config.ChavePublica[..16];
            }

            // Zeros padding rounds the UTF-8 bytes up to a 16-byte multiple. For example, 5 bytes
            // become one 16-byte block, while 16 bytes stay 16.
            byte[] inputByteArray = Encoding.UTF8.GetBytes(plainText);
            byte[] key = new Rfc2898DeriveBytes(sPasswordHash, Encoding.ASCII.GetBytes(sBeltaroSistemas)).GetBytes(32);

            var rijndael = new RijndaelManaged
            {
                Mode = CipherMode.CBC,
                Padding = PaddingMode.Zeros
            };

            var encryptor = rijndael.CreateEncryptor(key, Encoding.ASCII.GetBytes(sIV));
            await using var memoryStream = new MemoryStream();
            await using var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
            await cryptoStream.WriteAsync(inputByteArray.AsMemory(0, inputByteArray.Length));
            // This writes the last padded block, and reading the MemoryStream before it would lose
            // that block.
            await cryptoStream.FlushFinalBlockAsync();
            byte[] cipherTextBytes = memoryStream.ToArray();

            // Base64 is the form DecryptAsync takes as input.
            return Convert.ToBase64String(cipherTextBytes);
        }
    }
}
