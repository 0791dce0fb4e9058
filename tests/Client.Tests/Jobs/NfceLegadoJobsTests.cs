/*
 * Exercises the legacy NFCeController routes through the shared fixture, mixing HTTP calls with
 * direct reads and writes through IUnitOfWork, taken from scopes opened by client.Escopo() or
 * NaBaseAsync. Helpers create the state the endpoints then act on. ContingenciaPendenteAsync
 * stores a locally signed contingency note as a pending row. ProcessoIncompletoAsync leaves an
 * incomplete process by pointing the cloud URL at a closed port. StatusContingenciaAsync and
 * EnviadasAsync read the results back. The helpers are internal static and take the fixture as an
 * argument. Notes use series 23 with a distinct number per test, so lookups by number and series
 * find only that test's rows.
 */
using Client.Common.Models;
using Client.Common.Models.DTO;
using Client.HostedServices;
using Client.Infrastructure.Services;
using Client.Infrastructure.Interfaces.Repositories;
using Client.VALNENEX;
using Client.VALNENEX.Domains;
using Microsoft.Extensions.DependencyInjection;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Models;
using System.Net;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Client.Tests.Jobs;

/// <summary>
/// The NFC-e legacy service endpoints (/NFCe/... of NFCeController), through the cloud
/// stand-in and behind the licence check with the test's own active issuer data: the compacted
/// sale, the contingency and incomplete-process resends, the e-Conf events, the stored notes, and
/// the CF-e date gate.
/// </summary>
[Collection(JobsCollection.Name)]
public sealed class NfceLegadoJobsTests(ClientComNuvem client)
{
    /// <summary>
    /// Taken from the fixture so every request and repository lookup names the same issuer.
    /// </summary>
    private const string Cnpj = ClientComNuvem.Cnpj;

    /// <summary>The series of these notes and of the encrypted envelope's, apart from the other jobs' notes.</summary>
    internal const int Serie = 23;

    /// <summary>
    /// Same sale shape as the other jobs' sale, but in series 23, without GeraDanfe, and with
    /// tpEmis as a parameter. The helpers pass 9 for their contingency notes.
    /// </summary>
    internal static string Venda(long numero, int tpEmis = 1) => $$"""
        {"CNPJ":"{{Cnpj}}","versao":"4.00","natOp":"VENDA","serie":{{Serie}},"nNF":{{numero}},"dhEmi":"{{DateTimeOffset.Now:yyyy-MM-ddTHH:mm:sszzz}}",
         "tpEmis":{{tpEmis}},"tpImp":4,"finNFe":1,"IndPres":1,"modFrete":"9","vProd":12.34,"vNF":12.34,"DevolveXml":true,
         "ItemNFCeList":[{"cProd":"1","cEAN":"SEM GTIN","xProd":"PAO FRANCES","NCM":"19059090","CFOP":"5102","uCom":"UN","qCom":2,
                          "vUnCom":6.17,"vProd":12.34,"orig":"0","CST_CSOSN":"102","CST_PIS":"07","CST_COF":"07"}],
         "PagNFCeList":[{"TPag":1,"VPag":12.34}]}
        """;

