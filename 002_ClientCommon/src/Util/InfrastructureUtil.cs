using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace Client.Common.Util
{
    /// <summary>
    /// Processing times and file data written into the log messages and returns. Plain statics, so
    /// that a using static imports them; InfrastructureUtilExtensions gives the extension form.
    /// </summary>
    public static class InfrastructureUtil
    {
        private static readonly CultureInfo Cultura = new("pt-BR");

        /// <summary>
        /// Seconds since inicio, with a decimal comma, e.g. "0,5".
        /// </summary>
        public static string Tempo_Processamento(DateTime inicio) =>
            Math.Round((DateTime.Now - inicio).TotalSeconds, 3).ToString(Cultura);

        /// <summary>
        /// Prefix of a log message or reply with the total time and, when given, the cloud
        /// authentication and authorization times: "Tempo: 1,2s (Autenticação: 0,3s Autorização: 0,8s) - ".
        /// </summary>
        public static string TempoRetornoProcessamento(DateTime inicio, string tAutenticacao = null, string tAutorizacao = null)
        {
            var detalhe = string.Empty;
            if (!string.IsNullOrWhiteSpace(tAutenticacao))
                detalhe += $"Autenticação: {tAutenticacao}s";
            if (!string.IsNullOrWhiteSpace(tAutorizacao))
                detalhe += $"{(detalhe.Length > 0 ? " " : "")}Autorização: {tAutorizacao}s";

            return $"Tempo: {Tempo_Processamento(inicio)}s{(detalhe.Length > 0 ? $" ({detalhe})" : "")} - ";
        }

        /// <summary>
        /// The file version of the program file; empty when the file has none.
        /// </summary>
        public static string Versao_Aplicativo(string arquivo) =>
            FileVersionInfo.GetVersionInfo(arquivo).FileVersion ?? string.Empty;

        /// <summary>
        /// Date of the file: tipo 1 its last write (the build), any other its creation.
        /// </summary>
        public static string Data_Arquivo(int tipo, string arquivo) =>
            (tipo == 1 ? File.GetLastWriteTime(arquivo) : File.GetCreationTime(arquivo)).ToString("dd/MM/yyyy HH:mm:ss");
    }
}
