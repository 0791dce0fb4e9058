/*
 * Drives Client's cloud routes (/Mid/...), its NFC-e routes and its recurrent workers against the
 * shared Jobs fixture, then checks both the replies and the rows Client keeps. Sales go through
 * /NFCe/Autoriza, mostly in series 7, with numbers each test keeps to itself (700, 720, 730, 740
 * to 742 and more), so notes don't collide in the one shared database. Workers run one pass at a
 * time through RodaAsync, after UtilCommon.DtInicioAutorizacao is reset. Tests that need the
 * licence check passed call AtivaEmissorAsync. The others call EmissorDaNuvemAsync, which stores
 * the issuer inactive again, so the next test starts from the cloud's record.
 */
using Client.Common.Helpers;
using Client.Common.Models;
using Client.HostedServices;
using Client.Infrastructure.Services;
using Client.Tools.IO;
using Client.VALNENEX;
using MidaZa.Domain.Models;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;

namespace Client.Tests.Jobs;

/// <summary>
/// The cloud utilities and queries (/Mid/...), through the cloud stand-in: the licence check
/// of the stand-in's inactive issuer; behind it, the queries counting and listing what the
/// stand-in kept of a sale and a voided range (series 7, apart from the NFC-e job tests); the
/// certificate, key, PDV and connectivity services; the status routes Client answers itself; the
/// SAP integration through the SAP stand-in (stubs/MidCloud, sap/), on request and by the
/// SAP, contingency and incomplete-process workers; the API's error reply.
/// </summary>
[Collection(JobsCollection.Name)]
public sealed class MidJobsTests(ClientComNuvem client)
{
    private const string Cnpj = ClientComNuvem.Cnpj;
    private const string Gtin = "7891000315507";
    /// <summary>
    /// Hoje is the day in yyyy-MM-dd, used as both the first and the last date of the queries.
    /// Venda stamps dhEmi with the current time, so every sale falls inside that period.
    /// </summary>
    private static string Hoje => DateTime.Now.ToString("yyyy-MM-dd");

    /// <summary>
    /// Builds one sale of a single item at 5.00, paid in one payment of 5.00, in series 7, with the
    /// number given and GeraDanfe off. Raw-string interpolation with $$ keeps the JSON braces
    /// literal and only the doubled braces interpolate.
    /// </summary>
    private static string Venda(long numero) => $$"""
        {"CNPJ":"{{Cnpj}}","versao":"4.00","natOp":"VENDA","serie":7,"nNF":{{numero}},"dhEmi":"{{DateTimeOffset.Now:yyyy-MM-ddTHH:mm:sszzz}}",
         "tpEmis":1,"tpImp":4,"finNFe":1,"IndPres":1,"modFrete":"9","vProd":5.00,"vNF":5.00,"GeraDanfe":false,
         "ItemNFCeList":[{"cProd":"2","cEAN":"{{Gtin}}","xProd":"CAFE 500G","NCM":"09012100","CFOP":"5102","uCom":"UN","qCom":1,
                          "vUnCom":5.00,"vProd":5.00,"orig":"0","CST_CSOSN":"102","CST_PIS":"07","CST_COF":"07"}],
         "PagNFCeList":[{"TPag":1,"VPag":5.00}]}
        """;

    /// <summary>
    /// The authorization must answer cStat 100 before its access key is returned, so a failed sale
    /// stops the test here rather than at a later query.
    /// </summary>
    private async Task<string> AutorizaAsync(long numero)
    {
        var autorizacao = await client.PostJsonAsync("/NFCe/Autoriza", Venda(numero));
        Assert.Equal("100", (string)autorizacao["cStat"]);
        return (string)autorizacao["chNFe"];
    }

    /// <summary>
    /// The cancellation is keyed by the access key AutorizaAsync returned and must answer cStat
    /// 135. DhEvento is taken at call time, after the sale's dhEmi.
    /// </summary>
    private async Task CancelaAsync(string chave)
    {
        var cancelamento = await client.PostJsonAsync("/NFCe/Cancela", $$"""
            {"ChNFe":"{{chave}}","TpAmb":2,"TpEvento":110111,"DhEvento":"{{DateTimeOffset.Now:yyyy-MM-ddTHH:mm:sszzz}}","XJust":"Venda cancelada a pedido do cliente"}
            """);
        Assert.Equal("135", (string)cancelamento["cStat"]);
    }

