/*
 * Tests the Integrador endpoints by acting as the Integrador through the file system.
 * ComIntegradorAsync saves Client's config, points its IntegradorInput and IntegradorOutput
 * settings at two local folders and starts IntegradorAsync as a polling loop. It then runs the
 * test's steps, stops the loop and posts the saved config back. The loop reads each XML request
 * Client drops, appends it to a list the steps share, and writes an approving reply named after
 * the request's identifier. The tests can then assert both on Client's answers and on the exact
 * requests it sent. The remaining tests change stored notes, issuer flags and SAT settings, and
 * restore the config and issuer state in finally blocks.
 */
using Client.Common.Models;
using Client.HostedServices;
using Client.Infrastructure.Classes;
using Client.Infrastructure.Services;
using Client.VALNENEX;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Models;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Client.Tests.Jobs;

/// <summary>
/// The Integrador Fiscal and its payment validator (/Integrador). Client writes each request
/// to the Integrador's Input folder and waits for its answer in the Output folder; nothing else
/// answers there, so the test plays the Integrador, answering each request from its content.
/// </summary>
[Collection(JobsCollection.Name)]
public sealed class IntegradorJobsTests(ClientComNuvem client)
{
    /// <summary>
    /// Both folders sit under ClientComNuvem.Pasta. ComIntegradorAsync creates them and writes
    /// their paths into Client's settings, so Client and the loop exchange files only through these
    /// two folders.
    /// </summary>
    private static readonly string Input = Path.Combine(ClientComNuvem.Pasta, "integrador", "input");
    private static readonly string Output = Path.Combine(ClientComNuvem.Pasta, "integrador", "output");

    /// <summary>
    /// Shared by every test in the run. Interlocked.Increment raises it before each reply, so the
    /// first reply carries IdFila 701 and the next 702. Each request therefore gets a distinct
    /// queue id, which RespostaFiscal later searches for.
    /// </summary>
    private static int _fila = 700;

    /// <summary>
    /// The Integrador: takes each request from Input and answers it in Output under its
    /// identifier, the payment approved with an IdFila of its own; keeps the requests it took.
    /// </summary>
    private static async Task IntegradorAsync(List<string> pedidos, CancellationToken parar)
    {
        // The loop ends only after its current pass. Task.Delay is not given the token, so
        // stopping waits for at most one 50 ms delay.
        while (!parar.IsCancellationRequested)
        {
            // GetFiles takes a snapshot on each pass; a request written after the snapshot is
            // answered on the next pass.
            foreach (var arquivo in Directory.GetFiles(Input, "*.xml"))
            {
                var pedido = File.ReadAllText(arquivo);
                // The request is deleted before it is answered, so a later pass cannot answer it a
                // second time.
                File.Delete(arquivo);
                // The steps read this list only after Client has received its reply, and that
                // reply is written after the request is added here.
                pedidos.Add(pedido);
                // The reply file must carry the request's Identificador value, because Client
                // waits for a file of that name. If the pattern finds nothing, the group is empty
                // and the reply is written as ".xml".
                var identificador = Regex.Match(pedido, @"<Identificador>\s*<Valor>(\d+)</Valor>").Groups[1].Value;
                // The method name is echoed into Valor and Mensagem, so an answer shows which call
                // it served, as in "EnviarPagamento atendido".
                var metodo = Regex.Match(pedido, @"<Metodo Nome=""(\w+)""").Groups[1].Value;
                // Every reply approves, with Codigo AP and StatusPagamento APROVADO. IdPagamento
                // is the number of requests taken so far, so the first request gets 1.
                File.WriteAllText(Path.Combine(Output, identificador + ".xml"), $"""
                    <Integrador><IntegradorResposta><Codigo>AP</Codigo><Valor>{metodo}</Valor></IntegradorResposta>
                    <Resposta><IdPagamento>{pedidos.Count}</IdPagamento><IdFila>{Interlocked.Increment(ref _fila)}</IdFila><StatusPagamento>APROVADO</StatusPagamento><Mensagem>{metodo} atendido</Mensagem></Resposta>
                    <Identificador><Valor>{identificador}</Valor></Identificador></Integrador>
                    """);
            }
            await Task.Delay(50);
        }
    }

