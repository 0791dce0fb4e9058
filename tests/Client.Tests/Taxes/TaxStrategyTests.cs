/*
 * Runs each tax strategy over a PaymentContext. ProcessTaxAsync normalizes the formula text and
 * evaluates it against the context's properties into BcValue. GetTaxValue then applies that
 * strategy's own rate, so both calls must happen in that order on the same context.
 */
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using MidaZa.Domain.Models.SolucaoFiscal.Taxes;
using TaxesCalculator.Core.Context;
using TaxesCalculator.Strategy;

namespace Client.Tests.Taxes;

public class TaxStrategyTests
{
    // The base formula as the rates cache holds it: unicode operators, spaces, any case.
    private static PaymentContext Contexto(string cst = "00") => new()
    {
        Item = new ItemNFCe { CST_CSOSN = cst, pICMSUFDest = 18, pICMSInter = 12, pICMSInterPart = 100 },
        Expression = new TaxCalculationExpression(TaxType.ImpostoSelectivo, "vunid × 8 − 20"),
        VUnid = 12.5,
        AliqPis = 1.65,
        AliqPisSt = 2,
        AliqIpi = 10,
        AliqIcmsSt = 18,
    };

    /// <summary>
    /// With VUnid 12.5 the base is 12.5 × 8 − 20 = 80; PIS 1.65% gives 1.32, PIS ST 2% gives 1.6,
    /// IPI 10% gives 8 and ICMS ST 18% gives 14.4.
    /// </summary>
    [Theory]
    [InlineData(typeof(TaxPisStrategy), 1.32)]
    [InlineData(typeof(TaxPisQtdeStrategy), 80)]
    [InlineData(typeof(TaxPisStStrategy), 1.6)]
    [InlineData(typeof(TaxIpiStrategy), 8)]
    [InlineData(typeof(TaxIcmsStStrategy), 14.4)]
    public async Task Each_strategy_applies_its_rate_to_the_base_its_formula_gives(Type tipo, double valor)
    {
        // Activator needs a public parameterless constructor on every strategy listed.
        var estrategia = (TaxStrategy)Activator.CreateInstance(tipo);
        var contexto = Contexto();

        await estrategia.ProcessTaxAsync(contexto);

        // Normalization swaps the unicode operators for * and - and drops spaces, but keeps the
        // letter case as written.
        Assert.Equal("vunid*8-20", contexto.Expression.Expression);
        Assert.Equal(80, contexto.Expression.BcValue);
        Assert.Equal(valor, estrategia.GetTaxValue(contexto));
    }

    /// <summary>
    /// Without a formula, IPI is QUnid 10 × VUnid 1.5 = 15, and PIS ST is QBCProdPisSt 100 ×
    /// VAliqProdPisSt 0.05 = 5.
    /// </summary>
    [Theory]
    [InlineData(typeof(TaxIpiStrategy), 15)]
    [InlineData(typeof(TaxPisStStrategy), 5)]
    public async Task A_per_unit_charge_needs_no_formula(Type tipo, double valor)
    {
        var estrategia = (TaxStrategy)Activator.CreateInstance(tipo);
        var contexto = new PaymentContext { Item = new ItemNFCe(), QUnid = 10, VUnid = 1.5, QBCProdPisSt = 100, VAliqProdPisSt = 0.05 };

        await estrategia.ProcessTaxAsync(contexto);

        Assert.Equal(valor, estrategia.GetTaxValue(contexto));
    }

    [Fact]
    public async Task Icms_st_is_zero_for_a_simples_nacional_csosn_without_st()
    {
        // CSOSN 102 is given in place of the default CST 00, and ICMS ST must then leave both the
        // base and the value at zero.
        var contexto = Contexto("102");

        await new TaxIcmsStStrategy().ProcessTaxAsync(contexto);

        Assert.Equal(0, contexto.Item.vBCST);
        Assert.Equal(0, contexto.Item.vICMSST);
    }

    [Fact]
    public async Task Icms_uf_dest_shares_the_rate_difference_on_the_formula_base()
    {
        var contexto = Contexto();
        // A plain "x" is also read as multiplication: 12.5 × 80 gives the base of 1000.
        contexto.Expression.Expression = "VUnid x 80";

        await new TaxIcmsUFDestStrategy().ProcessTaxAsync(contexto);

        Assert.Equal(1000, contexto.Item.vBCUFDest);
        // 1000 × (18% − 12%) × 100% of the share = 60.
        Assert.Equal(60, new TaxIcmsUFDestStrategy().GetTaxValue(contexto));
    }

    [Fact]
    public async Task Selective_tax_reports_the_item_value_and_a_formula_name_must_be_a_context_property()
    {
        var contexto = Contexto();
        contexto.Item.IS = new ImpostoSeletivo { vIS = 3.5 };

        await new TaxIsStrategy().ProcessTaxAsync(contexto);
        Assert.Equal(3.5, new TaxIsStrategy().GetTaxValue(contexto));

        contexto.Expression.Expression = "vProd × 2";
        // vProd is not a property of the context, so evaluating a formula that names it throws.
        await Assert.ThrowsAsync<InvalidOperationException>(() => new TaxIsStrategy().ProcessTaxAsync(contexto));
    }
}
