/*
 * Sets the destination-state ICMS base from the evaluated expression. The destination value is
 * that base times the gap between the destination and interstate rates, scaled by the
 * pICMSInterPart share.
 */
using TaxesCalculator.Core.Context;
using TaxesCalculator.Models;

namespace TaxesCalculator.Strategy
{
    public class TaxIcmsUFDestStrategy : TaxStrategy
    {
        public override void CalculateTaxValue(PaymentContext context)
        {
            context.Item.vBCUFDest = NumericValueHelper.ToDouble(context.Expression.BcValue);
            // All three rates are read as percentages and divided by 100; the result is negative
            // when pICMSInter exceeds pICMSUFDest and the share is positive.
            context.Item.vICMSUFDest = NumericValueHelper
                .ToDouble(context.Item.vBCUFDest *
                    ((context.Item.pICMSUFDest / Consts.Hundred) -
                    (context.Item.pICMSInter / Consts.Hundred)) *
                    context.Item.pICMSInterPart / Consts.Hundred);
        }

        public override double GetTaxValue(PaymentContext context) =>
            NumericValueHelper.ToDouble(context.Item.vICMSUFDest);
    }
}
