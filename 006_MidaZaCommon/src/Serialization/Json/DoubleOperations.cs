/*
 * Converts numeric text to a double by testing a pt-BR pattern first, then an en-US pattern, and
 * parsing with the matching format info. It throws a JsonException when neither pattern matches.
 */
using MidaZa.Common.Helpers;
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace MidaZa.Common.Serialization.Json
{
    public class DoubleOperations
    {
        /// <summary>
        /// Each match is capped at 100 ms; a slower match throws RegexMatchTimeoutException.
        /// </summary>
        private static readonly TimeSpan RegexTimeout = TimeSpan.FromMilliseconds(100);

        /// <summary>
        /// Accepts an optional minus sign, digits, and at most one dot followed by digits, such as
        /// "-12" or "3.14". No group separators are allowed.
        /// </summary>
        private readonly Regex _regexEnUs = new Regex(@"(^-?[0-9]+$)|(^-?[0-9]+\.[0-9]+$)",
            RegexOptions.None,
            RegexTimeout);

        /// <summary>
        /// Requires a comma followed by digits, optionally preceded by dot-separated groups, such
        /// as "1,5" or "1.234,56". Text without a comma, such as "1.234", falls through to the
        /// en-US rule.
        /// </summary>
        private readonly Regex _regexPtBr = new Regex(@"(^-?[0-9]+\,[0-9]+$)|(((^-?[0-9]+(\.([0-9]+))+))\,[0-9]+$)",
            RegexOptions.None,
            RegexTimeout);

        public double TryConvertStringToDouble(string stringValue)
        {
            //regra para converter PtBr
            if (_regexPtBr.IsMatch(stringValue))
            {
                double.TryParse(stringValue, NumberStyles.Number, FormatProviders.GetDoubleNumberFormatInfoPtBr(), out double numberStringReturn);
                return numberStringReturn;
            }

            //regra para converter En-Us
            if (_regexEnUs.IsMatch(stringValue))
            {
                double.TryParse(stringValue, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, FormatProviders.GetDoubleNumberFormatInfoEnUs(), out double numberStringReturn);
                return numberStringReturn;
            }

            throw new JsonException($"Valor: {stringValue}. Formato não suportado em {GetType()} .");
        }
    }
}
