/*
 * Holds a formula text tied to a TaxType. BcValue can only be changed through SetBcValue and
 * starts null until that call.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.SolucaoFiscal.Taxes;

[ExcludeFromCodeCoverage]
public class TaxCalculationExpression
{
    /// <summary>
    /// The private setter means SetBcValue is the only way to change it once constructed.
    /// </summary>
    public double? BcValue { get; private set; }
    public string Expression { get; set; }
    public TaxType TaxId { get; set; }

    public void SetBcValue(double? value) => BcValue = value;

    public TaxCalculationExpression(TaxType taxId, string expression)
    {
        TaxId = taxId;
        Expression = expression;
    }
}
