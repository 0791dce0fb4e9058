/*
 * Handles IBS/CBS items. One formula expression is added twice, once for the state IBS tax type
 * and once for the municipal one. An item without IBSCBS data yields a null flag and code, so
 * CanCalculate returns false.
 */
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.SolucaoFiscal.Taxes;

namespace MidaZa.Common.Handlers.Authorization.FillItemsExpressions
{
    public class FillItemsExpressionsIbsCbs : FillItemsExpressionsBase
    {
        protected override void FillExpressions(IItemNFCe item, string expression)
        {
            item.Expressions.Add(new TaxCalculationExpression(TaxType.IbsEstadoDevido, expression));

            item.Expressions.Add(new TaxCalculationExpression(TaxType.IbsMunicipioDevido, expression));
        }

        protected override bool? GetCalculateField(IItemNFCe item) => item.IBSCBS?.CalculaIBSCBS;

        protected override string GetCodFormulaField(IItemNFCe item) => item.IBSCBS?.CodFormulaIBSCBS;
    }
}
