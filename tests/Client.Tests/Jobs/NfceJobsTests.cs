/*
 * Drives the NFC-e endpoints over HTTP through the shared ClientComNuvem fixture and checks the
 * JSON each one returns, reading fields by indexer and casting them to string. Every test except
 * the first calls AtivaEmissorAsync before posting, because without it a sale stops at the licence
 * check, as the first test asserts. Compacted XML in the answers is unpacked with DecodeToZIP, and
 * printed DANFE files are opened with PdfPig to look for the access key. All tests share one
 * fixture through the xUnit collection, and each uses its own note numbers (10, 20, 30 and the
 * range 300 to 302) so they do not collide.
 */
using MidaZa.Domain.Extensions;
using UglyToad.PdfPig;

namespace Client.Tests.Jobs;

/// <summary>
/// The NFC-e worker pipeline (/NFCe/...), through the cloud stand-in: the stand-in's issuer is
/// inactive, so a sale stops at the licence check; behind it, with the test's own active issuer
/// data, a sale is authorized, consulted, cancelled and printed, a range voided, the last number
/// read and a note built locally.
/// </summary>
[Collection(JobsCollection.Name)]
public sealed class NfceJobsTests(ClientComNuvem client)
{
    /// <summary>
    /// Taken from the fixture so that every request names the same issuer the fixture sets up.
    /// </summary>
    private const string Cnpj = ClientComNuvem.Cnpj;

    /// <summary>
    /// Builds a one-item sale of series 1. The $$ raw string keeps single braces as JSON and
    /// inserts values with double braces. qCom 2 × vUnCom 6.17 = 12.34 matches vProd, vNF and VPag.
    /// GeraDanfe and DevolveXml ask for the PDF path and the compacted XML in the answer.
    /// </summary>
    private static string Venda(long numero) => $$"""
        {"CNPJ":"{{Cnpj}}","versao":"4.00","natOp":"VENDA","serie":1,"nNF":{{numero}},"dhEmi":"{{DateTimeOffset.Now:yyyy-MM-ddTHH:mm:sszzz}}",
         "tpEmis":1,"tpImp":4,"finNFe":1,"IndPres":1,"modFrete":"9","vProd":12.34,"vNF":12.34,"GeraDanfe":true,"DevolveXml":true,
         "ItemNFCeList":[{"cProd":"1","cEAN":"SEM GTIN","xProd":"PAO FRANCES","NCM":"19059090","CFOP":"5102","uCom":"UN","qCom":2,
                          "vUnCom":6.17,"vProd":12.34,"orig":"0","CST_CSOSN":"102","CST_PIS":"07","CST_COF":"07"}],
         "PagNFCeList":[{"TPag":1,"VPag":12.34}]}
        """;

    [Fact]
    public async Task A_sale_of_the_stand_in_s_inactive_issuer_stops_at_the_licence_check()
    {
        // Pins the precondition: before any activation the fixture's cloud reports the issuer with
        // Inativo equal to 1.
        Assert.Equal(1, (await client.EmissorDaNuvemAsync()).Inativo);

        var retorno = await client.PostJsonAsync("/NFCe/Autoriza", Venda(1));

        // M0002 is the code this test ties to the licence check.
        Assert.Equal("M0002", (string)retorno["cStat"]);
    }

    [Fact]
    public async Task Behind_the_check_a_sale_is_authorized_consulted_cancelled_and_its_danfe_written()
    {
        // Without this the sale below would be stopped with M0002, as in the previous test.
        await client.AtivaEmissorAsync();

        var autorizacao = await client.PostJsonAsync("/NFCe/Autoriza", Venda(10));
        var chave = (string)autorizacao["chNFe"];
        // Status and key length are checked in one tuple. A missing key gives (\"100\", null) and
        // fails, and 44 is the length of an NF-e access key.
        Assert.Equal(("100", 44), ((string)autorizacao["cStat"], chave?.Length));
        Assert.False(string.IsNullOrEmpty((string)autorizacao["nProt"]));
        // The decompressed XML must carry the same key that the answer reports.
        Assert.Contains(chave, ((string)autorizacao["XmlCompactado"]).DecodeToZIP());
        var danfe = (string)autorizacao["Arquivo_Danfe"];
        // The DANFE must be written under the fixture's folder, not somewhere else on disk.
        Assert.StartsWith(ClientComNuvem.Pasta, danfe);
        // Text from all pages is joined and its spaces removed before searching, so a key laid out
        // with spaces still matches.
        using (var pdf = PdfDocument.Open(danfe))
            Assert.Contains(chave, string.Concat(pdf.GetPages().Select(p => p.Text)).Replace(" ", ""));

        // Consults by series 1 and number 10, the same pair as the sale above, and expects the
        // same key back.
        var consulta = await client.PostJsonAsync("/NFCe/Consulta", $$"""{"Cnpj":"{{Cnpj}}","Serie":1,"NNF":10}""");
        Assert.Equal(("100", chave), ((string)consulta["cStat"], (string)consulta["chNFe"]));

        // Cancellation event 110111 for the key just authorized, in environment 2, with a
        // justification.
        var cancelamento = await client.PostJsonAsync("/NFCe/Cancela", $$"""
            {"ChNFe":"{{chave}}","TpAmb":2,"TpEvento":110111,"DhEvento":"{{DateTimeOffset.Now:yyyy-MM-ddTHH:mm:sszzz}}","XJust":"Venda cancelada a pedido do cliente"}
            """);
        // The answer must carry 135 and echo the cancelled key.
        Assert.Equal(("135", chave), ((string)cancelamento["cStat"], (string)cancelamento["chNFe"]));
    }

