using MidaZa.Domain.Models.RequestPayload;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using TaxesCalculator.Core.Context;
using TaxesCalculator.Models;

namespace TaxesCalculator.Strategy
{
    /// <summary>
    /// Calculates nothing; only reports vIS, with 0 when IS is null.
    /// </summary>
    public class TaxIsStrategy : TaxStrategy
    {
        /// <summary>
        /// The cast throws if IS holds some other type.
        /// </summary>
        public override double GetTaxValue(PaymentContext context) =>
            NumericValueHelper.ToDouble(((ImpostoSeletivo)context.Item.IS)?.vIS);
    }
}