    /// <summary>
    /// A contingency note pending in autorizacoesPendentes, stored through the repository as the
    /// CF-e handler stores its rows; its XML is the contingency note Client builds and signs itself
    /// (/NFCe/GeraXML).
    /// </summary>
    internal static async Task<int> ContingenciaPendenteAsync(ClientComNuvem client, long numero)
    {
        // The note is built and signed by GeraXML and decompressed, so the row stores plain XML
        // text.
        var xml = ((string)(await client.PostJsonAsync("/NFCe/GeraXML", Venda(numero, 9)))["XmlCompactado"]).DecodeToZIP();
        using var escopo = client.Escopo();
        var unitOfWork = escopo.ServiceProvider.GetRequiredService<IUnitOfWork>();
        // If the issuer row is missing, emit is null and reading Id_emit below throws.
        var emit = await unitOfWork.EmitRepository.GetEmitByCNPJAsync(Cnpj);
        // The row is stored as Pendente, with data and dataLimite both set to now.
        var pendente = await unitOfWork.AutorizacoesPendentesRepository.AddAsync(new AutorizacoesPendentes
        {
            Id_produto = (int)TipoProduto.NFCe, Id_emit = emit.Id_emit, numeroNota = numero.ToString(), serie = Serie.ToString(), xml = xml,
            Lx_status = (int)StatusContingencia.Pendente, data = DateTime.Now, dataLimite = DateTime.Now
        });
        // The id assigned on insert is what the routes take as idContingencia.
        return pendente.Id_autorizacao;
    }

    internal static async Task<int> StatusContingenciaAsync(ClientComNuvem client, int id)
    {
        // Each call opens and disposes its own scope and reads the row by id. A missing row throws
        // when Lx_status is read.
        using var escopo = client.Escopo();
        return (await escopo.ServiceProvider.GetRequiredService<IUnitOfWork>().AutorizacoesPendentesRepository.GetAutorizacoesByIdAsync(id)).Lx_status;
    }

    /// <summary>
    /// The contingency notes were sent, and the last history entry counts one success of the
    /// NFC-e contingency.
    /// </summary>
    internal static async Task EnviadasAsync(ClientComNuvem client, params int[] ids)
    {
        // Every given id must now be Enviado.
        foreach (var id in ids)
            Assert.Equal((int)StatusContingencia.Enviado, await StatusContingenciaAsync(client, id));
        using var escopo = client.Escopo();
        // Only the latest history entry is checked: its type must be the NFC-e contingency, and
        // sucesso must be 1.
        var hist = await escopo.ServiceProvider.GetRequiredService<IUnitOfWork>().ComunicacoesHistRepository.GetUltimaComunicacaoHistDTOAsync();
        Assert.Equal(("Contingência NFC-e", 1), (hist.tipoComunicacao, (int)hist.sucesso));
    }

    [Fact]
    public async Task Behind_the_check_a_compacted_sale_is_authorized()
    {
        await client.AtivaEmissorAsync();

        // The whole sale JSON is compacted with EncodeToZIP and sent as the JsonCompactado field.
        var retorno = await client.PostJsonAsync("/NFCe/AutorizaCompactadox", $$"""{"JsonCompactado":"{{Venda(110).EncodeToZIP()}}"}""");

        Assert.Equal(("100", 44), ((string)retorno["cStat"], ((string)retorno["chNFe"])?.Length));
    }