    [Fact]
    public async Task Behind_the_check_a_range_is_voided_and_the_last_number_counts_it()
    {
        await client.AtivaEmissorAsync();

        // Voids numbers 300 to 302 of series 1. Ano is the two-digit year of the current date.
        var inutilizacao = await client.PostJsonAsync("/NFCe/Inutiliza", $$"""
            {"Cnpj":"{{Cnpj}}","TpAmb":2,"Serie":1,"NNfIni":300,"NNfFin":302,"Ano":{{DateTime.Now:yy}},"XJust":"Numeracao pulada pelo PDV"}
            """);
        Assert.Equal("102", (string)inutilizacao["cStat"]);

        var ultima = await client.GetJsonAsync($"/NFCe/GetUltimaNota?Cnpj={Cnpj}&Serie=1");
        // The last number reported is 302, the top of the voided range, so voided numbers count as
        // used.
        Assert.Equal("302", (string)ultima["UltimoDocumento"]);
    }

    [Fact]
    public async Task Behind_the_check_a_sale_is_built_signed_and_checked_here_without_the_cloud()
    {
        await client.AtivaEmissorAsync();

        // GeraXML builds and signs the note without sending it.
        var retorno = await client.PostJsonAsync("/NFCe/GeraXML", Venda(20));

        var xml = ((string)retorno["XmlCompactado"]).DecodeToZIP();
        Assert.Equal(("MC068", "Xml gerado com sucesso"), ((string)retorno["cStat"], (string)retorno["xMotivo"]));
        // The infNFe Id attribute is "NFe" followed by the key returned in chNFe.
        Assert.Contains($"Id=\"NFe{retorno["chNFe"]}\"", xml);
        Assert.Contains("<nNF>20</nNF>", xml);
    }

    [Fact]
    public async Task Behind_the_check_an_svc_an_contingency_note_without_its_optional_totals_is_authorized_from_its_xml_with_its_danfe()
    {
        await client.AtivaEmissorAsync();
        // Contingency sale with tpEmis 6, dhCont and xJust, and optional totals sent as zeros. Two
        // items, 12.34 + 7.66 = 20.00, match vProd, vNF and VPag.
        var venda = $$"""
            {"CNPJ":"{{Cnpj}}","versao":"4.00","natOp":"VENDA","serie":1,"nNF":30,"dhEmi":"{{DateTimeOffset.Now:yyyy-MM-ddTHH:mm:sszzz}}","tpEmis":6,
             "dhCont":"{{DateTimeOffset.Now:yyyy-MM-ddTHH:mm:sszzz}}","xJust":"Sefaz do estado fora do ar","tpImp":4,"finNFe":1,"IndPres":1,"modFrete":"9",
             "vBC":0,"vICMS":0,"vBCST":0,"vST":0,"vFrete":0,"vSeg":0,"vDesc":0,"vII":0,"vIPI":0,"vPIS":0,"vCOFINS":0,"vOutro":0,"vProd":20.00,"vNF":20.00,
             "ItemNFCeList":[{"cProd":"1","cEAN":"SEM GTIN","xProd":"PAO","NCM":"19059090","CFOP":"5102","uCom":"UN","qCom":2,"vUnCom":6.17,"vProd":12.34,"orig":"0","CST_CSOSN":"102","CST_PIS":"07","CST_COF":"07"},
                             {"cProd":"2","cEAN":"SEM GTIN","xProd":"LEITE","NCM":"04012010","CFOP":"5102","uCom":"UN","qCom":1,"vUnCom":7.66,"vProd":7.66,"orig":"0","CST_CSOSN":"102","CST_PIS":"07","CST_COF":"07"}],
             "PagNFCeList":[{"TPag":1,"VPag":20.00}]}
            """;
        var xml = ((string)(await client.PostJsonAsync("/NFCe/GeraXML", venda))["XmlCompactado"]).DecodeToZIP();
        // With no total of taxes given, the generated XML has no vTotTrib element.
        Assert.DoesNotContain("vTotTrib", xml);

        // JsonObject serializes the XML so its quotes and line breaks are escaped, which a raw
        // interpolated string would not do.
        var autorizacao = await client.PostJsonAsync("/NFCe/AutorizaXml", new System.Text.Json.Nodes.JsonObject { ["Xml"] = xml, ["GeraDanfe"] = true }.ToJsonString());

        Assert.Equal("100", (string)autorizacao["cStat"]);
        using var pdf = PdfDocument.Open((string)autorizacao["Arquivo_Danfe"]);
        Assert.Contains((string)autorizacao["chNFe"], string.Concat(pdf.GetPages().Select(p => p.Text)).Replace(" ", ""));
    }
}
