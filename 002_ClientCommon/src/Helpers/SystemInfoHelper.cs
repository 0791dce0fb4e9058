using System;

namespace Client.Common.Helpers
{
    /// <summary>
    /// Builds a one-line description of the machine for diagnostics.
    /// </summary>
    public static class SystemInfoHelper
    {
        public static string GetSystemInfo(string version = null, string ipAddress = null)
        {
            try
            {
                var machineName = Environment.MachineName ?? "UNKNOWN";
                var ip = ipAddress ?? "0.0.0.0";
                var ver = version ?? "0.0.0.0";
                var data = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                return $"Máquina: {machineName} | IP: {ip} | Versão: {ver} | Data: {data}";
            }
            catch (Exception ex)
            {
                return $"Erro ao obter informações do sistema: {ex.Message}";
            }
        }
    }
}
