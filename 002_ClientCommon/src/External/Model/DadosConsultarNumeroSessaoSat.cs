/*
 * Property bag with a single int NumeroSessao, zero unless set.
 */
namespace Client.Common.External.Model
{
    public class DadosConsultarNumeroSessaoSat
    {
        public int NumeroSessao { get; set; }
    }
}
