using Client.Infrastructure.Classes;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Client.Tests.Jobs;

/// <summary>
/// J8, the Integrador Fiscal and its payment validator (/Integrador). Client writes each request
/// to the Integrador's Input folder and waits for its answer in the Output folder; nothing else
/// answers there, so the test plays the Integrador, answering each request from its content.
/// </summary>
[Collection(JobsCollection.Name)]
public sealed class IntegradorJobsTests(ClientComNuvem client)
{
    private static readonly string Input = Path.Combine(ClientComNuvem.Pasta, "integrador", "input");
    private static readonly string Output = Path.Combine(ClientComNuvem.Pasta, "integrador", "output");

    /// <summary>
    /// The Integrador: takes each request from Input and answers it in Output under its
    /// identifier, the payment approved with an IdFila of its own; keeps the requests it took.
    /// </summary>
    private static async Task IntegradorAsync(List<string> pedidos, CancellationToken parar)
    {
        while (!parar.IsCancellationRequested)
        {
            foreach (var arquivo in Directory.GetFiles(Input, "*.xml"))
            {
                var pedido = File.ReadAllText(arquivo);
                File.Delete(arquivo);
                pedidos.Add(pedido);
                var identificador = Regex.Match(pedido, @"<Identificador>\s*<Valor>(\d+)</Valor>").Groups[1].Value;
                var metodo = Regex.Match(pedido, @"<Metodo Nome=""(\w+)""").Groups[1].Value;
                File.WriteAllText(Path.Combine(Output, identificador + ".xml"), $"""
                    <Integrador><IntegradorResposta><Codigo>AP</Codigo><Valor>{metodo}</Valor></IntegradorResposta>
                    <Resposta><IdPagamento>{pedidos.Count}</IdPagamento><IdFila>{700 + pedidos.Count}</IdFila><StatusPagamento>APROVADO</StatusPagamento><Mensagem>{metodo} atendido</Mensagem></Resposta>
                    <Identificador><Valor>{identificador}</Valor></Identificador></Integrador>
                    """);
            }
            await Task.Delay(50);
        }
    }

    [Fact]
    public async Task A_payment_is_started_checked_and_given_its_fiscal_answer_through_the_integrador_folders()
    {
        Directory.CreateDirectory(Input);
        Directory.CreateDirectory(Output);
        var original = await client.GetJsonAsync("/Client/GetConfig");
        await client.ConfiguraAsync(c => (c["IntegradorInput"], c["IntegradorOutput"]) = (Input, Output));
        var pedidos = new List<string>();
        using var parar = new CancellationTokenSource();
        var integrador = IntegradorAsync(pedidos, parar.Token);
        try
        {
            var venda = await client.PostJsonAsync("/Integrador/IniciarVenda", JsonSerializer.Serialize(new
            {
                ChaveAcessoValidador = "25CFE38D-3B92-46C0-91CA-CFF751A82D3D", Cnpj = ClientComNuvem.Cnpj, ValorTotalVenda = 12.34m, SerialPos = "POS-1"
            }));
            Assert.Equal(("AP", "EnviarPagamento atendido", 701), ((string)venda["cStat"], (string)venda["xMotivo"], (int)venda["RetornoIntegradorList"][0]["IdFila"]));
            Assert.Contains("<Valor xsi:type=\"xsd:string\">12.34</Valor>", pedidos[0]);

            var validacao = await client.PostJsonAsync("/Integrador/ValidarPagamento", JsonSerializer.Serialize(new
            {
                ChaveAcessoValidador = "25CFE38D-3B92-46C0-91CA-CFF751A82D3D", CNPJ = ClientComNuvem.Cnpj, IdFila = 701
            }));
            Assert.Equal("VerificarStatusValidador atendido", (string)validacao["xMotivo"]);

            // The approved payment gets its fiscal answer, under the queue id the Integrador gave it.
            (await client.PostAsync("/Integrador/Resposta_Fiscal", """{"Utiliza":true}""")).EnsureSuccessStatusCode();
            Assert.Matches(@"<Metodo Nome=""RespostaFiscal"">[\s\S]*<Nome>idFila</Nome>\s*<Valor[^>]*>701</Valor>", pedidos[2]);

            // No fiscal answer names a note's access key: the reconciliation of a note is not found.
            var conciliacao = await client.PostJsonAsync("/Integrador/GetRetornoConciliacaoByChaveNota?chaveAcesso=35261211222333000181650010000000101000000108", "");
            Assert.Equal("MC107", (string)conciliacao["cStat"]);
        }
        finally
        {
            parar.Cancel();
            await integrador;
            await client.PostJsonAsync("/Client/UpdateConfig", original.ToJsonString());
        }
    }

    [Fact]
    public async Task An_issuer_on_the_integrador_without_its_mfe_library_is_told_the_sat_is_not_activated()
    {
        await client.AjustaEmissorAsync((emit, dados) => (emit.Utiliza_Integrador_Sefaz, dados.Utiliza_Integrador_Sefaz) = (1, 1));
        SatDeviceDriver.Unload();
        try
        {
            var retorno = await client.GetJsonAsync("/Integrador/ConsultaIntegrador");

            Assert.Equal("MC134", (string)retorno["cStat"]);
        }
        finally
        {
            await client.EmissorDaNuvemAsync();
        }
    }

    [Fact]
    public async Task Behind_the_check_a_sale_with_its_payments_is_finished_as_an_nfce()
    {
        await client.AtivaEmissorAsync();

        var retorno = await client.PostJsonAsync("/Integrador/FinalizarVenda", $$"""
            {"PagamentosPOS":[{"ChaveAcessoValidador":"25CFE38D","IdFila":701}],
             "DadosVenda":{"CNPJ":"{{ClientComNuvem.Cnpj}}","versao":"4.00","natOp":"VENDA","serie":1,"nNF":40,"dhEmi":"{{DateTimeOffset.Now:yyyy-MM-ddTHH:mm:sszzz}}",
              "tpEmis":1,"tpImp":4,"finNFe":1,"IndPres":1,"modFrete":"9","vProd":12.34,"vNF":12.34,
              "ItemNFCeList":[{"cProd":"1","cEAN":"SEM GTIN","xProd":"PAO FRANCES","NCM":"19059090","CFOP":"5102","uCom":"UN","qCom":2,
                               "vUnCom":6.17,"vProd":12.34,"orig":"0","CST_CSOSN":"102","CST_PIS":"07","CST_COF":"07"}],
              "PagNFCeList":[{"TPag":1,"VPag":12.34}]} }
            """);

        Assert.Equal(("100", 44), ((string)retorno["cStat"], ((string)retorno["chNFe"])?.Length));
    }
}
