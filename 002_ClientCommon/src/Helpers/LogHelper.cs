/*
 * Appends a timestamped line to an hourly text file under the machine's folder in the log
 * directory. A static lock serializes writers so concurrent threads never share the file at once.
 * Any failure, such as a directory, path or encoding error, is silently discarded.
 */
using System;
using System.IO;
using System.Text;
using Client.Tools.Extensions;
using Client.Tools.IO;

namespace Client.Common.Helpers
{
    public static class LogHelper
    {
        private static readonly object Lock = new object();

        public static void GravaLog(string sThread, string metodo, string mensagem, bool bGravar_log = true)
        {
            lock (Lock)
            {
                try
                {
                    // The per-machine directory is created on demand.
                    // ValidateDataBaseCorrompidoHelper writes into this same folder.
                    var diretorio = PathExtensions.PathCombineOSPlatform(AppDirectories.Log, Environment.MachineName);

                    if (!Directory.Exists(diretorio))
                    {
                        Directory.CreateDirectory(diretorio);
                    }

                    // The name takes the form LogYYYYMMDDHH.txt, with month, day and hour
                    // zero-padded, so each hour starts a new file.
                    var caminho = PathExtensions.PathCombineOSPlatform(diretorio,
                        $"Log{DateTime.Today.Year}{DateTime.Today.Month.ToString().PadLeft(2, '0')}{DateTime.Today.Day.ToString().PadLeft(2, '0')}{DateTime.Now.ToString("HH")}.txt");
                    // The line has the form "HH:mm:ss:fff thread method - message". The " -
                    // message" part is dropped when the message is null or empty.
                    var escrever = DateTime.Now.ToString("HH:mm:ss:fff") + " " + sThread + " " + metodo + (string.IsNullOrEmpty(mensagem) ? "" : " - " + mensagem);

                    // The file is opened in append mode with the Windows-1252 code page. If that
                    // encoding cannot be obtained, the exception lands in the empty catch and the
                    // entry is lost.
                    var gravarLog = new StreamWriter(caminho, true, Encoding.GetEncoding("Windows-1252"));
                    gravarLog.WriteLine(escrever);
                    gravarLog.Flush();
                    gravarLog.Close();
                    gravarLog.Dispose();
                }
                catch
                {
                }
            }
        }
    }
}
