/*
 * Shared constants for the tax strategies: code lists matched against an item's CST_CSOSN, a
 * default code, the percentage divisor and the rounding precision.
 */
namespace TaxesCalculator.Models
{
    public static class Consts
    {
        public static readonly string[] IcmsCstSN = { "101", "102", "201", "202", "203", "300", "400", "500" };
        /// <summary>
        /// TaxIcmsStStrategy zeroes the ST base and value for items whose CST_CSOSN is in this
        /// list.
        /// </summary>
        public static readonly string[] IcmsStCstSN = { "101", "102", "300", "400", "500" };
        public static readonly string[] IcmsEfetCstSN = { "101", "102", "201", "202", "203", "300", "400", "900" };
        public static readonly string[] IcmsFcpStCstSN = { "101", "102", "300", "400", "500" };

        public const string CSTDefault = "99";

        public const int Zero = 0;
        public const int Hundred = 100;

        public const int DigitsRound = 2;
    }
}
