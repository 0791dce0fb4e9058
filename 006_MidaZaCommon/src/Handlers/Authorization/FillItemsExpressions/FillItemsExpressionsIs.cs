/*
 * Handles the Imposto Seletivo tax family. It adds one expression of type ImpostoSelectivo.
 */
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.SolucaoFiscal.Taxes;

namespace MidaZa.Common.Handlers.Authorization.FillItemsExpressions
{
    public class FillItemsExpressionsIs : FillItemsExpressionsBase
    {
        protected override void FillExpressions(IItemNFCe item, string expression)
        {
            item.Expressions.Add(new TaxCalculationExpression(TaxType.ImpostoSelectivo, expression));
        }

        /// <summary>
        /// A null IS block gives a null flag and code, so the item is not calculable.
        /// </summary>
        protected override bool? GetCalculateField(IItemNFCe item) => item.IS?.CalculaIS;

        protected override string? GetCodFormulaField(IItemNFCe item) => item.IS?.CodFormulaIS;
    }
}
