/*
 * Reports whether an error message contains any fragment listed in
 * DataBaseConstants.MsgBDCorrompido. On a match it also writes a dated marker file into the
 * per-machine log folder.
 */
using Client.Tools.Extensions;
using Client.Tools.IO;
using System;
using System.IO;
using System.Linq;

namespace Client.Common.Helpers
{
    public static class ValidateDataBaseCorrompidoHelper
    {
        public static bool CheckDataBaseCorrompido(string MsgErro)
        {
            // The match is a case-sensitive substring test. A null MsgErro throws here.
            var corrompido = DataBaseConstants.MsgBDCorrompido.FirstOrDefault(f => MsgErro.Contains(f));

            if (!string.IsNullOrWhiteSpace(corrompido))
            {
                var yearMonthDay = $"{DateTime.Today.Year}{DateTime.Today.Month.ToString().PadLeft(2, '0')}{DateTime.Today.Day.ToString().PadLeft(2, '0')}";
                var fileName = $"BD_CORROMPIDO{yearMonthDay}.TXT";

                // WriteAllText overwrites the file, so repeated matches on one day leave a single
                // marker named BD_CORROMPIDO plus YYYYMMDD. The folder is not created here;
                // LogHelper.GravaLog creates it.
                File.WriteAllText(PathExtensions.CombineOSPlatform(AppDirectories.Log, Environment.MachineName, $"\\{fileName}"), "Banco");
            }

            return !string.IsNullOrWhiteSpace(corrompido);
        }
    }
}
