using System.Threading.Tasks;
using TaxesCalculator.Core.Context;

namespace TaxesCalculator.Interfaces
{
    /// <summary>
    /// One tax of an item: evaluates its base formula and writes the computed value into the item.
    /// </summary>
    public interface ITaxStrategy
    {
        void CalculateTaxValue(PaymentContext context);

        double GetTaxValue(PaymentContext context);

        Task ProcessTaxAsync(PaymentContext context);
    }
}
