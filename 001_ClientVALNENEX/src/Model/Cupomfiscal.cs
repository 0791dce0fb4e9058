/*
 * Extends CupomFiscalBase with one string, xmlProc, and ListaIntegracaoSap holds a single instance
 * of it.
 */
namespace Client.VALNENEX.Model
{
    public class Cupomfiscal : CupomFiscalBase
    {
        public Cupomfiscal() { }
        public string xmlProc { get; set; }
    }
}
