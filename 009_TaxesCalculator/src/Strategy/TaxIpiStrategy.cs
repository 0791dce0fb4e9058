/*
 * Computes IPI either per unit or by rate, replacing the shared flow so the expression is
 * evaluated only in rate mode.
 */
using System.Threading.Tasks;
using TaxesCalculator.Core.Context;
using TaxesCalculator.Models;

namespace TaxesCalculator.Strategy
{
    public class TaxIpiStrategy : TaxStrategy
    {
        public override double GetTaxValue(PaymentContext context) =>
            NumericValueHelper.ToDouble(context.Item.vIPI);

        public override async Task ProcessTaxAsync(PaymentContext context)
        {
            if (context?.Item == null)
                return;

            // With a positive QUnid the value is QUnid × VUnid, e.g. 10 × 1.5 = 15; no expression
            // is evaluated and vBC_IPI is left as it was.
            if (context.QUnid > 0)
                context.Item.vIPI = NumericValueHelper.ToDouble(context.QUnid * context.VUnid);
            else
            {
                // Otherwise the base comes from the expression, and vIPI is that base times
                // AliqIpi percent.
                await CalculateTaxBaseAsync(context);

                context.Item.vBC_IPI = NumericValueHelper.ToDouble(context.Expression.BcValue);
                context.Item.vIPI = NumericValueHelper.ToDouble(CalculateTax(context.Expression.BcValue.GetValueOrDefault(), context.AliqIpi));
            }
        }
    }
}
