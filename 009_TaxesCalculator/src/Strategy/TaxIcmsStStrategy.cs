/*
 * Fills an item's ICMS ST base and value from the evaluated expression and the AliqIcmsSt rate,
 * unless its CST_CSOSN is in Consts.IcmsStCstSN; in that case both are zeroed.
 */
using MidaZa.Domain.Models.RequestPayload;
using System.Linq;
using TaxesCalculator.Core.Context;
using TaxesCalculator.Models;

namespace TaxesCalculator.Strategy
{
    public class TaxIcmsStStrategy : TaxStrategy
    {
        public override void CalculateTaxValue(PaymentContext context)
        {
            // The base ProcessTaxAsync has already evaluated the expression by now, so an invalid
            // expression throws even for items that end up zeroed.
            if (Consts.IcmsStCstSN.Contains(context.Item.CST_CSOSN))
            {
                context.Item.vBCST = 0.0;
                context.Item.vICMSST = 0.0;

                return;
            }

            context.Item.vBCST = NumericValueHelper.ToDouble(context.Expression.BcValue);
            context.Item.vICMSST = NumericValueHelper.ToDouble(CalculateTax(context.Expression.BcValue.GetValueOrDefault(), context.AliqIcmsSt));
        }

        public override double GetTaxValue(PaymentContext context) =>
            NumericValueHelper.ToDouble(context.Item.vICMSST);
    }
}
