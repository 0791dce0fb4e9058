/*
 * Builds a rate table the way it travels with a request, serialized to JSON and zipped with
 * EncodeToZIP. It hands that table to AliquotaHandlerClient with an item, the state and a
 * municipality code. The test then checks that the item's selective tax rate, its IBS/CBS group
 * rates and its formula expressions were filled from the table.
 */
using MidaZa.Common.Handlers.Authorization;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Models.Config.Aliquota;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using MidaZa.Domain.Models.SolucaoFiscal.Taxes;
using Newtonsoft.Json.Linq;

namespace Client.Tests.MidaZaCommon;

public class AliquotaHandlerClientTests
{
    /// <summary>
    /// Makes a multi-valued entry whose fields become KeyValues; a repeated field name would make
    /// ToDictionary throw.
    /// </summary>
    private static AliquotaModelResponse Hash(string key, params (string campo, string valor)[] campos) =>
        new() { HasMany = true, Key = key, KeyValues = campos.ToDictionary(c => c.campo, c => c.valor) };

    [Fact]
    public async Task The_rate_table_sent_with_the_request_fills_the_item_formulas_and_rates()
    {
        // Entries in order: formulas by code, a single selective tax value, whether CST 000 needs
        // the gIBSCBS group, per-state IBS rates, and the reference rates.
        var tabela = new AliquotaResponse
        {
            ParametrosCalculoTributario =
            {
                Hash("formulas:default", ("F-IS", "vProd × 0.1"), ("F-IBSCBS", "vProd")),
                new() { Key = "aliquota-is", Value = JToken.Parse("{\"Aliquota\":5}") },
                Hash("obrigatoriedade-gIBSCBS", ("000", "true")),
                Hash("aliquota-ibs-uf", ("SP", "{\"Aliquota\":0.1}")),
                Hash("aliquota-referencia", ("CBS", "{\"Aliquota\":0.9}"), ("IBS UF", "{\"Aliquota\":0.2}"), ("IBS Mun", "{\"Aliquota\":0.05}")),
            }
        };
        var item = new ItemNFCe
        {
            IS = new ImpostoSeletivo { CalculaIS = true, CodFormulaIS = "F-IS" },
            IBSCBS = new ImpostoIbsCbs { CalculaIBSCBS = true, Cst = "000", CodFormulaIBSCBS = "F-IBSCBS" },
        };

        await new AliquotaHandlerClient(new AliquotaHandlerProviderClient())
            .EnrichAsync(JsonConvertHelper.Serialize(tabela).EncodeToZIP(), item, "SP", 3550308);

        // 5 comes from the single Value of aliquota-is, not from a hash.
        Assert.Equal(5, item.IS.pIS);
        // The state's own rate wins; without one of their own, CBS and the municipality take the reference rate.
        Assert.Equal(0.1, item.IBSCBS.GIBSCBS.GIBSUF.PIBSUF);
        Assert.Equal(0.9, item.IBSCBS.GIBSCBS.GCBS.PCBS);
        Assert.Equal(0.05, item.IBSCBS.GIBSCBS.GIBSMun.PIBSMun);
        // Expressions come out in this order; the first carries the F-IS formula text unchanged.
        Assert.Equal([TaxType.ImpostoSelectivo, TaxType.IbsEstadoDevido, TaxType.IbsMunicipioDevido], item.Expressions.Select(e => e.TaxId));
        Assert.Equal("vProd × 0.1", item.Expressions[0].Expression);
    }
}