    /// <summary>A step while the stored cloud address answers nothing and no sign-in is recent.</summary>
    private async Task SemNuvemAsync(Func<Task> passo)
    {
        // Reads the last communication, points its URL at loopback port 9 and clears
        // DataUltimaAutenticacao, storing the change in the database and the cache. The finally
        // block writes both old values back even when the step throws, so later tests reach the
        // cloud again.
        var comunicacao = await client.NaBaseAsync(u => u.ComunicacaoRepository.GetLastComunicacaoAsync());
        var (url, autenticacao) = (comunicacao.URL, comunicacao.DataUltimaAutenticacao);
        (comunicacao.URL, comunicacao.DataUltimaAutenticacao) = ("http://127.0.0.1:9/", null);
        // NaBaseAsync expects a result, so the update step returns 0.
        await client.NaBaseAsync(async u => { await u.ComunicacaoRepository.UpdateInDataBaseAndCacheAsync(comunicacao); return 0; });
        try
        {
            await passo();
        }
        finally
        {
            (comunicacao.URL, comunicacao.DataUltimaAutenticacao) = (url, autenticacao);
            await client.NaBaseAsync(async u => { await u.ComunicacaoRepository.UpdateInDataBaseAndCacheAsync(comunicacao); return 0; });
        }
    }

    [Fact]
    public async Task The_stand_in_s_inactive_issuer_stops_the_cloud_queries_at_the_licence_check()
    {
        // The issuer is stored inactive again, and its MotivoInativacao is the text both queries
        // must answer with.
        var motivo = (await client.EmissorDaNuvemAsync()).MotivoInativacao;

        var agendamento = await client.PostJsonAsync("/Mid/AgendarDownload",
            $$"""{"CNPJ":"{{Cnpj}}","DataInicial":"{{Hoje}}","DataFinal":"{{Hoje}}","Email":"loja@example.com","IdProduto":2}""");
        var detalhes = await client.PostJsonAsync("/Mid/GetNotaDetalhes",
            $$"""{"CNPJ":"{{Cnpj}}","DataInicial":"{{Hoje}}","DataFinal":"{{Hoje}}","IdProduto":2}""");

        Assert.Equal(motivo, (string)agendamento["Mensagem"]);
        // The two routes report the same reason differently: AgendarDownload in Mensagem,
        // GetNotaDetalhes in Message with HasErrors true.
        Assert.Equal((true, motivo), ((bool)detalhes["HasErrors"], (string)detalhes["Message"]));
    }