    [Fact]
    public async Task A_contingency_note_is_sent_by_the_pdv_route_and_by_the_screen_route_with_its_antiforgery_token()
    {
        await client.AtivaEmissorAsync();
        // Two pending notes, 120 for the PDV route and 121 for the screen route.
        var (pdv, tela) = (await ContingenciaPendenteAsync(client, 120), await ContingenciaPendenteAsync(client, 121));

        // The PDV route takes the id in the query string and an empty body.
        var retorno = await client.PostJsonAsync($"/NFCe/AutorizaContingencia?idContingencia={pdv}", "");
        Assert.Equal("100", (string)retorno["cStat"]);

        // Without an antiforgery token the screen route answers 400 and does not send the note.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.Http.PostAsync($"/NFCe/AutorizaContingenciaTela?idContingencia={tela}", null)).StatusCode);
        // The token is read from the hidden input on /login. If the pattern does not match, Value
        // is an empty string.
        var token = Regex.Match(await client.Http.GetStringAsync("/login"), "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
        var resposta = await client.Http.PostAsync($"/NFCe/AutorizaContingenciaTela?idContingencia={tela}",
            new FormUrlEncodedContent([new("__RequestVerificationToken", token)]));
        Assert.Equal("100", (string)JsonNode.Parse(await resposta.Content.ReadAsStringAsync())!["cStat"]);

        // Both notes must end up as Enviado, whichever route sent them.
        await EnviadasAsync(client, pdv, tela);
    }

    [Fact]
    public async Task The_cf_e_contingency_routes_answer_the_cf_e_start_date()
    {
        // No issuer is activated here. Both CF-e routes must answer cStat 999 with the same
        // start-date message, whatever idContingencia holds.
        foreach (var rota in new[] { "AutorizaContingenciaSAT", "AutorizaContingenciaSATTela" })
        {
            var retorno = await client.PostJsonAsync($"/NFCe/{rota}?idContingencia=1", "");
            Assert.Equal(("999", "Não é possível emitir CF-e. Data de início 01/01/2026."), ((string)retorno["cStat"], (string)retorno["xMotivo"]));
        }
    }

    [Fact]
    public async Task A_contingency_sale_left_without_an_answer_is_resent_as_an_incomplete_process()
    {
        await client.AtivaEmissorAsync();
        var idNota = await ProcessoIncompletoAsync(client, 130);

        // A note with no replacement recorded answers zero for both the replacement number and the
        // replacement series.
        var motivo = await client.PostJsonAsync("/NFCe/ConsultaMotivo", $$"""{"Cnpj":"{{Cnpj}}","Serie":{{Serie}},"NNF":130}""");
        Assert.Equal((0, 0), ((int)motivo["nNFSubs"], (int)motivo["SerieSubs"]));

        var retorno = await client.PostJsonAsync($"/NFCe/AutorizaProcessoIncompleto?idNota={idNota}", "");
        Assert.Equal("100", (string)retorno["cStat"]);
        using var escopo = client.Escopo();
        // After the resend, the stored incomplete process must be marked Resolvido.
        var nota = await escopo.ServiceProvider.GetRequiredService<IUnitOfWork>().NotaProcessoIncompletoRepository.FirstOrDefaultAsync(n => n.id_nota == idNota);
        Assert.Equal((int)StatusNotaProcessoIncompleto.Resolvido, nota.lx_status_nota);
    }

    /// <summary>
    /// A contingency sale sent while the cloud cannot be reached (its URL, through
    /// /Client/SaveComunicacao, at a port nothing listens on): Client answers M0020 and keeps the
    /// note it signed as an incomplete process.
    /// </summary>
    internal static async Task<int> ProcessoIncompletoAsync(ClientComNuvem client, long numero)
    {
        // Only the communication record's id is read, so the URL can be changed and restored
        // below.
        var comunicacao = await client.GetJsonAsync("/Client/GetComunicacaoMID");
        var id = (int)comunicacao["Id_comunicacoes"];
        // Port 0 makes the OS pick a free port. The listener is stopped at once, so connections to
        // that port are refused.
        var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var fechada = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
        listener.Stop();
        // The finally block puts back the fixture's cloud URL even if the assertion fails, so
        // later tests still reach the cloud.
        try
        {
            await client.PostJsonAsync("/Client/SaveComunicacao", $$"""{"Id_comunicacoes":{{id}},"URL":"{{fechada}}"}""");
            // A tpEmis 9 sale is sent while the cloud is unreachable, and the answer must be
            // M0020.
            var retorno = await client.PostJsonAsync("/NFCe/Autoriza", Venda(numero, 9));
            Assert.Equal("M0020", (string)retorno["cStat"]);
        }
        finally
        {
            await client.PostJsonAsync("/Client/SaveComunicacao", $$"""{"Id_comunicacoes":{{id}},"URL":"{{client.UrlNuvem}}"}""");
        }

        using var escopo = client.Escopo();
        // Looked up by number and series as strings. If no row was kept, nota is null and reading
        // id_nota throws.
        var nota = await escopo.ServiceProvider.GetRequiredService<IUnitOfWork>().NotaProcessoIncompletoRepository
            .FirstOrDefaultAsync(n => n.numeroNota == numero.ToString() && n.serie == Serie.ToString());
        return nota.id_nota;
    }

    [Fact]
    public async Task An_authorized_sale_gets_its_e_conf_event_and_its_cancellation()
    {
        await client.AtivaEmissorAsync();
        var venda = await client.PostJsonAsync("/NFCe/Autoriza", Venda(140));
        // Builds the event body for a given type, reusing the sale's key and protocol, with one
        // payment of type 3 for 12.34, matching the sale's total.
        string Evento(int tpEvento) => $$"""
            {"ChNFe":"{{venda["chNFe"]}}","Protocolo":"{{venda["nProt"]}}","TpAmb":2,"TpEvento":{{tpEvento}},"DhEvento":"{{DateTimeOffset.Now:yyyy-MM-ddTHH:mm:sszzz}}",
             "DetPagList":[{"tPag":3,"vPag":12.34}]}
            """;

        var conciliacao = await client.PostJsonAsync("/NFCe/ConciliacaoFinanceira", Evento(110750));
        var cancelamento = await client.PostJsonAsync("/NFCe/CancelaConciliacaoFinanceira", Evento(110751));

        // Both events must answer 135 and echo their own event type.
        Assert.Equal(("135", "110750"), ((string)conciliacao["cStat"], (string)conciliacao["tpEvento"]));
        Assert.Equal(("135", "110751"), ((string)cancelamento["cStat"], (string)cancelamento["tpEvento"]));
    }

    [Fact]
    public async Task The_e_conf_events_left_pending_are_all_sent_in_one_pass_of_their_worker()
    {
        await client.AtivaEmissorAsync();
        var vendas = new[] { await client.PostJsonAsync("/NFCe/Autoriza", Venda(143)), await client.PostJsonAsync("/NFCe/Autoriza", Venda(144)) };
        // Two pending e-Conf rows are written straight to the database, dated two hours ago with a
        // limit of tomorrow. The return 0 only gives the lambda a result.
        await client.NaBaseAsync(async unitOfWork =>
        {
            foreach (var venda in vendas)
                await unitOfWork.ConciliacaoPendenteRepository.SalvarAsync(new ConciliacaoPendente { Cnpj = Cnpj, Protocolo = (string)venda["nProt"],
                    TipoConciliacao = (int)TipoConciliacaoFinanceira.Emissao, LxStatus = (int)ConciliacaoPendenteStatus.Pendente, Data = DateTime.Now.AddHours(-2),
                    DataLimite = DateTime.Now.AddDays(1), DadosConciliacaoFinanceira = $$"""
                        {"ChNFe":"{{venda["chNFe"]}}","Protocolo":"{{venda["nProt"]}}","TpAmb":2,"TpEvento":110750,"DhEvento":"{{DateTimeOffset.Now:yyyy-MM-ddTHH:mm:sszzz}}","DetPagList":[{"tPag":3,"vPag":12.34}]}
                        """ });
            return 0;
        });
        // DtInicioAutorizacao is static, so clearing it before the worker pass leaves it cleared
        // for the rest of the process.
        UtilCommon.DtInicioAutorizacao = default;

        // Task.Run makes one pass of the worker through the fixture's RodaAsync.
        var passagem = Task.Run(client.RodaAsync<ProcessarConciliacaoFinanceiraWorker>);

        // If the 30-second delay finishes first, Assert.Same fails instead of letting a stuck
        // worker block the test.
        Assert.Same(passagem, await Task.WhenAny(passagem, Task.Delay(TimeSpan.FromSeconds(30))));
        // Each row, found by protocol and CNPJ, must now be Sincronizado.
        foreach (var venda in vendas)
            Assert.Equal((int)StatusSincronizacaoMid.Sincronizado, (await client.NaBaseAsync(u => u.ConciliacaoPendenteRepository.GetConciliacaoPendenteByProtocoloECnpjAsync((string)venda["nProt"], Cnpj))).LxStatus);
    }

    [Fact]
    public async Task A_note_authorized_elsewhere_is_stored_listed_and_sent_to_the_cloud_from_the_screen()
    {
        await client.AtivaEmissorAsync();
        var nota = await client.PostJsonAsync("/NFCe/GeraXML", Venda(150, 9));
        var nfe = ((string)nota["XmlCompactado"]).DecodeToZIP();
        // Wraps the signed NFe, sliced from "<NFe" onward so anything before that element is
        // dropped, with a protNFe carrying a fixed protocol and status 100. If "<NFe" is absent,
        // IndexOf returns -1 and the slice throws.
        var xml = $"""
            <nfeProc versao="4.00" xmlns="http://www.portalfiscal.inf.br/nfe">{nfe[nfe.IndexOf("<NFe")..]}<protNFe versao="4.00"><infProt><tpAmb>2</tpAmb>
            <chNFe>{nota["chNFe"]}</chNFe><nProt>135260000000150</nProt><cStat>100</cStat><xMotivo>Autorizado o uso da NF-e</xMotivo></infProt></protNFe></nfeProc>
            """;

        // JsonObject escapes the XML's quotes and line breaks for the JSON body.
        var guarda = await client.PostJsonAsync("/NFCe/GuardaNFCe", new JsonObject { ["Xml"] = xml }.ToJsonString());
        // The stored note must echo status 100 and the protocol written into protNFe.
        Assert.Equal(("100", "135260000000150"), ((string)guarda["cStat"], (string)guarda["nProt"]));

        var notas = await client.PostJsonAsync("/NFCe/GetByStatusAlteracao", $$"""{"Cnpj":"{{Cnpj}}","Serie":{{Serie}},"NNF":150}""");
        // Lookup by CNPJ, series and number must return exactly one stored note.
        var guardada = Assert.Single(notas.AsArray());
        Assert.Equal("100", (string)guardada["StatusMID"]);

        // The screen route resends by the IdNota from the listing and must answer M0075.
        var integrador = await client.PostJsonAsync($"/NFCe/GuardaNFCeIntegradorTela?idNota={guardada["IdNota"]}", "");
        Assert.Equal("M0075", (string)integrador["cStat"]);
    }

    [Fact]
    public async Task The_replacement_of_a_note_is_answered_for_the_incomplete_process_of_that_note_alone()
    {
        // A row for note 160, with replacement series 24 and number 161, is added directly. No row
        // exists for 162.
        await client.NaBaseAsync(async unitOfWork => await unitOfWork.NotaProcessoIncompletoRepository.AddAsync(new NotaProcessoIncompleto
        {
            id_produto = (int)TipoProduto.NFCe, id_emit = (await unitOfWork.EmitRepository.GetEmitByCNPJAsync(Cnpj)).Id_emit, serie = Serie.ToString(), numeroNota = "160",
            serieSubs = "24", numeroNotaSubs = "161", data = DateTime.Now
        }));

        var motivo = await client.PostJsonAsync("/NFCe/ConsultaMotivo", $$"""{"Cnpj":"{{Cnpj}}","Serie":{{Serie}},"NNF":160}""");
        var nuncaEnviada = await client.PostJsonAsync("/NFCe/ConsultaMotivo", $$"""{"Cnpj":"{{Cnpj}}","Serie":{{Serie}},"NNF":162}""");

        // The stored strings come back as numbers: 161 and 24 for note 160, and zeros for 162,
        // which has no row.
        Assert.Equal((161, 24), ((int)motivo["nNFSubs"], (int)motivo["SerieSubs"]));
        Assert.Equal((0, 0), ((int)nuncaEnviada["nNFSubs"], (int)nuncaEnviada["SerieSubs"]));
    }
}
