/*
 * Percent-based PIS records the evaluated expression as vBC_PIS, then sets vPIS to base × AliqPis
 * / 100 rounded to two places; e.g. 200 at 1.65 gives 3.30.
 */
using TaxesCalculator.Core.Context;
using TaxesCalculator.Models;

namespace TaxesCalculator.Strategy
{
    public class TaxPisStrategy : TaxStrategy
    {
        public override void CalculateTaxValue(PaymentContext context)
        {
            context.Item.vBC_PIS = NumericValueHelper.ToDouble(context.Expression.BcValue);
            context.Item.vPIS = NumericValueHelper.ToDouble(CalculateTax(context.Expression.BcValue.GetValueOrDefault(), context.AliqPis));
        }

        public override double GetTaxValue(PaymentContext context) =>
            NumericValueHelper.ToDouble(context.Item.vPIS);
    }
}
