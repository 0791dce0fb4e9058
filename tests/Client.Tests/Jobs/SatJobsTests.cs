/*
 * Tests for the SAT endpoints, each driven over HTTP through the shared ClientComNuvem fixture of
 * the jobs collection. The concentrator class saves the device state file and the current
 * settings, turns SAT on with a queue of one, runs each test against /ConcentradorSat, and then
 * restores the settings and deletes the file. The snapshot in InitializeAsync has to be taken
 * before ConfiguraAsync changes the settings, or DisposeAsync would restore the changed ones. The
 * static class holds the extension helpers that change the issuer record and the settings.
 */
using Client.Common.Helpers;
using Client.HostedServices;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Services;
using Client.VALNENEX;
using Microsoft.Extensions.DependencyInjection;
using MidaZa.Domain.Models.Config;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Client.Tests.Jobs;

/// <summary>
/// CF-e SAT issuing and device admin (/Sat, /CFe): every action answers the CF-e start-date
/// gate, as the code has it.
/// </summary>
[Collection(JobsCollection.Name)]
public sealed class SatJobsTests(ClientComNuvem client)
{
    [Fact]
    public async Task A_sat_action_answers_the_cfe_start_date_gate()
    {
        var retorno = await client.GetJsonAsync($"/Sat/Ativar?tipoCertificado=1&cnpj={ClientComNuvem.Cnpj}&uf=35");

        // Code and message are compared as one tuple, so a failure shows both values side by side.
        Assert.Equal(("04099", "Não é possível emitir CF-e. Data de início 01/01/2026."), ((string)retorno["EEEEE"], (string)retorno["mensagem"]));
    }
}

/// <summary>
/// The SAT concentrator (/ConcentradorSat): this PC serves its SAT device, the stand-in
/// library (stubs/sat), to peer PDVs, and its check-in worker reports the device's status to the
/// cloud. The test's own data goes behind the checks: the issuer may
/// issue CF-e, the settings name the stand-in's maker and model and the activation code the
/// device was activated with, and a queue of one.
/// </summary>
[Collection(JobsCollection.Name)]
public sealed class ConcentradorSatJobsTests(ClientComNuvem client) : IAsyncLifetime
{
    /// <summary>
    /// The same code goes into the device state file and into the codigoAtivacaoSAT setting, so the
    /// two must stay equal.
    /// </summary>
    private const string CodigoAtivacao = "ativa1234";
    /// <summary>
    /// The file is written in InitializeAsync and deleted in DisposeAsync, which means each test
    /// starts with an activated device.
    /// </summary>
    private static readonly string EstadoSat = Path.Combine(AppContext.BaseDirectory, "LIBSAT", "DIMEP_D-SAT", "sat-estado.txt");

    /// <summary>
    /// Two items at 6.17 give the 12.34 that the sale and cancellation tests expect as
    /// ValorTotalCFe, even though the total element is empty.
    /// </summary>
    private const string VendaSat = """
        <CFe><infCFe versaoDadosEnt="0.08"><ide><CNPJ>16716114000172</CNPJ><signAC>AC DO TESTE</signAC><numeroCaixa>001</numeroCaixa></ide>
        <emit><CNPJ>11222333000181</CNPJ><IE>111111111111</IE><indRatISSQN>N</indRatISSQN></emit><dest/>
        <det nItem="1"><prod><cProd>1</cProd><xProd>PAO FRANCES</xProd><NCM>19059090</NCM><CFOP>5102</CFOP><uCom>UN</uCom><qCom>2.0000</qCom><vUnCom>6.17</vUnCom><indRegra>A</indRegra></prod>
        <imposto><ICMS><ICMSSN102><Orig>0</Orig><CSOSN>102</CSOSN></ICMSSN102></ICMS></imposto></det>
        <total/><pgto><MP><cMP>01</cMP><vMP>20.00</vMP></MP></pgto></infCFe></CFe>
        """;

    private JsonNode _configuracao;