    /// <summary>The steps of a test with Client's settings naming the Integrador's folders and the test playing the Integrador.</summary>
    private async Task ComIntegradorAsync(Func<List<string>, Task> passos)
    {
        // CreateDirectory does nothing when a folder already exists, so later tests reuse the same
        // folders.
        Directory.CreateDirectory(Input);
        Directory.CreateDirectory(Output);
        // The whole config is saved before any change and posted back in finally, so later tests
        // start from the same settings even when a step fails.
        var original = await client.GetJsonAsync("/Client/GetConfig");
        await client.ConfiguraAsync(c => (c["IntegradorInput"], c["IntegradorOutput"]) = (Input, Output));
        var pedidos = new List<string>();
        using var parar = new CancellationTokenSource();
        // The loop is started without awaiting it, so it runs alongside the steps.
        var integrador = IntegradorAsync(pedidos, parar.Token);
        try
        {
            await passos(pedidos);
        }
        finally
        {
            // Cancelling and then awaiting makes the loop finish with the folders before the
            // config is restored. Any exception the loop threw surfaces here.
            parar.Cancel();
            await integrador;
            await client.PostJsonAsync("/Client/UpdateConfig", original.ToJsonString());
        }
    }

    /// <summary>
    /// Starts a payment of 12.34 through Client. The loop answers it with a fresh IdFila, which
    /// callers read from RetornoIntegradorList[0].
    /// </summary>
    private Task<JsonNode> IniciaVendaAsync() => client.PostJsonAsync("/Integrador/IniciarVenda", JsonSerializer.Serialize(new
    {
        ChaveAcessoValidador = "25CFE38D-3B92-46C0-91CA-CFF751A82D3D", Cnpj = ClientComNuvem.Cnpj, ValorTotalVenda = 12.34m, SerialPos = "POS-1"
    }));

    /// <summary>
    /// Matches a RespostaFiscal request whose idFila parameter holds the given value. For 701 it
    /// needs &lt;Nome&gt;idFila&lt;/Nome&gt; followed by a Valor element, with any attributes,
    /// containing exactly 701. [\s\S]* lets that parameter appear anywhere after the method tag,
    /// including on later lines.
    /// </summary>
    private static string RespostaFiscal(int idFila) => $@"<Metodo Nome=""RespostaFiscal"">[\s\S]*<Nome>idFila</Nome>\s*<Valor[^>]*>{idFila}</Valor>";

    [Fact]
    public async Task A_payment_is_started_checked_and_given_its_fiscal_answer_once_through_the_integrador_folders() => await ComIntegradorAsync(async pedidos =>
    {
        var venda = await IniciaVendaAsync();
        // The queue id from the loop's reply, for example 701 when this is the run's first
        // request.
        var idFila = (int)venda["RetornoIntegradorList"][0]["IdFila"];
        Assert.Equal(("AP", "EnviarPagamento atendido"), ((string)venda["cStat"], (string)venda["xMotivo"]));
        // pedidos[0] is the EnviarPagamento request, and the amount must reach the Integrador
        // typed as an xsd:string holding 12.34.
        Assert.Contains("<Valor xsi:type=\"xsd:string\">12.34</Valor>", pedidos[0]);

        var validacao = await client.PostJsonAsync("/Integrador/ValidarPagamento", JsonSerializer.Serialize(new
        {
            ChaveAcessoValidador = "25CFE38D-3B92-46C0-91CA-CFF751A82D3D", CNPJ = ClientComNuvem.Cnpj, IdFila = idFila
        }));
        // The check reuses the queue id from the payment start, and it is answered by a
        // VerificarStatusValidador request.
        Assert.Equal("VerificarStatusValidador atendido", (string)validacao["xMotivo"]);

        // The approved payment gets its fiscal answer, under the queue id the Integrador gave it, once.
        (await client.PostAsync("/Integrador/Resposta_Fiscal", """{"Utiliza":true}""")).EnsureSuccessStatusCode();
        (await client.PostAsync("/Integrador/Resposta_Fiscal", """{"Utiliza":true}""")).EnsureSuccessStatusCode();
        // Resposta_Fiscal is called twice, yet Assert.Single fails if more than one request names
        // this idFila.
        Assert.Single(pedidos, pedido => Regex.IsMatch(pedido, RespostaFiscal(idFila)));
    });

