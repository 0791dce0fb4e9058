using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models.SolucaoFiscal.Taxes;

namespace TaxesCalculator.Core.Context
{
    /// <summary>
    /// What a tax strategy works on: the item it fills, the base formula and the rates. Every
    /// identifier of a formula names one of these properties, matched case-insensitively.
    /// </summary>
    public class PaymentContext
    {
        public IItemNFCe Item { get; set; }
        public TaxCalculationExpression Expression { get; set; }

        public double AliqIcmsSt { get; set; }
        public double AliqIpi { get; set; }
        public double AliqPis { get; set; }
        public double AliqPisSt { get; set; }

        /// <summary>
        /// Per-unit IPI: units and value per unit.
        /// </summary>
        public double QUnid { get; set; }
        public double VUnid { get; set; }

        /// <summary>
        /// Per-unit PIS ST: quantity base and value per unit.
        /// </summary>
        public double QBCProdPisSt { get; set; }
        public double VAliqProdPisSt { get; set; }
    }
}