    public async Task InitializeAsync()
    {
        // The device, activated with this PC's code: a call without that code is refused.
        File.WriteAllText(EstadoSat, $"codigo={CodigoAtivacao}\n");
        await client.AjustaEmissorAsync((_, dados) => dados.Permite_CFe_SAT = 1);
        // This snapshot is what DisposeAsync posts back, so it must be read before the SAT
        // settings are changed below.
        _configuracao = await client.GetJsonAsync("/Client/GetConfig");
        // Tuple deconstruction writes all five settings in one statement; maximoFilaSAT = 1 is the
        // queue that the full-queue test fills.
        var status = await client.ConfiguraAsync(c => (c["utilizaSAT"], c["fabricante"], c["modeloSAT"], c["codigoAtivacaoSAT"], c["maximoFilaSAT"]) = (1, 0, 1, CodigoAtivacao, 1));
        // Setup stops here if the settings update is not answered with 10000.
        Assert.Equal("10000", (string)status["EEEEE"]);
    }

    public async Task DisposeAsync()
    {
        await client.PostJsonAsync("/Client/UpdateConfig", _configuracao.ToJsonString());
        // Deleting the file leaves the next run with no activation state.
        File.Delete(EstadoSat);
    }

    /// <summary>
    /// The anonymous objects are serialized with their property names exactly as written, casing
    /// included.
    /// </summary>
    private Task<JsonNode> PostAsync(string metodo, object pedido) =>
        client.PostJsonAsync($"/ConcentradorSat/{metodo}", JsonSerializer.Serialize(pedido));

    [Fact]
    public async Task A_peer_s_sale_is_issued_found_again_and_cancelled_on_this_pc_s_device()
    {
        var venda = await PostAsync("EnviarDadosVenda", new
        {
            DadosVenda = new { CNPJ = ClientComNuvem.Cnpj },
            Json = new { API = "Autoriza_NFCe", protocolo = "PDV2-1", jsonRecebido = "{}", xmlSAT = VendaSat }
        });
        // The 44-character key is reused below, with the CFe prefix, in the lookups and in chCanc.
        var chave = (string)venda["ret_padrao"]["chNFe"];
        Assert.Equal((0, "06000", 44, "12.34"), ((int)venda["codRetorno"], (string)venda["ret_padrao"]["cStat"], chave.Length, (string)venda["ret_padrao"]["ValorTotalCFe"]));

        var historico = await PostAsync("ConsultaJSON", new { Protocolo = "PDV2-1" });
        // The lookup by protocol PDV2-1 finds the sale sent above, so the protocol must match the
        // one used there.
        Assert.Equal(("C", "CFe" + chave), ((string)historico["retJSON"]["status"], (string)historico["retJSON"]["chave_autorizacao"]));

        // The session number comes back as a string and is parsed because the request takes a
        // number.
        var sessao = await PostAsync("ConsultarNumeroSessao", new { NumeroSessao = int.Parse((string)venda["ret_padrao"]["NumeroSessao"]) });
        Assert.Equal(("06000", "CFe" + chave), ((string)sessao["Ret_Sat"]["EEEEE"], (string)sessao["Ret_Sat"]["chaveConsulta"]));

        var cancelamento = await PostAsync("CancelarUltimaVenda", new
        {
            DadosCancelamento = new { ChNFe = chave },
            Json = new { API = "Cancela_NFCe", protocolo = "PDV2-2", jsonRecebido = "{}",
                xmlSAT = $"""<CFeCanc><infCFe chCanc="CFe{chave}"><dest/><ide><CNPJ>16716114000172</CNPJ><signAC>AC DO TESTE</signAC><numeroCaixa>001</numeroCaixa></ide><emit/><total/></infCFe></CFeCanc>""" }
        });
        // The cancellation answers with the total of the sale it cancels.
        Assert.Equal(("07000", "12.34"), ((string)cancelamento["ret_padrao"]["cStat"], (string)cancelamento["ret_padrao"]["ValorTotalCFe"]));
    }

