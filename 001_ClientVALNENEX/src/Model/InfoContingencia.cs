/*
 * Groups four boolean flags and two integer counters, which are all false or 0 on a new instance
 * because none are initialized.
 */
namespace Client.VALNENEX.Model
{
    public class InfoContingencia
    {
        public bool ForcadoOffLine { get; set; }
        public bool ModoOffLine { get; set; }
        public bool ModoOffLineDesabilitado { get; set; }
        public bool Iniciar_Contingencia { get; set; }
        public int Contingencia_apos_M0020 { get; set; }
        public int Qtde_Contingencia_Emitida { get; set; }
    }
}
