using Client.Common.Interfaces;
using Client.HostedServices;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;

namespace Client.Tests.Jobs;

/// <summary>
/// J9, the cloud utilities and queries (/Mid/...), through the cloud stand-in: the licence check
/// of the stand-in's inactive issuer; behind it, the queries counting and listing what the
/// stand-in kept of a sale and a voided range (series 7, apart from the NFC-e job tests); the
/// certificate, key, PDV and connectivity services; the status routes Client answers itself; the
/// SAP integration through the SAP stand-in (stubs/MidCloud, sap/), on request and (J12) by the
/// SAP worker; the API's error reply.
/// </summary>
[Collection(JobsCollection.Name)]
public sealed class MidJobsTests(ClientComNuvem client)
{
    private const string Cnpj = ClientComNuvem.Cnpj;
    private const string Gtin = "7891000315507";
    private static string Hoje => DateTime.Now.ToString("yyyy-MM-dd");

    private static string Venda(long numero) => $$"""
        {"CNPJ":"{{Cnpj}}","versao":"4.00","natOp":"VENDA","serie":7,"nNF":{{numero}},"dhEmi":"{{DateTimeOffset.Now:yyyy-MM-ddTHH:mm:sszzz}}",
         "tpEmis":1,"tpImp":4,"finNFe":1,"IndPres":1,"modFrete":"9","vProd":5.00,"vNF":5.00,"GeraDanfe":false,
         "ItemNFCeList":[{"cProd":"2","cEAN":"{{Gtin}}","xProd":"CAFE 500G","NCM":"09012100","CFOP":"5102","uCom":"UN","qCom":1,
                          "vUnCom":5.00,"vProd":5.00,"orig":"0","CST_CSOSN":"102","CST_PIS":"07","CST_COF":"07"}],
         "PagNFCeList":[{"TPag":1,"VPag":5.00}]}
        """;

    private async Task<string> AutorizaAsync(long numero)
    {
        var autorizacao = await client.PostJsonAsync("/NFCe/Autoriza", Venda(numero));
        Assert.Equal("100", (string)autorizacao["cStat"]);
        return (string)autorizacao["chNFe"];
    }

    [Fact]
    public async Task The_stand_in_s_inactive_issuer_stops_the_cloud_queries_at_the_licence_check()
    {
        var motivo = (await client.EmissorDaNuvemAsync()).MotivoInativacao;

        var agendamento = await client.PostJsonAsync("/Mid/AgendarDownload",
            $$"""{"CNPJ":"{{Cnpj}}","DataInicial":"{{Hoje}}","DataFinal":"{{Hoje}}","Email":"loja@example.com","IdProduto":2}""");
        var detalhes = await client.PostJsonAsync("/Mid/GetNotaDetalhes",
            $$"""{"CNPJ":"{{Cnpj}}","DataInicial":"{{Hoje}}","DataFinal":"{{Hoje}}","IdProduto":2}""");

        Assert.Equal(motivo, (string)agendamento["Mensagem"]);
        Assert.Equal((true, motivo), ((bool)detalhes["HasErrors"], (string)detalhes["Message"]));
    }

    [Fact]
    public async Task Behind_the_check_the_cloud_queries_count_and_list_what_the_stand_in_kept()
    {
        await client.AtivaEmissorAsync();
        var chave = await AutorizaAsync(700);
        var inutilizacao = await client.PostJsonAsync("/NFCe/Inutiliza", $$"""
            {"Cnpj":"{{Cnpj}}","TpAmb":2,"Serie":7,"NNfIni":710,"NNfFin":711,"Ano":{{DateTime.Now:yy}},"XJust":"Numeracao pulada pelo PDV"}
            """);
        Assert.Equal("102", (string)inutilizacao["cStat"]);
        var periodo = $$""" "CNPJ":"{{Cnpj}}","DataInicial":"{{Hoje}}","DataFinal":"{{Hoje}}","Serie":"7" """;

        var sintetico = (await client.PostJsonAsync("/Mid/ConsultaNfSintetico", $$"""{ {{periodo}},"Produto":2}""")).AsArray().Single();
        var fechamento = (await client.PostJsonAsync("/Mid/ConsultaFechamento", $$"""{ {{periodo}} }""")).AsArray().Single();
        var detalhes = await client.PostJsonAsync("/Mid/GetNotaDetalhes", $$"""{ {{periodo}},"IdProduto":2}""");
        var faixa = await client.PostJsonAsync("/Mid/ConsultaNotasRangeC", $$"""
            {"cnpj":"{{Cnpj}}","produto":2,"listaNotas":[{"numeroNF":700,"serieNF":"7"},{"numeroNF":710,"serieNF":"7"},{"numeroNF":799,"serieNF":"7"}]}
            """);
        var inutilizadas = await client.PostJsonAsync("/Mid/ConsultaNotasInutilizadasCanceladasC",
            $$"""{"cnpj":"{{Cnpj}}","produto":2,"canceladas":true,"inutilizadas":true,"serieNfs":[{"serieNF":"7"}]}""");
        var gtin = await client.GetJsonAsync($"/Mid/ConsultaGTIN?GTIN={Gtin}&CNPJ={Cnpj}");
        var agendamento = await client.PostJsonAsync("/Mid/AgendarDownload", $$"""{ {{periodo}},"Email":"loja@example.com","IdProduto":2}""");

        Assert.Equal((1, 2, 3), ((int)sintetico["Autorizadas"], (int)sintetico["Inutilizadas"], (int)sintetico["TotalEmitidas"]));
        Assert.Equal((1, 700), ((int)fechamento["Autorizadas"], (int)fechamento["nInicial"]));
        Assert.Equal(chave, (string)detalhes["NotaDetalheRetornoList"].AsArray().Single()["Chave"]);
        Assert.Equal(["100", "102", "217"], faixa["RetornoNotasRangeJson"].AsArray().Select(n => (string)n["cod_status"]));
        Assert.Equal([710L, 711L], inutilizadas["RetornoNotas"].AsArray().Select(n => (long)n["numeroNF"]));
        Assert.Equal(("9490", "CAFE 500G"), ((string)gtin["cStat"], (string)gtin["xProd"]));
        Assert.Equal(2, (int)agendamento["Status"]);
        Assert.Contains((int)agendamento["IdDownload"], agendamento["ConsultaLista"].AsArray().Select(d => (int)d["IdDownload"]));
    }

