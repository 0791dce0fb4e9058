/*
 * Holds three CST code strings, one each for Cofins, ICMS and PIS.
 */
namespace TaxesCalculator.Models
{
    public  class CstTaxGroup
    {
        public string CstCofins { get; set; }
        public string CstIcms { get; set; }
        public string CstPis { get; set; }
    }
}