    [Fact]
    public async Task Behind_the_check_a_sale_finished_with_its_payment_gets_a_fiscal_answer_found_by_the_note_s_key()
    {
        // The issuer is activated outside ComIntegradorAsync, whose finally restores only Client's
        // config.
        await client.AtivaEmissorAsync();
        await ComIntegradorAsync(async pedidos =>
        {
            // The payment is started first, so that its IdFila can be named in PagamentosPOS
            // below.
            var idFila = (int)(await IniciaVendaAsync())["RetornoIntegradorList"][0]["IdFila"];

            var venda = await client.PostJsonAsync("/Integrador/FinalizarVenda", $$"""
                {"PagamentosPOS":[{"ChaveAcessoValidador":"25CFE38D-3B92-46C0-91CA-CFF751A82D3D","IdFila":{{idFila}}}],
                 "DadosVenda":{"CNPJ":"{{ClientComNuvem.Cnpj}}","versao":"4.00","natOp":"VENDA","serie":1,"nNF":40,"dhEmi":"{{DateTimeOffset.Now:yyyy-MM-ddTHH:mm:sszzz}}",
                  "tpEmis":1,"tpImp":4,"finNFe":1,"IndPres":1,"modFrete":"9","vProd":12.34,"vNF":12.34,
                  "ItemNFCeList":[{"cProd":"1","cEAN":"SEM GTIN","xProd":"PAO FRANCES","NCM":"19059090","CFOP":"5102","uCom":"UN","qCom":2,
                                   "vUnCom":6.17,"vProd":12.34,"orig":"0","CST_CSOSN":"102","CST_PIS":"07","CST_COF":"07"}],
                  "PagNFCeList":[{"TPag":3,"VPag":12.34}]} }
                """);
            // chave may be null; the next assertion requires cStat 100 and a key of length 44.
            var chave = (string)venda["chNFe"];
            Assert.Equal(("100", 44), ((string)venda["cStat"], chave?.Length));
            (await client.PostAsync("/Integrador/Resposta_Fiscal", """{"Utiliza":true}""")).EnsureSuccessStatusCode();

            // The lookup goes by note key, and the assertions below expect its cStat and xMotivo
            // to be the loop's reply to a RespostaFiscal request.
            var conciliacao = await client.PostJsonAsync($"/Integrador/GetRetornoConciliacaoByChaveNota?chaveAcesso={chave}", "");

            // Exactly one request must carry the note key as a Valor, and that same request must
            // be the RespostaFiscal for the payment's idFila. This ties the sale to the payment.
            Assert.Matches(RespostaFiscal(idFila), Assert.Single(pedidos, pedido => pedido.Contains($">{chave}</Valor>")));
            Assert.Equal(("AP", "RespostaFiscal atendido"), ((string)conciliacao["cStat"], (string)conciliacao["xMotivo"]));
        });
    }

