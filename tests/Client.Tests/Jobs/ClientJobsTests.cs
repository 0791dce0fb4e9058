/*
 * Runs Client's administration routes against the shared Jobs fixture, one HTTP call after another
 * through client.Http, and checks both what Client answers and what it then stores. Every test
 * works on the same host, database and settings, so the order xUnit picks can leave data from one
 * test behind for the next. Tests that turn on a SAT setting or change the PDV's makers put them
 * back in a finally block. Tests that read issuer data first call EmissorDaNuvemAsync, so the
 * issuer row exists whatever ran before.
 */
using System.Text.Json.Nodes;

namespace Client.Tests.Jobs;

/// <summary>
/// Client's administration: the first-time setup the fixture ran (POST /Client/Configuracoes)
/// signed in to the cloud stand-in and left Client on the URL of its own settings; the settings
/// screen's round trip, with the SAT stand-in library; the PDV's makers; offline mode and the
/// cloud's registration check; the cloud URLs and SAT hosts; the lookups and local helpers.
/// </summary>
[Collection(JobsCollection.Name)]
public sealed class ClientJobsTests(ClientComNuvem client)
{
    /// <summary>
    /// InitializeAsync wrote the fixture's cloud address into all three URLs of Client's settings
    /// before the first setup, so every stored communication must carry that address. NotEmpty
    /// comes first because Assert.All passes on an empty list.
    /// </summary>
    [Fact]
    public async Task First_time_setup_leaves_the_cloud_url_of_client_s_own_settings()
    {
        var comunicacoes = (await client.GetJsonAsync("/Client/GetComunicacoes")).AsArray();

        Assert.NotEmpty(comunicacoes);
        Assert.All(comunicacoes, comunicacao => Assert.Equal(client.UrlNuvem, (string)comunicacao["URL"]));
    }

    [Fact]
    public async Task The_settings_are_saved_and_a_sat_setting_queries_the_device_and_stores_its_version_and_serial()
    {
        // The issuer is made active with SAT allowed before anything is saved, so the SAT part of
        // the second update is not turned away by the issuer's data.
        await client.AtivaEmissorAsync(dados => dados.Permite_CFe_SAT = 1);
        var config = (await client.GetJsonAsync("/Client/GetConfig")).AsObject();
        // The backup folder sits under the fixture's Jobs folder, which Limpa deletes at the start
        // and end of the run. Directory.Exists below therefore only passes on a folder this update
        // created.
        var backup = Path.Combine(ClientComNuvem.Pasta, "backup");
        (config["pathBackup"], config["IdentificacaoPdv"]) = (backup, "CAIXA 7");

        // The whole config read from GetConfig is posted back with only two fields changed, so
        // every other setting is saved as it was.
        var nfce = await client.PostJsonAsync("/Client/UpdateConfig", config.ToJsonString());
        var salva = await client.GetJsonAsync("/Client/GetConfig");
        Assert.Equal("08000", (string)nfce["EEEEE"]);
        Assert.Equal(("CAIXA 7", backup), ((string)salva["IdentificacaoPdv"], (string)salva["pathBackup"]));
        Assert.True(Directory.Exists(backup));

        (config["utilizaSAT"], config["fabricante"], config["modeloSAT"]) = (1, 0, 1);
        // Turning utilizaSAT on with maker 0 and model 1 makes the update query the device through
        // the SAT library loaded for the tests. The finally block turns it off again even when an
        // assertion fails, so the later tests run without SAT.
        try
        {
            var sat = await client.PostJsonAsync("/Client/UpdateConfig", config.ToJsonString());
            // Maker 0 must list exactly one model; Single fails on none or on more. Its Versao_SAT
            // must equal the VER_SB that the update reported from the device.
            var modelo = (await client.GetJsonAsync("/Client/ModelosSAT_Disponiveis?idFabricante=0")).AsArray().Single();
            var hosts = (await client.GetJsonAsync("/Client/GetConfigHOSTsSAT")).AsArray();

            Assert.Equal("10000", (string)sat["EEEEE"]);
            Assert.Equal(((string)sat["VER_SB"], "D-SAT"), ((string)modelo["Versao_SAT"], (string)modelo["Nome_Modelo"]));
            // The local SAT host must now carry the serial number (NSERIE) that the update read
            // from the device.
            Assert.Contains(hosts, h => ((string)h["url"]).Contains("localhost") && (string)h["nroSerieSAT"] == (string)sat["NSERIE"]);
        }
        finally
        {
            config["utilizaSAT"] = 0;
            await client.PostJsonAsync("/Client/UpdateConfig", config.ToJsonString());
        }
    }

