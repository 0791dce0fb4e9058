/*
 * Returns the fixed pt-BR culture that the string formatting and report code use.
 */
using System.Globalization;

namespace DanfeGenerator.Extensions
{
    public static class CultureInfoExtensions
    {
        public static CultureInfo GetCultureInfo()
        {
            return CultureInfo.GetCultureInfo("pt-BR");
        }
    }
}
