/*
 * Computes PIS ST by quantity when QBCProdPisSt is positive, and otherwise from the evaluated
 * expression and the AliqPisSt rate.
 */
using MidaZa.Domain.Models.RequestPayload;
using System.Threading.Tasks;
using TaxesCalculator.Core.Context;
using TaxesCalculator.Models;

namespace TaxesCalculator.Strategy
{
    public class TaxPisStStrategy : TaxStrategy
    {
        public override double GetTaxValue(PaymentContext context) =>
            NumericValueHelper.ToDouble(context.Item.vPISST);

        public override async Task ProcessTaxAsync(PaymentContext context)
        {
            if (context?.Item == null)
                return;

            // Quantity mode multiplies QBCProdPisSt by VAliqProdPisSt, e.g. 4 × 0.25 = 1.00. It
            // skips the expression and leaves vBC_PISST unchanged.
            if (context.QBCProdPisSt > 0)
                context.Item.vPISST = NumericValueHelper.ToDouble(context.QBCProdPisSt * context.VAliqProdPisSt);
            else
            {
                // A missing or blank expression throws ArgumentException here.
                await CalculateTaxBaseAsync(context);

                context.Item.vBC_PISST = NumericValueHelper.ToDouble(context.Expression.BcValue);
                context.Item.vPISST = NumericValueHelper.ToDouble(CalculateTax(context.Expression.BcValue.GetValueOrDefault(), context.AliqPisSt));
            }
        }
    }
}
