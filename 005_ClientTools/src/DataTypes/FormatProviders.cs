/*
 * Supplies number-format rules for the en-US and pt-BR cultures, building a new NumberFormatInfo
 * on each call.
 */
using System.Globalization;

namespace Client.Tools.DataTypes;

public static class FormatProviders
{
    public static NumberFormatInfo GetDoubleNumberFormatInfoEnUs() => new CultureInfo("en-US").NumberFormat;

    public static NumberFormatInfo GetDoubleNumberFormatInfoPtBr() => new CultureInfo("pt-BR").NumberFormat;
}
