/*
 * Supplies number formats for en-US, which uses a period as decimal separator, and pt-BR, which
 * uses a comma. Each call builds a new CultureInfo.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace MidaZa.Common.Helpers
{
    [ExcludeFromCodeCoverage]
    public static class FormatProviders
    {
        public static NumberFormatInfo GetDoubleNumberFormatInfoEnUs() => new CultureInfo("en-US").NumberFormat;
        public static NumberFormatInfo GetDoubleNumberFormatInfoPtBr() => new CultureInfo("pt-BR").NumberFormat;
    }
}
