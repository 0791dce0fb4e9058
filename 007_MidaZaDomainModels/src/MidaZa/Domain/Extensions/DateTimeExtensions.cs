using System;
using System.Globalization;
using MidaZa.Domain.Models;

namespace MidaZa.Domain.Extensions
{
    /// <summary>
    /// Brazilian times: Brasília is UTC-3 and no state keeps daylight saving, so each state has a
    /// fixed offset.
    /// </summary>
    public static class DateTimeExtensions
    {
        private static readonly TimeSpan BrasiliaOffset = TimeSpan.FromHours(-3);

        public static CultureInfo GetCultureInfo() => CultureInfo.GetCultureInfo("pt-BR");

        public static DateTimeOffset ToBrasilStateStandardTime(this DateTimeOffset value, UfCode uf)
        {
            var offset = uf switch
            {
                UfCode.AC => TimeSpan.FromHours(-5),
                UfCode.AM or UfCode.RO or UfCode.RR or UfCode.MT or UfCode.MS => TimeSpan.FromHours(-4),
                _ => BrasiliaOffset
            };

            return value.ToOffset(offset);
        }

        public static DateTimeOffset ToOfficialBrasilStandardTime(this DateTimeOffset value) =>
            value.ToOffset(BrasiliaOffset);

        /// <summary>
        /// The SEFAZ date-time format, e.g. 2024-05-10T14:30:00-03:00.
        /// </summary>
        public static string ToStandardFormat(this DateTimeOffset value) =>
            value.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture);

        public static string ToStandardFormat(this DateTime value) =>
            value.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture);
    }
}
