/*
 * Extends CupomFiscalBase with xmlNfe, and ListaIntegracaoSap holds these in a nullable list.
 */
namespace Client.VALNENEX.Model
{
    public class Cuponsfiscais : CupomFiscalBase
    {
        public Cuponsfiscais() { }
        public string xmlNfe { get; set; }
    }
}