    [Fact]
    public async Task The_cloud_services_answer_the_certificate_key_pdv_and_connectivity()
    {
        await client.EmissorDaNuvemAsync();
        using var rsa = RSA.Create(2048);
        using var certificado = new CertificateRequest("CN=LOJA TESTE:99888777000166", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
            .CreateSelfSigned(DateTimeOffset.Now, DateTimeOffset.Now.AddYears(1));
        var pfx = Convert.ToBase64String(certificado.Export(X509ContentType.Pfx, "senha"));

        var validade = await client.PostJsonAsync("/Mid/GetValidadeCertificado", $$"""{"Cnpj":"{{Cnpj}}"}""");
        var upload = await client.PostJsonAsync("/Mid/UploadCertificadoC", $$"""{"certificado":"{{pfx}}","senha":"senha","responsavel":"TESTE"}""");
        var chavePublica = await client.Http.GetStringAsync("/Mid/GetChavePublica");
        var pdv = await client.PostJsonAsync("/Mid/EnviaDadosPdv", """{"IdSolucao":2,"Nome":"PDV TESTE","Versao":"1.0"}""");
        var codigos = (await client.PostJsonAsync("/Mid/ListaCodigosStatusSefaz", "")).AsArray();
        var conectado = await client.Http.GetStringAsync($"/Mid/GetMid?urlcomunicacao={client.UrlNuvem}&proxyUtiliza=0");
        var semConexao = await client.Http.GetStringAsync("/Mid/GetMid?urlcomunicacao=http://127.0.0.1:1/&proxyUtiliza=0");

        Assert.Equal("OK", (string)validade["cStat"]);
        Assert.Contains("válido até", (string)validade["xMotivo"]);
        Assert.Equal("OK", (string)upload["cStat"]);
        Assert.Contains(certificado.SerialNumber, (string)upload["xMotivo"]);
        Assert.Equal((string)(await client.GetJsonAsync("/Client/GetConfig"))["ChavePublica"], chavePublica);
        Assert.Equal("Os dados do PDV foram enviados para a Nuvem.", (string)pdv["xMotivo"]);
        Assert.Contains(codigos, c => (string)c["cod_status_sefaz"] == "100" && (string)c["autorizacao"] == "A");
        Assert.Equal("", conectado);
        Assert.StartsWith("O Mid-e Client não conseguiu se conectar ao Mid-e.", semConexao);
    }

    [Fact]
    public async Task The_status_routes_answer_from_client_s_own_database()
    {
        await client.EmissorDaNuvemAsync();

        var acesso = await client.GetJsonAsync("/Mid/AcessoServidor");
        var status = await client.GetJsonAsync("/Mid/Consulta_Status");
        var saude = await client.GetJsonAsync("/Mid/GetStatusClient");
        var contingencia = await client.GetJsonAsync("/Mid/ParametrosContingencia?cnpj=99888777000166");
        var incompletos = await client.PostJsonAsync("/Mid/ConsultaProcessoIncompleto", $$"""{"DataInicial":"{{Hoje}}","DataFinal":"{{Hoje}}"}""");
        var datasInvalidas = await client.PostJsonAsync("/Mid/ConsultaProcessoIncompleto", """{"DataInicial":"31/31/2026","DataFinal":"x"}""");

        Assert.Equal((true, 0), ((bool)acesso["Ambiente_Homologacao"], (int)acesso["Indica_Acesso_Servidor"]));
        Assert.False(string.IsNullOrEmpty((string)status["Versao_MIDe"]));
        Assert.Equal((false, false), ((bool)saude["Usuario_Senha_Invalido"], (bool)saude["BdCorrompido"]));
        Assert.StartsWith("MC003", (string)contingencia["erro"]);
        Assert.IsType<JsonArray>(incompletos);
        Assert.Equal("XXX", (string)datasInvalidas.AsArray().Single()["cStat"]);
    }

    [Fact]
    public async Task Behind_the_check_a_note_authorized_before_the_sap_address_is_integrated_on_request_by_the_sap_stand_in()
    {
        await client.AtivaEmissorAsync();
        var chave = await AutorizaAsync(720);
        var sap = client.UrlNuvem + "sap";
        await client.AtivaEmissorAsync(dados => (dados.Endereco_API_SAP, dados.Usuario_API_SAP) = (sap, "sap|senha"));
        var cupom = $$"""{"Cnpj":"{{Cnpj}}","Serie":7,"NNF":720}""";
        Assert.Equal("Cupom não existe para Integração", (string)(await client.PostJsonAsync("/Mid/StatusCupom", cupom))["ListaRetornoSap"][0]["Mensagem"]);

        var integracao = await client.PostJsonAsync("/Mid/IntegrarCupom", cupom);
        var status = await client.PostJsonAsync("/Mid/StatusCupom", cupom);
        var linha = await client.NaBaseAsync(u => u.IntegracaoSapRepository.FirstOrDefaultAsync(i => i.CNPJ == Cnpj && i.Serie == 7 && i.NumeroNota == 720));
        var novaIntegracao = await client.PostJsonAsync("/Mid/IntegrarCupom", cupom);
        var pendentes = await client.PostJsonAsync("/Mid/CuponsNaoIntegrados", $$"""{"Cnpj":"{{Cnpj}}"}""");

        Assert.Equal((sap, "720"), ((string)integracao["EnderecoSap"], (string)integracao["RetornoSap"]["CupomFiscal"]));
        Assert.Equal((int)Client.Common.Models.StatusSincronizacaoSap.Sincronizado, linha.StatusSincronizacaoSAP);
        Assert.Equal(("S", $"Cupom integrado: {chave}"), ((string)status["ListaRetornoSap"][0]["StatusProcessamento"], (string)status["ListaRetornoSap"][0]["Mensagem"]));
        Assert.Equal("Nova integração aconteceré em até 3 minutos", (string)novaIntegracao["RetornoSap"]["Mensagem"]);
        Assert.Contains(pendentes["ListaRetornoSap"].AsArray(), p => (string)p["CupomFiscal"] == "720");
    }

    [Fact]
    public async Task Behind_the_check_the_sap_worker_exports_a_note_and_then_its_cancellation_keeping_each_answer()
    {
        await client.AtivaEmissorAsync(dados => (dados.Endereco_API_SAP, dados.Usuario_API_SAP) = (client.UrlNuvem + "sap", "sap|senha"));
        var chave = await AutorizaAsync(730);
        var cancelamento = await client.PostJsonAsync("/NFCe/Cancela", $$"""
            {"ChNFe":"{{chave}}","TpAmb":2,"TpEvento":110111,"DhEvento":"{{DateTimeOffset.Now:yyyy-MM-ddTHH:mm:sszzz}}","XJust":"Venda cancelada a pedido do cliente"}
            """);
        Assert.Equal("135", (string)cancelamento["cStat"]);
        var worker = new IntegracaoSapDoTeste(client.Services);
        // The worker waits while an authorization is under a minute old.
        UtilCommon.DtInicioAutorizacao = default;

        // The first run sends the note; the second, its cancellation.
        await worker.RodaAsync();
        await worker.RodaAsync();
        var status = (await client.PostJsonAsync("/Mid/StatusCupom", $$"""{"Cnpj":"{{Cnpj}}","Serie":7,"NNF":730}"""))["ListaRetornoSap"].AsArray();

        Assert.Equal([("S", $"Cupom integrado: {chave}"), ("S", $"Cancelamento do cupom 730 integrado: {chave}")],
            status.Select(r => ((string)r["StatusProcessamento"], (string)r["Mensagem"])));
    }

    /// <summary>One run of Client's own SAP worker, in a scope of its own as its recurrence runs it.</summary>
    private sealed class IntegracaoSapDoTeste(IServiceProvider servicos) : IntegracaoSapWorker(servicos.GetRequiredService<ILogger<IntegracaoSapWorker>>(),
        servicos.GetRequiredService<IServiceScopeFactory>(), servicos.GetRequiredService<IHttpClientEvo>())
    {
        public async Task RodaAsync()
        {
            using var escopo = servicos.CreateScope();
            _unitOfWork = escopo.ServiceProvider.GetRequiredService<IUnitOfWork>();
            await ExecuteRecurrenceAsync(CancellationToken.None);
        }
    }

    [Fact]
    public async Task An_api_action_that_throws_answers_the_json_error_reply()
    {
        var resposta = await client.PostAsync("/Mid/ConsultaNotasRangeC", """{"cnpj":"99888777000166","produto":2,"listaNotas":[]}""");

        Assert.Equal(HttpStatusCode.InternalServerError, resposta.StatusCode);
        Assert.Equal("M0020", (string)JsonNode.Parse(await resposta.Content.ReadAsStringAsync())!["cStat"]);
    }
}
