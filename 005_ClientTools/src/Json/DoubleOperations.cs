/*
 * Picks a culture for numeric text by the shape of the text, then parses it with that culture.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;
using Client.Tools.DataTypes;

namespace Client.Tools.Json;

public class DoubleOperations
{
    private readonly Regex _regexEnUs = new Regex(@"(^[0-9]+$)|(^[0-9]+\.[0-9]+$)");
    private readonly Regex _regexPtBr = new Regex(@"(^[0-9]+\,[0-9]+$)|(((^[0-9]+(\.([0-9]+))+))\,[0-9]+$)");

    public double TryConvertStringToDouble(Utf8JsonReader reader, string stringValue)
    {
        // Checked first: a comma decimal, optionally with dot-grouped thousands, so "1.234,56"
        // parses as 1234.56 under pt-BR.
        if (_regexPtBr.IsMatch(stringValue))
        {
            double.TryParse(stringValue, NumberStyles.Number, FormatProviders.GetDoubleNumberFormatInfoPtBr(),
                out var numberDouble);

            return numberDouble;
        }

        // Plain digits or one dot decimal, so "1.234" parses as 1.234, not 1234. Signs, exponents
        // and "1,234.5" match neither pattern and throw.
        if (_regexEnUs.IsMatch(stringValue))
        {
            double.TryParse(stringValue, NumberStyles.AllowDecimalPoint, FormatProviders.GetDoubleNumberFormatInfoEnUs(),
                out var numberDouble);

            return numberDouble;
        }

        throw new JsonException($"Valor: {reader.GetString()}. Formato não suportado em {GetType()} .");
    }
}
