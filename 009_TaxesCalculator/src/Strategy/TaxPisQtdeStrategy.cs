/*
 * Stores the evaluated expression itself as the PIS value, so the expression must yield the tax
 * amount rather than a base; vBC_PIS is never set.
 */
using TaxesCalculator.Core.Context;
using TaxesCalculator.Models;

namespace TaxesCalculator.Strategy
{
    public class TaxPisQtdeStrategy : TaxStrategy
    {
        public override void CalculateTaxValue(PaymentContext context)
        {
            context.Item.vPIS = NumericValueHelper.ToDouble(context.Expression.BcValue);
        }

        public override double GetTaxValue(PaymentContext context) =>
            NumericValueHelper.ToDouble(context.Item.vPIS);
    }
}