    [Fact]
    public async Task Behind_the_check_the_cloud_queries_count_and_list_what_the_stand_in_kept()
    {
        await client.AtivaEmissorAsync();
        // Series 7 for today ends up with one authorized note (700) and two voided numbers (710
        // and 711).
        var chave = await AutorizaAsync(700);
        var inutilizacao = await client.PostJsonAsync("/NFCe/Inutiliza", $$"""
            {"Cnpj":"{{Cnpj}}","TpAmb":2,"Serie":7,"NNfIni":710,"NNfFin":711,"Ano":{{DateTime.Now:yy}},"XJust":"Numeracao pulada pelo PDV"}
            """);
        Assert.Equal("102", (string)inutilizacao["cStat"]);
        // periodo is a JSON fragment without braces, spliced into each query body between the
        // braces written around it.
        var periodo = $$""" "CNPJ":"{{Cnpj}}","DataInicial":"{{Hoje}}","DataFinal":"{{Hoje}}","Serie":"7" """;

        // Each Single requires exactly one summary row for series 7 on this day.
        var sintetico = (await client.PostJsonAsync("/Mid/ConsultaNfSintetico", $$"""{ {{periodo}},"Produto":2}""")).AsArray().Single();
        var fechamento = (await client.PostJsonAsync("/Mid/ConsultaFechamento", $$"""{ {{periodo}} }""")).AsArray().Single();
        var detalhes = await client.PostJsonAsync("/Mid/GetNotaDetalhes", $$"""{ {{periodo}},"IdProduto":2}""");
        // Numbers 700 and 710 were issued above and 799 never was, so each of the three answers in
        // the order asked.
        var faixa = await client.PostJsonAsync("/Mid/ConsultaNotasRangeC", $$"""
            {"cnpj":"{{Cnpj}}","produto":2,"listaNotas":[{"numeroNF":700,"serieNF":"7"},{"numeroNF":710,"serieNF":"7"},{"numeroNF":799,"serieNF":"7"}]}
            """);
        var inutilizadas = await client.PostJsonAsync("/Mid/ConsultaNotasInutilizadasCanceladasC",
            $$"""{"cnpj":"{{Cnpj}}","produto":2,"canceladas":true,"inutilizadas":true,"serieNfs":[{"serieNF":"7"}]}""");
        var gtin = await client.GetJsonAsync($"/Mid/ConsultaGTIN?GTIN={Gtin}&CNPJ={Cnpj}");
        var agendamento = await client.PostJsonAsync("/Mid/AgendarDownload", $$"""{ {{periodo}},"Email":"loja@example.com","IdProduto":2}""");

        // One authorized note plus two voided numbers gives TotalEmitidas 3, and the closing
        // starts at 700, the only authorized number.
        Assert.Equal((1, 2, 3), ((int)sintetico["Autorizadas"], (int)sintetico["Inutilizadas"], (int)sintetico["TotalEmitidas"]));
        Assert.Equal((1, 700), ((int)fechamento["Autorizadas"], (int)fechamento["nInicial"]));
        Assert.Equal(chave, (string)detalhes["NotaDetalheRetornoList"].AsArray().Single()["Chave"]);
        Assert.Equal(["100", "102", "217"], faixa["RetornoNotasRangeJson"].AsArray().Select(n => (string)n["cod_status"]));
        Assert.Equal([710L, 711L], inutilizadas["RetornoNotas"].AsArray().Select(n => (long)n["numeroNF"]));
        // The GTIN lookup must name CAFE 500G, the xProd of the sale's item.
        Assert.Equal(("9490", "CAFE 500G"), ((string)gtin["cStat"], (string)gtin["xProd"]));
        Assert.Equal(2, (int)agendamento["Status"]);
        // Once past the check, the download is scheduled, and its own id must appear in the list
        // it answers with.
        Assert.Contains((int)agendamento["IdDownload"], agendamento["ConsultaLista"].AsArray().Select(d => (int)d["IdDownload"]));
    }

