/*
 * String helpers that apply Brazilian masks to CNPJ, CPF, postal code and phone numbers, format
 * quantities, decimals and date-times, and drop stray ampersands from text. The ToString(format)
 * overload picks a mask from a format key and returns an empty string for blank input or an
 * unknown key. The number masks convert the text to long or decimal first, so input with
 * non-numeric characters makes them throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DanfeGenerator.Extensions;

public static class StringExtensions
{
    private static string FormatCNPJ(string value)
    {
        if (string.IsNullOrWhiteSpace(value)) return string.Empty;

        // Punctuation is dropped but letters are kept with the digits, so "12.345.678/0001-90"
        // shrinks to 14 characters and is masked again; any other length returns the input
        // unchanged.
        var onlyNumbers = new string(value.Where(char.IsLetterOrDigit).ToArray());


        if (onlyNumbers.Length != 14) return value;

        return $"{onlyNumbers.Substring(0, 2)}.{onlyNumbers.Substring(2, 3)}.{onlyNumbers.Substring(5, 3)}/{onlyNumbers.Substring(8, 4)}-{onlyNumbers.Substring(12, 2)}";
    }

    public static string FormatQuantity(this string value)
    {
        // decimal.Parse uses the current culture, so swapping the dot for a comma makes it read
        // the dot as the decimal point only under a comma-decimal culture such as pt-BR; there
        // "1.5" becomes 1.5 and prints as "1,50".
        value = value.Replace(".", ",");
        var valueDecimal = decimal.Parse(value);
        // A whole value such as 3.0 prints as "3" with no decimals; ToInt32 throws for whole
        // values outside the int range.
        if (valueDecimal % decimal.One == decimal.Zero)
        {
            return decimal.ToInt32(valueDecimal).ToString();
        }

        return valueDecimal.ToString("n2");
    }

    public static string FormatToDateTimeString(this string value)
    {
        // Null or empty input gives an empty string; otherwise the text is parsed with pt-BR rules
        // (day before month) and printed day/month/year with 24-hour time.
        return string.IsNullOrEmpty(value) ? string.Empty : DateTimeOffset.Parse(value, CultureInfoExtensions.GetCultureInfo()).ToString("dd/MM/yyyy HH:mm:ss");
    }

    public static string RemoveHtmlSpecialEntities(this string value)
    {
        var newValue = value;
        var htmlSpecialEntities = new List<string>
        {
            "&quot;",
            "&amp;",
            "&lt;",
            "&gt;",
            "&OElig;",
            "&oelig;",
            "&Scaron;",
            "&scaron;",
            "&Yuml;",
            "&circ;",
            "&tilde;",
            "&ensp;",
            "&emsp;",
            "&thinsp;",
            "&zwnj;",
            "&zwj;",
            "&lrm;",
            "&rlm;",
            "&ndash;",
            "&mdash;",
            "&lsquo;",
            "&rsquo;",
            "&sbquo;",
            "&ldquo;",
            "&rdquo;",
            "&bdquo;",
            "&dagger;",
            "&Dagger;",
            "&permil;",
            "&lsaquo;",
            "&rsaquo;",
            "&euro;",
            "{",
            "}"
        };

        // Three passes keep the listed entities and drop every other ampersand: the entities lose
        // their "&", all remaining "&" go, then the entities get theirs back. "A & B &amp; C"
        // becomes "A  B &amp; C".
        foreach (var htmlSpecialEntity in htmlSpecialEntities)
        {
            var htmlSpecialEntityNoAmp = htmlSpecialEntity.Replace("&", "");
            newValue = newValue.Replace(htmlSpecialEntity, htmlSpecialEntityNoAmp);
        }

        newValue = newValue.Replace("&", "");
        foreach (var htmlSpecialEntity in htmlSpecialEntities)
        {
            if (htmlSpecialEntity.Contains("&"))
            {
                var htmlSpecialEntityNoAmp = htmlSpecialEntity.Replace("&", "");
                newValue = newValue.Replace(htmlSpecialEntityNoAmp, htmlSpecialEntity);
            }
        }

        return newValue.Replace(">=", ">");
    }

    /// <summary>
    /// string has no instance ToString(string), so a call such as value.ToString("CNPJ") binds to
    /// this extension.
    /// </summary>
    public static string ToString(this string str, string format)
    {
        if (string.IsNullOrWhiteSpace(str) == true) return string.Empty;

        switch (format)
        {
            case "CNPJ":
                return FormatCNPJ(str);
            case "CPF":
                // Convert.ToInt64 needs digits only, and the zero placeholders restore leading
                // zeros the conversion loses: 1234567 as CEP gives "01234-567".
                return string.Format("{0:000\\.000\\.000\\-00}", Convert.ToInt64(str));
            case "CEP":
                return string.Format("{0:00000\\-000}", Convert.ToInt64(str));
            case "Fone":
            {
                // Under 9 characters the "#" placeholders add no leading zeros (12345678 gives
                // "1234-5678"); with 10 or 11 the first two digits become the area code, so
                // 1123456789 gives "(11) 2345-6789"; longer input comes back unchanged.
                if (str.Length < 9) return string.Format("{0:####\\-####}", Convert.ToInt64(str));

                switch (str.Length)
                {
                    case 9:
                        return string.Format("{0:#####\\-####}", Convert.ToInt64(str));
                    case 10:
                        return string.Format("{0:\\(00\\) 0000\\-0000}", Convert.ToInt64(str));
                    case 11:
                        return string.Format("{0:\\(00\\) 00000\\-0000}", Convert.ToInt64(str));
                    default:
                        return str;
                }
            }
            case "ClearMask":
                // Only mask punctuation and spaces go; letters and other symbols stay.
                return str.Replace(".", "").Replace(",", "").Replace("/", "").Replace("-", "")
                    .Replace("_", "").Replace(" ", "");
            case "Dec":
                // The text is converted under the current culture, then n2 or n3 rounds to two or
                // three places and adds group separators.
                return Convert.ToDecimal(str).ToString("n2");
            case "Dec3":
                return Convert.ToDecimal(str).ToString("n3");
            default:
                return string.Empty;
        }
    }
}
