/*
 * Validates CNPJ strings in the 14-character alphanumeric form. Each character becomes its
 * character code minus '0', and the two check digits are computed from weighted sums modulo 11.
 * Strings whose 14 values are all equal are rejected.
 */
using System;
using System.Text.RegularExpressions;

namespace Client.Helpers
{
    public static class ValidatorHelper
    {
        /// <summary>
        /// The pattern allows twelve uppercase letters or digits followed by two digits. It is
        /// tested after ToUpperInvariant, so lowercase input can still pass.
        /// </summary>
        private static readonly Regex _regexAlphanumericCnpj = new("^[A-Z0-9]{12}[0-9]{2}$",  RegexOptions.Compiled);

        /// <summary>
        /// These weights cover positions 0 to 11 for the first check digit. The second set adds a
        /// leading 6 to cover positions 0 to 12, including the first check digit.
        /// </summary>
        private static readonly int[] _multiplicadorCnpjDigito1 = [5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2];
        private static readonly int[] _multiplicadorCnpjDigito2 = [6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2];


        public static bool ValidateCnpj(string cnpj)
        {
            // Null and blank input fails here, and so does any length other than 14, before the
            // string is uppercased.
            if (string.IsNullOrWhiteSpace(cnpj) || cnpj.Length != 14)
                return false;

            cnpj = cnpj.ToUpperInvariant(); // Mantém maiúsculas

            // Validação do formato (Regex alfanumérica)
            if (!_regexAlphanumericCnpj.IsMatch(cnpj))
                return false;

            // Converter os 14 caracteres para seus valores numéricos a partir da tabela ASCII
            Span<int> tempCnpj = stackalloc int[14];
            for (int i = 0; i < 14; i++)
            {
                // Digits map to 0 to 9, and letters map to their code minus 48; for example, 'A'
                // becomes 17 and 'Z' becomes 42.
                tempCnpj[i] = cnpj[i] - '0';
            }

            // Verifica se todos os dígitos são iguais
            if (IsAllDigitsEquals(tempCnpj))
                return false;


            var firstVerifier = ComputeCheckDigit(tempCnpj[..12], _multiplicadorCnpjDigito1);
            // Worked example for 11222333000181: the first weighted sum is 102, and 102 mod 11 is
            // 3, giving 11 - 3 = 8. The second sum is 120, and 120 mod 11 is 10, giving 1, so the
            // string is valid.
            if (firstVerifier != tempCnpj[12]) return false;

            var secondVerifier = ComputeCheckDigit(tempCnpj[..13], _multiplicadorCnpjDigito2);
            return secondVerifier == tempCnpj[13];
        }

        // Cálculo do dígito verificador (DV)
        private static int ComputeCheckDigit(Span<int> tempCnpj, int[] weights)
        {
            var sum = 0;
            for (var i = 0; i < tempCnpj.Length; i++)
                sum += (tempCnpj[i] * weights[i]);

            var remainder = (sum % 11);
            // Remainders 0 and 1 give a check digit of 0, and other remainders give 11 minus the
            // remainder, so the result always falls in 0 to 9.
            return (remainder < 2) ? 0 : 11 - remainder;
        }

        // Verificação de CNPJ com todos os números iguais
        private static bool IsAllDigitsEquals(Span<int> tempCnpj)
        {
            // This check matters because "00000000000000" would otherwise pass: every sum is 0, so
            // both computed check digits are 0 and match.
            for (var i = 1; i < tempCnpj.Length; i++)
            {
                if (tempCnpj[i] != tempCnpj[i - 1])
                {
                    return false;
                }
            }
            return true;
        }

    }
}
