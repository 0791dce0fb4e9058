using MidaZa.Domain.Models.RequestPayload;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using TaxesCalculator.Core.Context;
using TaxesCalculator.Models;

namespace TaxesCalculator.Strategy
{
    /// <summary>
    /// Calculates nothing; only reports vIS, with 0 when IS is null.
    /// </summary>
    public class TaxIsStrategy : TaxStrategy
    {
        /// <summary>
        /// IS is already typed as ImpostoSeletivo, so vIS is read directly.
        /// </summary>
        public override double GetTaxValue(PaymentContext context) =>
            NumericValueHelper.ToDouble(context.Item.IS?.vIS);
    }
}