    [Fact]
    public async Task A_peer_queries_the_device_and_runs_its_end_to_end_test_with_this_pc_s_code()
    {
        var status = await PostAsync("ConsultarStatus", new { });
        Assert.Equal("10000", (string)status["Ret_Sat"]["EEEEE"]);
        var hosts = (await client.GetJsonAsync("/Client/GetConfigHOSTsSAT")).AsArray();
        // The serial number from the status call must be the first host entry, so it is checked
        // after ConsultarStatus.
        Assert.Equal((string)status["Ret_Sat"]["NSERIE"], (string)hosts[0]["nroSerieSAT"]);

        Assert.Equal("08000", (string)(await PostAsync("Consultar", new { }))["Ret_Sat"]["EEEEE"]);

        var teste = await PostAsync("TesteFimAFim", new { dadosVenda = VendaSat });
        Assert.Equal("09000", (string)teste["ret_padrao"]["cStat"]);
    }

    [Fact]
    public async Task After_a_sale_the_check_in_worker_reports_the_device_s_status_to_the_cloud()
    {
        await PostAsync("EnviarDadosVenda", new { DadosVenda = new { CNPJ = ClientComNuvem.Cnpj }, Json = new { xmlSAT = VendaSat } });
        // This static field is shared by every test in the process; it is reset to default before
        // the worker runs.
        UtilCommon.DtInicioAutorizacao = default;

        // The worker runs once through the fixture; its report is read from the communication
        // history.
        await client.RodaAsync<NotasEnviadasSefazWorker>();

        var historico = await client.GetJsonAsync("/Client/GetUltimaComunicacaoHist");
        Assert.StartsWith("Status do SAT", (string)historico["erro"]);
    }

    [Fact]
    public async Task A_full_queue_refuses_a_peer_before_the_device_is_called()
    {
        // The entry is built from the current time to the second plus a fixed suffix; with a queue
        // of one, this single entry fills the queue.
        var pedido = $"{DateTime.Now:dd/MM/yyyy HH:mm:ss}-30-teste";
        FilaRequisicaoSat.EntrarNaFila(pedido);
        try
        {
            var venda = await PostAsync("EnviarDadosVenda", new { DadosVenda = new { CNPJ = ClientComNuvem.Cnpj }, Json = new { xmlSAT = VendaSat } });

            Assert.Equal(2, (int)venda["codRetorno"]);
        }
        finally
        {
            // Leaving the queue in finally frees it even when the assertion fails, so later tests
            // are not refused.
            FilaRequisicaoSat.SairDaFila(pedido);
        }
    }
}

/// <summary>The SAT and Integrador job tests' own data and settings.</summary>
internal static class ConfiguracaoDoTeste
{
    /// <summary>
    /// The test's own issuer data behind the licence check: the active issuer of
    /// AtivaEmissorAsync, its row and record changed by ajusta.
    /// </summary>
    public static async Task AjustaEmissorAsync(this ClientComNuvem client, Action<Emit, DadosEmissor> ajusta)
    {
        // The issuer is activated first so that the row looked up below exists.
        await client.AtivaEmissorAsync();
        // A new scope resolves the scoped IUnitOfWork outside any request.
        using var escopo = client.Services.CreateScope();
        var emitRepository = escopo.ServiceProvider.GetRequiredService<IUnitOfWork>().EmitRepository;
        var emit = await emitRepository.GetEmitByCNPJAsync(ClientComNuvem.Cnpj);
        var dados = JsonSerializerHelper.Deserialize<DadosEmissor>(emit.dadosEmissor);
        ajusta(emit, dados);
        // dadosEmissor is written after ajusta runs, so a direct change to emit.dadosEmissor
        // inside ajusta is overwritten, while other emit fields are saved as changed.
        emit.dadosEmissor = JsonSerializerHelper.Serialize(dados);
        await emitRepository.UpdateEmissorAsync(emit);
    }

    /// <summary>Client's settings changed as its settings screen does: read, changed, saved.</summary>
    public static async Task<JsonNode> ConfiguraAsync(this ClientComNuvem client, Action<JsonNode> ajusta)
    {
        var configuracao = await client.GetJsonAsync("/Client/GetConfig");
        ajusta(configuracao);
        // The update response is returned so callers can check its EEEEE code.
        return await client.PostJsonAsync("/Client/UpdateConfig", configuracao.ToJsonString());
    }
}