    [Fact]
    public async Task A_cancellation_the_integrador_confirmed_is_rebuilt_into_the_note_s_stored_documents()
    {
        // The same key is written into the stored note, the event request and the event reply.
        const string chave = "35261211222333000181650010000009011000009010";
        // The config is saved here and posted back in finally.
        var configuracao = await client.GetJsonAsync("/Client/GetConfig");
        // Both Utiliza_Integrador_Sefaz flags are set to 1, on emit and on its data.
        await client.AjustaEmissorAsync((emit, dados) => (emit.Utiliza_Integrador_Sefaz, dados.Utiliza_Integrador_Sefaz) = (1, 1));
        await client.ConfiguraAsync(c => c["UtilizaIntegradorHomol"] = true);
        // The note authorized two hours ago, and the Integrador's batch that cancelled it (135).
        var (idNota, idLote) = await client.NaBaseAsync(async u =>
        {
            // The note is stored as authorized and synchronized. Its XML goes through EncodeToZIP,
            // and the assertions read it back with DecodeToZIP.
            var nota = await u.RetornoAutorizacoesRepository.SalvarAsync(new RetornoAutorizacoes
            {
                id_produto = (int)TipoProduto.NFCe, cnpj = ClientComNuvem.Cnpj, numeroNota = 901, serie = 1, data_solicitacao = DateTime.Now.AddHours(-2),
                situacao = (int)SituacaoNota.Autorizada, StatusSincronizacaoMID = (int)StatusSincronizacaoMid.Sincronizado,
                xml_enviado = $"""<nfeProc xmlns="http://www.portalfiscal.inf.br/nfe" versao="4.00"><NFe><infNFe Id="NFe{chave}" versao="4.00"><ide><nNF>901</nNF></ide></infNFe></NFe><protNFe versao="4.00"><infProt><chNFe>{chave}</chNFe><cStat>100</cStat></infProt></protNFe></nfeProc>""".EncodeToZIP()
            });
            // The batch is linked to the note by id_nota and has CancelamentoPendente set. Its
            // stored reply holds cStat 135 inside retEvento, and the worker run must clear the
            // flag.
            var lote = await u.LoteRepository.SalvarAsync(new Lote
            {
                id_nota = nota.id_nota, data_inicio = DateTime.Now.AddHours(-1), CancelamentoPendente = true,
                xmlEnvio = $"""<envEvento xmlns="http://www.portalfiscal.inf.br/nfe" versao="1.00"><idLote>1</idLote><evento versao="1.00"><infEvento Id="ID110111{chave}01"><chNFe>{chave}</chNFe><tpEvento>110111</tpEvento></infEvento></evento></envEvento>""".EncodeToZIP(),
                xmlRetorno = $"""<retEnvEvento xmlns="http://www.portalfiscal.inf.br/nfe" versao="1.00"><cStat>128</cStat><retEvento versao="1.00"><infEvento><cStat>135</cStat><chNFe>{chave}</chNFe></infEvento></retEvento></retEnvEvento>""".EncodeToZIP()
            });
            // The ids are returned so that the same rows can be reloaded after the worker runs.
            return (nota.id_nota, lote.id_lote);
        });
        // This reset is done as in the worker tests of MidJobsTests, before the worker run.
        UtilCommon.DtInicioAutorizacao = default;
        try
        {
            // RodaAsync runs a single pass of the worker.
            await client.RodaAsync<GuardaNFCeIntegradorWorker>();

            // Reloads the note, the batch, and the number of stored notes with number 901 in
            // series 1.
            var (nota, lote, notas) = await client.NaBaseAsync(async u => (await u.RetornoAutorizacoesRepository.FirstOrDefaultAsync(n => n.id_nota == idNota),
                u.LoteRepository.GetLote().First(l => l.id_lote == idLote), u.RetornoAutorizacoesRepository.GetRetornoAutorizacoes().Count(n => n.numeroNota == 901 && n.serie == 1)));
            // The note must now be cancelled and the batch flag cleared. There must still be one
            // row for 901/1, so the rebuilt documents went into the existing row rather than a new
            // one.
            Assert.Equal(((int)SituacaoNota.Cancelada, 1, false), (nota.situacao, notas, lote.CancelamentoPendente));
            // After the run, xml_enviado carries the event reply, and XmlEventoDistribuicao names
            // the key.
            Assert.Contains("<retEvento", nota.xml_enviado.DecodeToZIP());
            Assert.Contains($"<chNFe>{chave}</chNFe>", nota.XmlEventoDistribuicao.DecodeToZIP());
        }
        finally
        {
            // Config and issuer state are restored even when an assertion fails.
            await client.PostJsonAsync("/Client/UpdateConfig", configuracao.ToJsonString());
            await client.EmissorDaNuvemAsync();
        }
    }