    [Fact]
    public async Task A_setup_asking_for_the_sat_emission_type_is_refused_and_leaves_the_settings_as_they_were()
    {
        // The config is read before and after the refused setup and compared as whole JSON text,
        // so any field the refused call wrote would show up.
        var antes = await client.GetJsonAsync("/Client/GetConfig");

        // This body differs from the fixture's setup in TipoEmissao 1, a SatConfig and other
        // paths. The refusal is read from the StatusCode field of the body, not from the HTTP
        // status.
        var recusa = await client.PostAsync("/Client/Configuracoes", $$"""
            {"AuthConfig":{"Usuario":"loja","Senha":"segredo","Ambiente":2,"IsOnRenrilix":0},"CnpjEmissorPrincipal":"{{ClientComNuvem.Cnpj}}",
             "DatabaseConfig":{"DataBaseType":0},"IntervalsConfig":{"CicloThread":60,"IntervaloBackup":30},"TipoEmissao":1,
             "SatConfig":{"Fabricante":3,"ModeloSat":9,"TempoTimeoutSat":30,"CodigoAtivacaoSat":"87654321"},
             "PathConfig":{"CaminhoXml":"{{Path.Combine(ClientComNuvem.Pasta, "outro")}}","CaminhoDanfe":"{{Path.Combine(ClientComNuvem.Pasta, "outro")}}"},"PermiteSalvarXmlDanfe":1}
            """);
        var depois = await client.GetJsonAsync("/Client/GetConfig");

        Assert.Equal(400, (int)JsonNode.Parse(await recusa.Content.ReadAsStringAsync())!["StatusCode"]);
        Assert.Equal(antes.ToJsonString(), depois.ToJsonString());
    }

    [Fact]
    public async Task The_pdv_names_the_authorized_sat_makers()
    {
        await client.EmissorDaNuvemAsync();
        // Id 90 is left out of the earlier list. The check below then expects it listed after only
        // 0 and 3 were posted, so the route adds 90 on its own, and the finally block restores the
        // earlier makers without it.
        var antes = (await client.GetJsonAsync("/Client/Fabricantes_Disponiveis")).AsArray()
            .Select(f => (int)f["Id_fabricante"]).Where(id => id != 90).ToList();
        try
        {
            var escolha = await client.PostJsonAsync("/Client/Configuracoes_PDV", """{"Fabricantes_AutorizadosList":[{"Fabricante":0},{"Fabricante":3}]}""");
            var disponiveis = (await client.GetJsonAsync("/Client/Fabricantes_Disponiveis")).AsArray().Select(f => (int)f["Id_fabricante"]);
            // An unknown maker id is answered in the JSON body, which PostJsonAsync parses
            // whatever the HTTP status.
            var invalido = await client.PostJsonAsync("/Client/Configuracoes_PDV", """{"Fabricantes_AutorizadosList":[{"Fabricante":77}]}""");

            Assert.Equal("08000", (string)escolha["EEEEE"]);
            Assert.Equal([0, 3, 90], disponiveis.Order());
            Assert.Equal(("08099", "Fabricante inválido 77"), ((string)invalido["EEEEE"], (string)invalido["mensagem"]));
        }
        finally
        {
            // The makers read at the start are posted back as an array of objects, each holding
            // one Fabricante id.
            await client.PostJsonAsync("/Client/Configuracoes_PDV",
                new JsonObject { ["Fabricantes_AutorizadosList"] = new JsonArray(antes.Select(id => (JsonNode)new JsonObject { ["Fabricante"] = id }).ToArray()) }.ToJsonString());
        }
    }

    [Fact]
    public async Task Offline_mode_set_by_hand_is_cleared_by_the_cloud_s_registration_check()
    {
        await client.EmissorDaNuvemAsync();

        // The route answers the plain text true. GetConfig must then show modoOffline 1 before the
        // check clears it.
        Assert.Equal("true", await (await client.Http.PostAsync("/Client/SetContingenciaOffLine?modooffline=true", null)).Content.ReadAsStringAsync());
        Assert.Equal(1, (int)(await client.GetJsonAsync("/Client/GetConfig"))["modoOffline"]);

        // CheckClient with an empty body must answer a single product entry and set modoOffline
        // back to 0. It also writes a history row, which must be the last communication and appear
        // in the day's list.
        var verificacao = (await client.PostJsonAsync("/Client/CheckClient", "")).AsArray().Single();
        var historico = await client.GetJsonAsync("/Client/GetUltimaComunicacaoHist");
        var historicoDoDia = (await client.GetJsonAsync("/Client/GetComunicacoesHist")).AsArray();

        Assert.Equal((4, 1), ((int)verificacao["IdProduto"], (int)verificacao["LxSituacaoServico"]));
        Assert.Equal(0, (int)(await client.GetJsonAsync("/Client/GetConfig"))["modoOffline"]);
        Assert.Equal(("Cadastro Client", 1), ((string)historico["tipoComunicacao"], (int)historico["sucesso"]));
        Assert.Contains(historicoDoDia, h => (int)h["Id_comunicacoesHist"] == (int)historico["Id_comunicacoesHist"]);
    }

