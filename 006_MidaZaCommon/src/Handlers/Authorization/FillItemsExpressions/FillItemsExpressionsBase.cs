/*
 * Decides, for one tax family, whether an NFC-e item should be calculated, and adds the matching
 * calculation expressions to the item. Subclasses supply the flag and the formula code read from
 * the item, and the code adds the expressions. The base class looks up the formula code in
 * AliquotaModelResponse.KeyValues and passes the expression it finds on to the subclass.
 */
using MidaZa.Common.Interfaces;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models.Config.Aliquota;

namespace MidaZa.Common.Handlers.Authorization.FillItemsExpressions
{
    public abstract class FillItemsExpressionsBase : IFillItemsExpressions
    {
        protected abstract void FillExpressions(IItemNFCe item, string expression);

        protected abstract bool? GetCalculateField(IItemNFCe item);

        protected abstract string? GetCodFormulaField(IItemNFCe item);

        /// <summary>
        /// Both conditions must hold. A flag of true with code "F1" passes; a flag of null or
        /// false, or an empty code, does not.
        /// </summary>
        protected static bool CanCalculate(bool? calculaField, string? codFormulaField) => calculaField == true && !string.IsNullOrEmpty(codFormulaField);

        /// <summary>
        /// A null code or a code absent from KeyValues yields null, and then the caller adds
        /// nothing.
        /// </summary>
        protected static string? GetExpression(AliquotaModelResponse formulasDefault, string? codFormulaField)
        {
            if (codFormulaField is null)
            {
                return null;
            }

            if (formulasDefault.KeyValues.TryGetValue(codFormulaField, out var expression) is false)
            {
                return null;
            }

            return expression;
        }

        public bool CanCalculate(IItemNFCe item)
        {
            return CanCalculate(GetCalculateField(item), GetCodFormulaField(item));
        }

        /// <summary>
        /// Does not consult the calculate flag; it only needs a formula code that resolves to an
        /// expression.
        /// </summary>
        public void FillExpressions(AliquotaModelResponse formulasDefault, IItemNFCe item)
        {
            if (GetExpression(formulasDefault, GetCodFormulaField(item)) is not string expression)
            {
                return;
            }

            FillExpressions(item, expression);
        }
    }
}