    [Fact]
    public async Task With_the_sat_in_use_an_issuer_on_the_integrador_is_served_by_the_mfe_library()
    {
        var configuracao = await client.GetJsonAsync("/Client/GetConfig");
        // A state file beside the LIBMFE library receives the same activation code that the
        // settings below set. It is deleted in finally.
        var estadoMfe = Path.Combine(AppContext.BaseDirectory, "LIBMFE", "sat-estado.txt");
        File.WriteAllText(estadoMfe, "codigo=ativa1234\n");
        // Permite_CFe_SAT is set together with both Integrador flags.
        await client.AjustaEmissorAsync((emit, dados) => (emit.Utiliza_Integrador_Sefaz, dados.Utiliza_Integrador_Sefaz, dados.Permite_CFe_SAT) = (1, 1, 1));
        try
        {
            // These are the same SAT settings the next test uses with the DIMEP_D-SAT folder.
            // Here, with the issuer on the Integrador, LibraryPath must end in libmfe.so.
            var status = await client.ConfiguraAsync(c => (c["utilizaSAT"], c["fabricante"], c["modeloSAT"], c["codigoAtivacaoSAT"]) = (1, 0, 1, "ativa1234"));
            var consulta = await client.PostJsonAsync("/ConcentradorSat/Consultar", "{}");

            // The EEEEE code is checked both in the status returned when the settings are saved
            // and in the Consultar reply.
            Assert.Equal(("10000", "08000"), ((string)status["EEEEE"], (string)consulta["Ret_Sat"]["EEEEE"]));
            Assert.EndsWith("libmfe.so", SatDeviceDriver.LibraryPath);
        }
        finally
        {
            await client.PostJsonAsync("/Client/UpdateConfig", configuracao.ToJsonString());
            await client.EmissorDaNuvemAsync();
            // The next test loads the library its own settings name.
            SatDeviceDriver.Unload();
            // The file is removed after Unload.
            File.Delete(estadoMfe);
        }
    }

    [Fact]
    public async Task With_the_sat_in_use_the_integrador_query_reaches_this_pc_s_sat_host()
    {
        // This PC's SAT, the stand-in, set up and loaded; then its issuer is on the Integrador.
        var configuracao = await client.GetJsonAsync("/Client/GetConfig");
        // The host list is saved so that finally can write it back unchanged.
        var hosts = await client.GetJsonAsync("/Client/GetConfigHOSTsSAT");
        // This state file lies under LIBSAT/DIMEP_D-SAT, not LIBMFE, and holds the same activation
        // code as the settings.
        var estadoSat = Path.Combine(AppContext.BaseDirectory, "LIBSAT", "DIMEP_D-SAT", "sat-estado.txt");
        File.WriteAllText(estadoSat, "codigo=ativa1234\n");
        await client.AjustaEmissorAsync((_, dados) => dados.Permite_CFe_SAT = 1);
        await client.ConfiguraAsync(c => (c["utilizaSAT"], c["fabricante"], c["modeloSAT"], c["codigoAtivacaoSAT"]) = (1, 0, 1, "ativa1234"));
        // The Integrador flags are set only after the SAT settings have been saved.
        await client.AjustaEmissorAsync((emit, dados) => (emit.Utiliza_Integrador_Sefaz, dados.Utiliza_Integrador_Sefaz, dados.Permite_CFe_SAT) = (1, 1, 1));
        // This PC's concentrator where the test's Client listens, first in the host list.
        var esteHost = client.Http.BaseAddress!.ToString();
        // Client's own address is added with prioridade 0 and tempoEstabilizacao 10, ahead of the
        // saved hosts. Each saved host is re-serialized unchanged.
        await client.PostAsync("/Client/SaveConfigHOSTsSAT", $$"""[{"url":"{{esteHost}}","prioridade":0,"tempoEstabilizacao":10},{{string.Join(",", hosts.AsArray().Select(h => h.ToJsonString()))}}]""");
        try
        {
            // The query is only expected to return no cStat.
            var retorno = await client.GetJsonAsync("/Integrador/ConsultaIntegrador");

            // The host entry is re-read after the query. A non-empty nroSerieSAT on Client's own
            // entry shows that the query reached that host.
            var host = (await client.GetJsonAsync("/Client/GetConfigHOSTsSAT")).AsArray().Single(h => (string)h["url"] == esteHost);
            Assert.Null((string)retorno["cStat"]);
            Assert.False(string.IsNullOrEmpty((string)host["nroSerieSAT"]));
        }
        finally
        {
            // The host list, the config, the state file and the issuer are restored, in that
            // order.
            await client.PostAsync("/Client/SaveConfigHOSTsSAT", hosts.ToJsonString());
            await client.PostJsonAsync("/Client/UpdateConfig", configuracao.ToJsonString());
            File.Delete(estadoSat);
            await client.EmissorDaNuvemAsync();
        }
    }
}
