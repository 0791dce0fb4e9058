/*
 * SAT device settings: string codes and signature, byte-sized manufacturer, model and usage
 * values, and a nullable timeout that stays null when not supplied.
 */
namespace Client.Common.Models.Configuracoes
{
    public class SatConfig
    {
        public string AssinaturaSat { get; set; }

        public string CodigoAtivacaoSat { get; set; }

        public string CodigoSegurancaRede { get; set; }

        public byte Fabricante { get; set; }

        public byte ModeloSat { get; set; }

        public int? TempoTimeoutSat { get; set; }

        public byte UtilizaSat { get; set; }
    }
}
