/*
 * FastReport helpers: a parameter lookup that throws instead of returning null, a column reader
 * that turns a missing value into null, and a Linux-only pass that turns off text outlines and
 * makes every text object bold.
 */
using FastReport;
using FastReport.Data;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.InteropServices;

namespace DanfeGenerator.Extensions
{
    public static class ReportExtensions
    {
        public static Parameter GetParameterByName(this Report report, string parameterName)
        {
            // FindByName gives null when no parameter matches, and the null-coalescing throw turns
            // that into an exception that names the parameter.
            return report.Report.Parameters.FindByName(parameterName) ??
                   throw new InvalidOperationException($"Parâmetro ({parameterName}) não encontrado no relatório!");
        }

        public static string GetValueStringFrom(this Report report, string table, string column)
        {
            var value = report.Report.GetColumnValue($"{table}.{column}");
            // A null column value gives a null string, not an empty one.
            return value == null ? default : value.ToString();
        }

        [ExcludeFromCodeCoverage]
        public static Report TextFormatForLinux(this Report report)
        {
            // On any other platform the report comes back unchanged.
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                return report;

            var outline = new TextOutline { Enabled = false };

            foreach (var obj in report.AllObjects)
            {
                if (obj is not TextObject textObject)
                    continue;

                textObject.TextOutline = outline;

                var oldFont = textObject.Font;
                // The family and size are kept and the style becomes Bold alone, so italic or
                // underline is lost.
                textObject.Font = new Font(oldFont.FontFamily, oldFont.Size, FontStyle.Bold);
            }
            return report;
        }
    }
}
