/*
 * Interval settings. The central-communication and contingency cycles are nullable, so unset
 * values stay null instead of zero.
 */
namespace Client.Common.Models.Configuracoes
{
    public class IntervalsConfig
    {
        public int CicloThread { get; set; }

        public int? CicloThreadComunicaCentral { get; set; }

        public int? CicloThreadContingencia { get; set; }

        public int IntervaloBackup { get; set; }
    }
}
