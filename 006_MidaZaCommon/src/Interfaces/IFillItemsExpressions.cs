using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models.Config.Aliquota;

namespace MidaZa.Common.Interfaces
{
    /// <summary>
    /// Adds one tax's formulas to an item when the item asks for that tax to be calculated.
    /// </summary>
    public interface IFillItemsExpressions
    {
        bool CanCalculate(IItemNFCe item);

        void FillExpressions(AliquotaModelResponse formulasDefault, IItemNFCe item);
    }
}