    [Fact]
    public async Task The_cloud_services_answer_the_certificate_key_pdv_and_connectivity()
    {
        await client.EmissorDaNuvemAsync();
        // A self-signed 2048-bit RSA certificate valid for one year is exported as a PFX protected
        // by the password senha and sent in Base64. The upload's reply must name its serial
        // number.
        using var rsa = RSA.Create(2048);
        using var certificado = new CertificateRequest("CN=LOJA TESTE:99888777000166", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
            .CreateSelfSigned(DateTimeOffset.Now, DateTimeOffset.Now.AddYears(1));
        var pfx = Convert.ToBase64String(certificado.Export(X509ContentType.Pfx, "senha"));

        var validade = await client.PostJsonAsync("/Mid/GetValidadeCertificado", $$"""{"Cnpj":"{{Cnpj}}"}""");
        var upload = await client.PostJsonAsync("/Mid/UploadCertificadoC", $$"""{"certificado":"{{pfx}}","senha":"senha","responsavel":"TESTE"}""");
        var chavePublica = await client.Http.GetStringAsync("/Mid/GetChavePublica");
        var pdv = await client.PostJsonAsync("/Mid/EnviaDadosPdv", """{"IdSolucao":2,"Nome":"PDV TESTE","Versao":"1.0"}""");
        var codigos = (await client.PostJsonAsync("/Mid/ListaCodigosStatusSefaz", "")).AsArray();
        // GetMid answers an empty string when the URL given reaches the cloud, and a text message
        // when it doesn't; the second call uses loopback port 1.
        var conectado = await client.Http.GetStringAsync($"/Mid/GetMid?urlcomunicacao={client.UrlNuvem}&proxyUtiliza=0");
        var semConexao = await client.Http.GetStringAsync("/Mid/GetMid?urlcomunicacao=http://127.0.0.1:1/&proxyUtiliza=0");

        Assert.Equal("OK", (string)validade["cStat"]);
        Assert.Contains("válido até", (string)validade["xMotivo"]);
        Assert.Equal("OK", (string)upload["cStat"]);
        Assert.Contains(certificado.SerialNumber, (string)upload["xMotivo"]);
        // The public key route must return exactly the ChavePublica held in Client's own config.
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
        // The contingency parameters are asked for a CNPJ other than the fixture's issuer. The
        // second incomplete-process query sends dates that are not valid, and Client answers it
        // with a single item of cStat XXX.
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
        // Sale 720 is authorized while the issuer has no integration address. Only afterwards is
        // Endereco_API_SAP set to the cloud's sap path with the user sap|senha, so the first
        // status answers that the note has no integration yet.
        var chave = await AutorizaAsync(720);
        var sap = client.UrlNuvem + "sap";
        await client.AtivaEmissorAsync(dados => (dados.Endereco_API_SAP, dados.Usuario_API_SAP) = (sap, "sap|senha"));
        var cupom = $$"""{"Cnpj":"{{Cnpj}}","Serie":7,"NNF":720}""";
        Assert.Equal("Cupom não existe para Integração", (string)(await client.PostJsonAsync("/Mid/StatusCupom", cupom))["ListaRetornoSap"][0]["Mensagem"]);

        // After IntegrarCupom the stored row must be Sincronizado and the status must name the
        // note's key. A second IntegrarCupom for the same note answers a different message, and
        // CuponsNaoIntegrados still lists 720.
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
        // Sale 730 is authorized and cancelled after the integration address is set, so the worker
        // has both to export.
        var chave = await AutorizaAsync(730);
        await CancelaAsync(chave);
        // The worker waits while an authorization is under a minute old.
        UtilCommon.DtInicioAutorizacao = default;

        // The first run sends the note; the second, its cancellation.
        await client.RodaAsync<IntegracaoSapWorker>();
        // StatusCupom keeps one answer per export, in the order they were sent: the note first,
        // then its cancellation.
        await client.RodaAsync<IntegracaoSapWorker>();
        var status = (await client.PostJsonAsync("/Mid/StatusCupom", $$"""{"Cnpj":"{{Cnpj}}","Serie":7,"NNF":730}"""))["ListaRetornoSap"].AsArray();

        Assert.Equal([("S", $"Cupom integrado: {chave}"), ("S", $"Cancelamento do cupom 730 integrado: {chave}")],
            status.Select(r => ((string)r["StatusProcessamento"], (string)r["Mensagem"])));
    }

    [Fact]
    public async Task Behind_the_check_the_workers_export_a_voided_range_contingency_notes_and_an_incomplete_process_cancellation()
    {
        await client.AtivaEmissorAsync();
        // Sales 740 to 742 are authorized, and 741 and 742 cancelled, before the integration
        // address is set. Numbers 750 and 751 are voided after it.
        var chaves = new[] { await AutorizaAsync(740), await AutorizaAsync(741), await AutorizaAsync(742) };
        await CancelaAsync(chaves[1]);
        await CancelaAsync(chaves[2]);
        await client.AtivaEmissorAsync(dados => (dados.Endereco_API_SAP, dados.Usuario_API_SAP) = (client.UrlNuvem + "sap", "sap|senha"));
        var inutilizacao = await client.PostJsonAsync("/NFCe/Inutiliza", $$"""
            {"Cnpj":"{{Cnpj}}","TpAmb":2,"Serie":7,"NNfIni":750,"NNfFin":751,"Ano":{{DateTime.Now:yy}},"XJust":"Numeracao pulada pelo PDV"}
            """);
        Assert.Equal("102", (string)inutilizacao["cStat"]);
        // A released contingency row of 740 and of 741, and an incomplete process of 742, all due.
        await client.NaBaseAsync(async u =>
        {
            // The queued rows are already due: DataProximaConsulta is ten minutes back for the
            // contingency rows and two days back for the incomplete process, so a single pass of
            // each worker takes them.
            var idEmit = (await u.EmitRepository.GetEmitByCNPJAsync(Cnpj)).Id_emit;
            foreach (var numero in new[] { "740", "741" })
                await u.AutorizacoesPendentesRepository.AddAsync(new() { Id_produto = (int)TipoProduto.NFCe, xml = "", data = DateTime.Now, dataLimite = DateTime.Now, numeroNota = numero, serie = "7",
                    Lx_status = (int)StatusContingencia.VendaLiberadaRecebimento, Id_emit = idEmit, DataProximaConsulta = DateTime.Now.AddMinutes(-10) });
            return await u.NotaProcessoIncompletoRepository.AddAsync(new() { id_produto = (int)TipoProduto.NFCe, data = DateTime.Now, numeroNota = "742", serie = "7",
                lx_status_nota = (int)StatusNotaProcessoIncompleto.Enviada, id_emit = idEmit, DataProximaConsulta = DateTime.Today.AddDays(-2) });
        });
        UtilCommon.DtInicioAutorizacao = default;

        // The workers run in this order: integration first, then contingency, then incomplete
        // processes. The expected list is ordered by the numbers read below, not by worker.
        await client.RodaAsync<IntegracaoSapWorker>();
        await client.RodaAsync<ContingenciaWorker>();
        await client.RodaAsync<ProcessoIncompletoWorker>();
        var status = new List<(string, string)>();
        // 750 yields one answer, 740 one, and 741 and 742 two each (the note and its
        // cancellation), six in all.
        foreach (var numero in new[] { 750, 740, 741, 742 })
            status.AddRange((await client.PostJsonAsync("/Mid/StatusCupom", $$"""{"Cnpj":"{{Cnpj}}","Serie":7,"NNF":{{numero}}}"""))["ListaRetornoSap"].AsArray()
                .Select(r => ((string)r["StatusProcessamento"], (string)r["Mensagem"])));

        Assert.Equal([("S", $"Inutilização do cupom 750 integrada: {Cnpj} série 7"), ("S", $"Cupom integrado: {chaves[0]}"),
            ("S", $"Cupom integrado: {chaves[1]}"), ("S", $"Cancelamento do cupom 741 integrado: {chaves[1]}"),
            ("S", $"Cupom integrado: {chaves[2]}"), ("S", $"Cancelamento do cupom 742 integrado: {chaves[2]}")], status);
    }

    [Fact]
    public async Task With_the_database_flagged_corrupted_the_contingency_worker_passes_a_note_it_may_not_export_to_sap_once()
    {
        await client.AtivaEmissorAsync();
        // The flag is an empty file under the log folder, in a subfolder named after the machine,
        // whose name ends with today's date. CreateDirectory makes that subfolder when nothing has
        // been logged there yet.
        var marca = Client.Tools.Extensions.PathExtensions.CombineOSPlatform(AppDirectories.Log, Environment.MachineName, $"\\BD_CORROMPIDO{DateTime.Today:yyyyMMdd}.TXT");
        Directory.CreateDirectory(Path.GetDirectoryName(marca)!);
        File.WriteAllText(marca, "");
        // A released note of an issuer without a SAP address stays pending for SAP.
        var item = await client.NaBaseAsync(async u => await u.AutorizacoesPendentesRepository.AddAsync(new() { Id_produto = (int)TipoProduto.NFCe, xml = "", data = DateTime.Now,
            dataLimite = DateTime.Now, numeroNota = "770", serie = "7", Lx_status = (int)StatusContingencia.VendaLiberadaRecebimento,
            Id_emit = (await u.EmitRepository.GetEmitByCNPJAsync(Cnpj)).Id_emit, DataProximaConsulta = DateTime.Now.AddMinutes(-10) }));
        UtilCommon.DtInicioAutorizacao = default;

        // The pass runs on the thread pool and is given 30 seconds, so a pass that never returns
        // fails at terminou instead of holding the whole run.
        var passagem = Task.Run(client.RodaAsync<ContingenciaWorker>);
        var terminou = await Task.WhenAny(passagem, Task.Delay(TimeSpan.FromSeconds(30))) == passagem;
        File.Delete(marca);
        // A pass still running stops at its next check, as while a sale is being authorized.
        UtilCommon.DtInicioAutorizacao = terminou ? default : DateTime.Now;

        Assert.True(terminou);

        // After the one pass, row 770 is still Pendente for integration and its next check has
        // moved later than now.
        var depois = await client.NaBaseAsync(u => u.AutorizacoesPendentesRepository.GetAutorizacoesByIdAsync(item.Id_autorizacao));
        Assert.Equal((int)StatusSincronizacaoSap.Pendente, depois.StatusSincronizacaoSAP);
        Assert.True(depois.DataProximaConsulta > DateTime.Now);
    }

    [Fact]
    public async Task A_pending_sat_cancellation_waits_while_its_sale_is_pending()
    {
        await client.AtivaEmissorAsync();
        // The key is 44 digits, built from the current year and month, Cnpj and fixed digits. It
        // goes into chCanc with a CFe prefix, next to the number 802.
        var chave = $"35{DateTime.Now:yyMM}{Cnpj}59900000001000801123456" + "0";
        var (venda, cancelamento) = await client.NaBaseAsync(async u =>
        {
            var idEmit = (await u.EmitRepository.GetEmitByCNPJAsync(Cnpj)).Id_emit;
            // Both rows share a dataLimite two hours past, series 900000001 and an empty
            // json_canc_inut. They differ only in number, status, date and XML.
            AutorizacoesPendentes Linha(string numero, StatusContingencia status, DateTime data, string xml) => new() { Id_produto = (int)TipoProduto.CFe, xml = xml,
                data = data, dataLimite = DateTime.Now.AddHours(-2), numeroNota = numero, serie = "900000001", Lx_status = (int)status, Id_emit = idEmit, json_canc_inut = "{}" };
            // The sale was queued just now, so this pass leaves it pending.
            return (await u.AutorizacoesPendentesRepository.AddAsync(Linha("801", StatusContingencia.VendaPendente, DateTime.Now, "<CFe/>")),
                await u.AutorizacoesPendentesRepository.AddAsync(Linha("802", StatusContingencia.CancelamentoPendente, DateTime.Now.AddMinutes(-10),
                    $"<CFeCanc><infCFe chCanc=\"CFe{chave}\" versao=\"0.07\"><ide><nCFe>000802</nCFe></ide></infCFe></CFeCanc>")));
        });
        UtilCommon.DtInicioAutorizacao = default;

        await client.RodaAsync<ContingenciaWorker>();

        var depois = await client.NaBaseAsync(u => u.AutorizacoesPendentesRepository.GetAutorizacoesByIdAsync(cancelamento.Id_autorizacao));
        // The cancellation stays CancelamentoPendente and its dataLimite moves past now while sale
        // 801 is still pending. Both rows are deleted at the end so later passes of this worker
        // don't find them.
        Assert.Equal((int)StatusContingencia.CancelamentoPendente, depois.Lx_status);
        Assert.True(depois.dataLimite > DateTime.Now);
        await client.NaBaseAsync(async u => { await u.AutorizacoesPendentesRepository.ExcluirAutorizacaoAsync(venda); await u.AutorizacoesPendentesRepository.ExcluirAutorizacaoAsync(depois); return 0; });
    }

    [Fact]
    public async Task When_the_cloud_refuses_sign_in_every_sat_entry_of_that_address_is_held_back()
    {
        await client.AtivaEmissorAsync();
        // Both sales carry a stored reply with cStat 06000. Their URL_Autorizacao is the cloud
        // address that SemNuvemAsync replaces in the stored communication during the pass.
        var autorizada = JsonSerializerHelper.Serialize(new RetornoPadrao { cStat = "06000", xMotivo = "Emitido com sucesso" });
        var itens = await client.NaBaseAsync(async u =>
        {
            var idEmit = (await u.EmitRepository.GetEmitByCNPJAsync(Cnpj)).Id_emit;
            var lista = new List<AutorizacoesPendentes>();
            foreach (var numero in new[] { "811", "812" })
                lista.Add(await u.AutorizacoesPendentesRepository.AddAsync(new() { Id_produto = (int)TipoProduto.CFe, xml = "<CFe/>", retorno = autorizada, data = DateTime.Now.AddMinutes(-10),
                    dataLimite = DateTime.Now.AddHours(-2), numeroNota = numero, serie = "900000001", Lx_status = (int)StatusContingencia.VendaPendente, Id_emit = idEmit,
                    URL_Autorizacao = client.UrlNuvem }));
            return lista;
        });
        UtilCommon.DtInicioAutorizacao = default;

        // The worker runs once while the stored address answers nothing and no sign-in is recent,
        // so 811 and 812 must both stay VendaPendente.
        await SemNuvemAsync(client.RodaAsync<ContingenciaWorker>);

        foreach (var item in itens)
        {
            var depois = await client.NaBaseAsync(u => u.AutorizacoesPendentesRepository.GetAutorizacoesByIdAsync(item.Id_autorizacao));
            Assert.Equal((int)StatusContingencia.VendaPendente, depois.Lx_status);
            await client.NaBaseAsync(async u => { await u.AutorizacoesPendentesRepository.ExcluirAutorizacaoAsync(depois); return 0; });
        }
    }

    [Fact]
    public async Task A_contingency_sale_left_in_a_crash_file_is_sent_again_once_and_not_kept_as_an_incomplete_process()
    {
        await client.AtivaEmissorAsync();
        // The crash file is named after the Cnpj, number 760 and series 8. Its first line is {}
        // and its second is the sale, moved to series 8 with tpEmis 9. ReplaceLineEndings flattens
        // the raw string so WriteAllLines keeps the JSON on one line.
        var arquivo = Path.Combine(AppDirectories.Crash, $"{Cnpj}_760_8.txt");
        Directory.CreateDirectory(AppDirectories.Crash);
        await File.WriteAllLinesAsync(arquivo, ["{}", Venda(760).Replace("\"serie\":7", "\"serie\":8").Replace("\"tpEmis\":1", "\"tpEmis\":9").ReplaceLineEndings(" ")]);
        // The file's last write time is set five minutes back before the pass reads it.
        File.SetLastWriteTime(arquivo, DateTime.Now.AddMinutes(-5));
        UtilCommon.DtInicioAutorizacao = default;

        await client.RodaAsync<ProcessoIncompletoWorker>();

        // After one pass the file is gone, a return row for 760 in series 8 exists, and no
        // incomplete-process row was made for it.
        Assert.False(File.Exists(arquivo));
        Assert.NotNull(await client.NaBaseAsync(u => u.RetornoAutorizacoesRepository.FirstOrDefaultAsync(r => r.cnpj == Cnpj && r.serie == 8 && r.numeroNota == 760)));
        Assert.Null(await client.NaBaseAsync(u => u.NotaProcessoIncompletoRepository.FirstOrDefaultAsync(n => n.serie == "8" && n.numeroNota == "760")));
    }

    [Fact]
    public async Task The_pdv_s_data_are_not_reported_as_sent_while_the_cloud_answers_nothing()
    {
        await client.EmissorDaNuvemAsync();
        JsonNode pdv = null;

        // EnviaDadosPdv is called while the cloud answers nothing. Its reply must differ from the
        // success text that the connected test checks for.
        await SemNuvemAsync(async () => pdv = await client.PostJsonAsync("/Mid/EnviaDadosPdv", """{"IdSolucao":2,"Nome":"PDV TESTE","Versao":"1.0"}"""));

        Assert.NotEqual("Os dados do PDV foram enviados para a Nuvem.", (string)pdv["xMotivo"]);
    }

    [Fact]
    public async Task An_api_action_that_throws_answers_the_json_error_reply()
    {
        // An empty listaNotas for a CNPJ other than the issuer makes the action throw. The reply
        // must be HTTP 500 with a JSON body whose cStat is M0020.
        var resposta = await client.PostAsync("/Mid/ConsultaNotasRangeC", """{"cnpj":"99888777000166","produto":2,"listaNotas":[]}""");

        Assert.Equal(HttpStatusCode.InternalServerError, resposta.StatusCode);
        Assert.Equal("M0020", (string)JsonNode.Parse(await resposta.Content.ReadAsStringAsync())!["cStat"]);
    }
}
