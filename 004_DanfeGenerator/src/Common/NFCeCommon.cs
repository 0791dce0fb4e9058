/*
 * Builds one-line text describing a consumer or a delivery recipient for printed receipt layouts.
 * GetInfoConsumidor reads fields from the first dest entry of a DanfeDataSet. GetInfoEntrega pulls
 * each field out of a raw string by tag name through UtilDanfeGenerator.GetConteudoTag. Both
 * methods append only non-blank fields, in a fixed order with fixed separators, and share no
 * state.
 */
using DanfeGenerator.Helpers;
using DanfeGenerator.Models.Datasource;
using System.Text;

namespace DanfeGenerator.Common
{
    public static class NFCeCommon
    {
        public static string GetInfoConsumidor(DanfeDataSet danfeDataSet)
        {
            // Only dest[0] is read; any further destinatário entries have no effect on the text.
            var stringBuilderDest = new StringBuilder(danfeDataSet.dest[0].documento);
            // The match is exact and case-sensitive, so any other spelling falls through to the
            // detailed branch.
            if (stringBuilderDest.ToString() == "NÃO IDENTIFICADO")
            {
                return "CONSUMIDOR NÃO IDENTIFICADO";
            }
            else
            {
                // The documento text stays in the builder, and the prefix is inserted before it,
                // e.g. documento "CPF", CPF "123", xNome "Ana", xLgr "Rua A", nro "10" gives
                // "CONSUMIDOR - CPF 123 - Ana - Rua A, 10".
                stringBuilderDest.Insert(0, "CONSUMIDOR - ");
                // A null, empty or whitespace field is skipped together with its separator, so no
                // doubled dashes or commas appear.
                if (!string.IsNullOrWhiteSpace(danfeDataSet.dest[0].CPF))
                {
                    stringBuilderDest.Append($" {danfeDataSet.dest[0].CPF}");
                }

                if (!string.IsNullOrWhiteSpace(danfeDataSet.dest[0].xNome))
                {
                    stringBuilderDest.Append($" - {danfeDataSet.dest[0].xNome}");
                }

                // The street is joined with " - " and the later address parts with ", ", which
                // keeps the name visually apart from the address.
                if (!string.IsNullOrWhiteSpace(danfeDataSet.dest[0].xLgr))
                {
                    stringBuilderDest.Append($" - {danfeDataSet.dest[0].xLgr}");
                }

                if (!string.IsNullOrWhiteSpace(danfeDataSet.dest[0].nro))
                {
                    stringBuilderDest.Append($", {danfeDataSet.dest[0].nro}");
                }

                if (!string.IsNullOrWhiteSpace(danfeDataSet.dest[0].xCpl))
                {
                    stringBuilderDest.Append($", {danfeDataSet.dest[0].xCpl}");
                }

                if (!string.IsNullOrWhiteSpace(danfeDataSet.dest[0].xBairro))
                {
                    stringBuilderDest.Append($", {danfeDataSet.dest[0].xBairro}");
                }

                if (!string.IsNullOrWhiteSpace(danfeDataSet.dest[0].xMun))
                {
                    stringBuilderDest.Append($", {danfeDataSet.dest[0].xMun}");
                }

                if (!string.IsNullOrWhiteSpace(danfeDataSet.dest[0].UF))
                {
                    stringBuilderDest.Append($", {danfeDataSet.dest[0].UF}");
                }
            }
            return stringBuilderDest.ToString();
        }

        /// <summary>
        /// Unlike GetInfoConsumidor, this method has no "not identified" case, and it also prints
        /// the municipality code.
        /// </summary>
        public static string GetInfoEntrega(string entrega)
        {
            var CPF = UtilDanfeGenerator.GetConteudoTag(entrega, "CPF");
            var CNPJ = UtilDanfeGenerator.GetConteudoTag(entrega, "CNPJ");
            var xNome = UtilDanfeGenerator.GetConteudoTag(entrega, "xNome");
            var xLgr = UtilDanfeGenerator.GetConteudoTag(entrega, "xLgr");
            var nro = UtilDanfeGenerator.GetConteudoTag(entrega, "nro");
            var xCpl = UtilDanfeGenerator.GetConteudoTag(entrega, "xCpl");
            var xBairro = UtilDanfeGenerator.GetConteudoTag(entrega, "xBairro");
            var cMun = UtilDanfeGenerator.GetConteudoTag(entrega, "cMun");
            var xMun = UtilDanfeGenerator.GetConteudoTag(entrega, "xMun");
            var UF = UtilDanfeGenerator.GetConteudoTag(entrega, "UF");
            // The prefix is always written, so if every tag is blank the result is just
            // "CONSUMIDOR - ".
            var stringBuilderEntrega = new StringBuilder("CONSUMIDOR - ");
            if (!string.IsNullOrWhiteSpace(CPF))
            {
                // The label follows the prefix with no extra separator, e.g. CPF "123", xNome
                // "Ana", UF "SC" gives "CONSUMIDOR - CPF - 123 - Ana, SC".
                stringBuilderEntrega.Append($"CPF - {CPF}");
            }

            if (!string.IsNullOrWhiteSpace(CNPJ))
            {
                stringBuilderEntrega.Append($"CNPJ - {CNPJ}");
            }

            if (!string.IsNullOrWhiteSpace(xNome))
            {
                stringBuilderEntrega.Append($" - {xNome}");
            }

            if (!string.IsNullOrWhiteSpace(xLgr))
            {
                stringBuilderEntrega.Append($" - {xLgr}");
            }

            if (!string.IsNullOrWhiteSpace(nro))
            {
                stringBuilderEntrega.Append($", {nro}");
            }

            if (!string.IsNullOrWhiteSpace(xCpl))
            {
                stringBuilderEntrega.Append($", {xCpl}");
            }

            if (!string.IsNullOrWhiteSpace(xBairro))
            {
                stringBuilderEntrega.Append($", {xBairro}");
            }

            // cMun is printed before xMun, so both the code and the name of the municipality
            // appear when present.
            if (!string.IsNullOrWhiteSpace(cMun))
            {
                stringBuilderEntrega.Append($", {cMun}");
            }

            if (!string.IsNullOrWhiteSpace(xMun))
            {
                stringBuilderEntrega.Append($", {xMun}");
            }

            if (!string.IsNullOrWhiteSpace(UF))
            {
                stringBuilderEntrega.Append($", {UF}");
            }

            return stringBuilderEntrega.ToString();
        }
    }
}