    [Fact]
    public async Task A_cloud_url_saved_again_drops_its_duplicates_and_hides_the_token()
    {
        // A row posted without an id adds a second communication with the same URL. Posting the
        // returned row back must leave only that row, so the save drops the older row with the
        // same address.
        var nova = await client.PostJsonAsync("/Client/SaveComunicacao", $$"""{"URL":"{{client.UrlNuvem}}","Em_Uso":1,"ordem":0}""");
        Assert.Equal(2, (await client.GetJsonAsync("/Client/GetComunicacoes")).AsArray().Count);

        var salva = await client.PostJsonAsync("/Client/SaveComunicacao", nova.ToJsonString());
        var comunicacoes = (await client.GetJsonAsync("/Client/GetComunicacoes")).AsArray();
        var ultima = await client.GetJsonAsync("/Client/GetComunicacaoMID");

        Assert.Equal((int)nova["Id_comunicacoes"], (int)comunicacoes.Single()["Id_comunicacoes"]);
        Assert.Equal(((int)nova["Id_comunicacoes"], client.UrlNuvem), ((int)ultima["Id_comunicacoes"], (string)ultima["URL"]));
        // Assert.Null passes both when token_autenticacao is missing and when it is JSON null,
        // because the JsonNode indexer returns null for an absent key.
        Assert.All([salva, ultima, comunicacoes.Single()], c => Assert.Null(c["token_autenticacao"]));
    }

    [Fact]
    public async Task Sat_hosts_are_added_and_removed_by_the_list_saved()
    {
        // Single requires that exactly one SAT host, the local one, exists when the test starts.
        var local = (await client.GetJsonAsync("/Client/GetConfigHOSTsSAT")).AsArray().Single().AsObject();
        var outro = """{"url":"http://127.0.0.1:18089/","prioridade":2,"tempoEstabilizacao":10}""";

        // Saving answers an empty body. The list with a second host at port 18089 adds that host
        // after the local one; saving the local host alone then removes it, and the local host
        // keeps its id.
        Assert.Equal("", await (await client.PostAsync("/Client/SaveConfigHOSTsSAT", $"[{local.ToJsonString()},{outro}]")).Content.ReadAsStringAsync());
        var dois = (await client.GetJsonAsync("/Client/GetConfigHOSTsSAT")).AsArray();
        await client.PostAsync("/Client/SaveConfigHOSTsSAT", $"[{local.ToJsonString()}]");
        var um = (await client.GetJsonAsync("/Client/GetConfigHOSTsSAT")).AsArray();

        Assert.Equal([(string)local["url"], "http://127.0.0.1:18089/"], dois.Select(h => (string)h["url"]));
        Assert.Equal((int)local["ID_hostComunicacaoSAT"], (int)um.Single()["ID_hostComunicacaoSAT"]);
    }

    [Fact]
    public async Task The_issuer_and_pending_lists_answer_from_the_database()
    {
        await client.EmissorDaNuvemAsync();

        var emissor = await client.GetJsonAsync("/Client/GetEmissorCNPJ");
        var emissores = (await client.GetJsonAsync("/Client/GetEmissores")).AsArray();
        // The four pending lists are only checked to be JSON arrays, so an empty array passes too.
        var pendentes = new[]
        {
            await client.GetJsonAsync("/Client/GetContingenciaOff"),
            await client.PostJsonAsync("/Client/GetContingenciaOffFiltros", $$"""{"Cnpj":"{{ClientComNuvem.Cnpj}}"}"""),
            await client.PostJsonAsync("/Client/GetContingenciaOffSAT", ""),
            await client.PostJsonAsync("/Client/GetGuardaNFCeIntegrador", "")
        };

        Assert.Equal(ClientComNuvem.Cnpj, (string)emissor["CNPJ"]);
        // emissores[0] must be the fixture's issuer, so a second issuer listed first would fail
        // this check.
        Assert.Equal(ClientComNuvem.Cnpj, (string)emissores[0]["CNPJ"]);
        Assert.All(pendentes, lista => Assert.IsType<JsonArray>(lista));
    }

    [Fact]
    public async Task Words_are_encrypted_and_decrypted_and_a_test_marker_file_names_the_test_environment()
    {
        // Encode answers the ciphertext as plain text. Further down it is posted back as the
        // Palavra value to Decode, which must give the word back.
        var cifrada = await (await client.PostAsync("/Client/Encode", """{"Palavra":"segredo"}""")).Content.ReadAsStringAsync();
        // The empty jobs.teste file under the base directory turns the answer to SIM. The answer
        // without the file is read first, and finally deletes the file so later tests see it
        // absent.
        var marcador = Path.Combine(AppContext.BaseDirectory, "jobs.teste");
        var semMarcador = await client.Http.GetStringAsync("/Client/Verifica_Ambiente_Testes");
        File.WriteAllText(marcador, "");
        try
        {
            Assert.Equal("SIM", await client.Http.GetStringAsync("/Client/Verifica_Ambiente_Testes"));
        }
        finally
        {
            File.Delete(marcador);
        }

        Assert.NotEqual("segredo", cifrada);
        Assert.Equal("segredo", await (await client.PostAsync("/Client/Decode", $$"""{"Palavra":"{{cifrada}}"}""")).Content.ReadAsStringAsync());
        Assert.NotEqual("SIM", semMarcador);
    }
}
