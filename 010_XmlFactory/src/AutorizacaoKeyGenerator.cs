/*
 * Builds the numeric authorization access key. GenerateKeyNF concatenates issuer and document
 * fields into a fixed-width prefix. GenerateVerificationCode then appends an 8-digit random
 * numeric code and the modulo-11 check digit from GetVerificationCode. The check digit covers
 * everything appended before it, so the field order must stay as it is.
 */
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using System;
using System.Security.Cryptography;
using System.Text;

namespace XmlFactory
{
    public sealed class AutorizacaoKeyGenerator
        : IKeyGenerator<DadosNFCe>
    {
        /// <summary>
        /// Holds one weight per position of the 43-character prefix, applied left to right by
        /// index. The array length is also the longest prefix GetVerificationCode accepts.
        /// </summary>
        private static readonly int[] Weights =
        {
            4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2, 9, 8, 7,
             6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2
        };

        private void GenerateVerificationCode(StringBuilder partialKey)
        {
            byte[] randomBytes = new byte[4];

            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(randomBytes);
            }

            // Converte os bytes em um inteiro de 32 bits
            int randomInt = System.Math.Abs(BitConverter.ToInt32(randomBytes, 0));

            // Ajusta para obter um número dentro do range de 8 dígitos (0..99999999)
            int codigoNumerico = randomInt % 100000000; // 10^8

            // Formata o número para sempre ter 8 dígitos, incluindo zeros à esquerda se necessário
            partialKey.Append(codigoNumerico.ToString().PadLeft(8, '0'));
            // This must run after the random code is appended, because the check digit covers the
            // whole prefix including that code.
            partialKey.Append(GetVerificationCode(partialKey.ToString()));
        }

        public string GenerateKeyNF(DadosNFCe payload, DataEmissor dataEmissor)
        {
            try
            {
                var partialKey = new StringBuilder();

                // Parses the issuer's state abbreviation into the UfCode enum and appends its
                // numeric value. An unknown abbreviation makes Enum.Parse throw, and the catch
                // below wraps that in InvalidOperationException.
                int Uf = (int)Enum.Parse(typeof(UfCode), dataEmissor.Pessoa.Endereco.UF);
                partialKey.Append(Uf);

                // Takes characters 2-3 and 5-6 of dhEmi. For example, "2024-03-15T10:00:00-03:00"
                // gives "24" and then "03", the year and month of issue.
                partialKey.Append(payload.dhEmi.Substring(2, 2));
                partialKey.Append(payload.dhEmi.Substring(5, 2));
                // The fixed widths (14, 3, 9) keep each field at its position so the weights line
                // up. A longer value is not truncated and would shift every later field.
                partialKey.Append(payload.CNPJ.PadLeft(14, '0'));
                // NFC-e is model 65; any other product id yields NF-e model "55".
                partialKey.Append((payload.IdProduto == (TipoProduto.NFCe).ToIntValue()) ? CommonConsts.ModeloNFCe : CommonConsts.ModeloNFe);
                partialKey.Append(payload.serie.ToString().PadLeft(3, '0'));
                partialKey.Append(payload.nNF.ToString().PadLeft(9, '0'));
                partialKey.Append(payload.tpEmis);

                GenerateVerificationCode(partialKey);
                return partialKey.ToString();
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Fail to generate autorizacao key", ex);
            }
        }

        public int GetVerificationCode(string partialKey)
        {
            if (partialKey.Length > Weights.Length)
            {
                throw new InvalidOperationException("Chave NFe inválida: deve ter exatamente 43 dígitos");
            }

            int total = 0;
            for (int i = 0; i < partialKey.Length; i++)
            {
                char numberChar = partialKey[i];

                int digit = numberChar - '0';
                int weight = Weights[i];

                total += digit * weight;
            }
            // Example: a total of 145 gives remainder 2 and digit 9. Remainder 0 or 1 gives digit
            // 0, so the result is always a single digit from 0 to 9.
            int remainder = total % 11;

            if (remainder > 1)
            {
                return 11 - remainder;
            }

            return 0;
        }
    }
}
