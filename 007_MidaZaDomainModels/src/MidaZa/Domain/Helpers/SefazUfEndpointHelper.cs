/*
 * Maps a state to the SEFAZ endpoint name used for it, and numeric UF codes to UfCode values.
 */
using MidaZa.Domain.Models;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using MidaZa.Domain.Extensions;
using System;

namespace MidaZa.Domain.Helpers
{
    public static class SefazUfEndpointHelper
    {
        private static readonly IEnumerable<string> customSefazEndpointsUFCodes = new[]
        { "am", "ce", "go", "mg", "ms", "mt", "pr", "rs", "sp" };

        public static string GetSefazUf(UfCode uf) => GetSefazUf(uf.ToString());

        public static string GetSefazUf(string uf)
        {
            // The nine listed states use their own lower-cased code; any other, for example "BA",
            // maps to "svrs". A null uf throws.
            if (customSefazEndpointsUFCodes.Contains(uf.ToLower()))
                return uf.ToLower();

            return "svrs";
        }

        public static UfCode GetSefazUFByCode(string codeUF)
        {
            // Non-numeric text or a number that is not a defined UfCode falls back to UfCode.AN.
            if (int.TryParse(codeUF, out var value) && Enum.IsDefined(typeof(UfCode), value))
                return (UfCode)value;

            return UfCode.AN;
        }

        public static UfCode GetUfCodeByXml(XDocument xml)
        {
            // Reads the text of the first cUF element and maps it as a numeric code, so an unknown
            // value also ends up as AN.
            var uf = xml.GetFirstElementByName("cUF").Value;

            return GetSefazUFByCode(uf);
        }
    }
}
