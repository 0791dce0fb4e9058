/*
 * Base class with five string fields that Cupomfiscal and Cuponsfiscais share, and each of those
 * subclasses adds one XML string property.
 */
namespace Client.VALNENEX.Model
{
    public class CupomFiscalBase
    {
        public CupomFiscalBase() { }
        public string  cnpjEmitente { get; set; }
        public string  dataEmissao { get; set; }
        public string  modeloDocFiscal { get; set; }
        public string  numCupomFiscal { get; set; }
        public string  numSerie { get; set; }
    }
}
