extern alias nuvem;
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.HostedServices;
using Client.Infrastructure.Interfaces.Repositories;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using MidaZa.Domain.Models.Config;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;

namespace Client.Tests.Jobs;

/// <summary>
/// The job tests share one run of the program: the cloud stand-in (stubs/MidCloud) on a free
/// 127.0.0.1 port and the real Client host, pointed at it through Client's own settings
/// (Settings/appsettings.json CommunicationOptions) and set up once through POST
/// /Client/Configuracoes. The collection runs alone: it owns the settings, database and folders
/// under the test output, and puts them back as they were.
/// </summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public sealed class JobsCollection : ICollectionFixture<ClientComNuvem>
{
    public const string Name = "Jobs";
}

public sealed class ClientComNuvem : IAsyncLifetime
{
    public const string Cnpj = "11222333000181";
    public static readonly string Pasta = Path.Combine(AppContext.BaseDirectory, "Jobs");
    private static readonly string Settings = Path.Combine(AppContext.BaseDirectory, "Settings", "appsettings.json");
    private static readonly string[] Arquivos =
    [
        Path.Combine(AppContext.BaseDirectory, "Settings", "appsettings.db.json"),
        Path.Combine(AppContext.BaseDirectory, "DataBase", "ClientDB.sqlite"),
        Path.Combine(AppContext.BaseDirectory, "DataBase", "ClientDB.sqlite-shm"),
        Path.Combine(AppContext.BaseDirectory, "DataBase", "ClientDB.sqlite-wal"),
        Path.Combine(AppContext.BaseDirectory, "midcloud-chave.pem")
    ];

    private readonly WebApplicationFactory<nuvem::Program> _nuvem = new();
    private WebApplicationFactory<Program> _client;
    private string _settingsOriginal;

    /// <summary>The cloud stand-in's base address, as Client's settings name it.</summary>
    public string UrlNuvem => _nuvem.ClientOptions.BaseAddress.ToString();

    /// <summary>Calls Client's API, as a point of sale does.</summary>
    public HttpClient Http { get; private set; }

    /// <summary>The Client host's services, for a test's own data behind the checks.</summary>
    public IServiceProvider Services => _client.Services;

    /// <summary>The running Client host, for a browser's own client (cookies, SignalR).</summary>
    public WebApplicationFactory<Program> Programa => _client;

    public async Task InitializeAsync()
    {
        Limpa();
        _nuvem.UseKestrel(0);
        _nuvem.StartServer();

        _settingsOriginal = File.ReadAllText(Settings);
        var settings = JsonNode.Parse(_settingsOriginal)!;
        foreach (var url in new[] { "UrlHomologation", "UrlProduction", "UrlProductionAux" })
            settings["CommunicationOptions"]![url] = UrlNuvem;
        File.WriteAllText(Settings, settings.ToJsonString());

        // A first start: the database is not ready until this host has created it.
        ClientParameters.SetDataBaseStatus(Client.Common.Models.DataBaseStatus.NoExiste);
        // Client listens on a free loopback port, as on a shop PC, where its peers and SAT hosts reach it.
        _client = new WebApplicationFactory<Program>().WithWebHostBuilder(host => host.UseSetting("Kestrel:Endpoints:Http:Url", "http://127.0.0.1:0")
            .ConfigureServices(services => services.Configure<HostOptions>(o => o.ShutdownTimeout = TimeSpan.FromSeconds(1))));
        _client.UseKestrel();
        _client.StartServer();
        Http = _client.CreateClient();
        (await Http.GetAsync("/Client/Hc")).EnsureSuccessStatusCode();

        var setup = await PostAsync("/Client/Configuracoes", $$"""
            {"AuthConfig":{"Usuario":"loja","Senha":"segredo","Ambiente":2,"IsOnRenrilix":0},"CnpjEmissorPrincipal":"{{Cnpj}}",
             "DatabaseConfig":{"DataBaseType":0},"IntervalsConfig":{"CicloThread":60,"IntervaloBackup":30},"TipoEmissao":0,
             "PathConfig":{"CaminhoXml":"{{Path.Combine(Pasta, "xml")}}","CaminhoDanfe":"{{Path.Combine(Pasta, "danfe")}}"},"PermiteSalvarXmlDanfe":1}
            """);
        Assert.True(setup.IsSuccessStatusCode, await setup.Content.ReadAsStringAsync());

        // The first refresh of the issuers drops inactive ones, as every issuer of the stand-in
        // is; the next drop is an hour away, so the tests start after it.
        for (var i = 0; i < 60 && ClientParameters.Emissores.LastInactiveEmissorDeletionDate < DateTime.Now.AddHours(-1); i++)
            await Task.Delay(500);
    }

    public Task<HttpResponseMessage> PostAsync(string rota, string json) =>
        Http.PostAsync(rota, new StringContent(json, Encoding.UTF8, "application/json"));

    public async Task<JsonNode> PostJsonAsync(string rota, string json) =>
        JsonNode.Parse(await (await PostAsync(rota, json)).Content.ReadAsStringAsync())!;

    public async Task<JsonNode> GetJsonAsync(string rota) => JsonNode.Parse(await Http.GetStringAsync(rota))!;

    /// <summary>A scope of the running Client, to read or store through its own repositories.</summary>
    public IServiceScope Escopo() => _client.Services.CreateScope();

    /// <summary>
    /// The issuer as the cloud stand-in keeps it: fetched again through POST
    /// /Client/AtualizaEmissoresMID and stored by Client, inactive (its licence answer).
    /// </summary>
    public async Task<DadosEmissor> EmissorDaNuvemAsync()
    {
        (await Http.PostAsync("/Client/AtualizaEmissoresMID", null)).EnsureSuccessStatusCode();
        using var escopo = _client.Services.CreateScope();
        var emit = await escopo.ServiceProvider.GetRequiredService<IUnitOfWork>().EmitRepository.GetEmitByCNPJAsync(Cnpj);
        return JsonSerializerHelper.Deserialize<DadosEmissor>(emit.dadosEmissor);
    }

    /// <summary>
    /// The test's own issuer data behind the licence check: the stand-in's record, made active
    /// with the registry data a note needs (and what <paramref name="ajuste"/> sets), stored where
    /// Client keeps it (the issuer's row and the in-memory cache).
    /// </summary>
    public async Task AtivaEmissorAsync(Action<DadosEmissor> ajuste = null)
    {
        var dados = await EmissorDaNuvemAsync();
        dados.Inativo = 0;
        dados.MotivoInativacao = null;
        foreach (var produto in dados.Emissor_Situacao_ProdutosList)
            produto.Ativo = 1;
        (dados.Logradouro, dados.Numero, dados.Bairro, dados.Cep, dados.InscrEstadual, dados.IdCadastroEmissor) =
            ("RUA A", "10", "CENTRO", "01001000", "111111111111", 1);
        ajuste?.Invoke(dados);

        using var escopo = _client.Services.CreateScope();
        var emitRepository = escopo.ServiceProvider.GetRequiredService<IUnitOfWork>().EmitRepository;
        var emit = await emitRepository.GetEmitByCNPJAsync(Cnpj);
        emit.dadosEmissor = JsonSerializerHelper.Serialize(dados);
        await emitRepository.UpdateEmissorAsync(emit);
        await escopo.ServiceProvider.GetRequiredService<ICacheInMemory>().GenerateDadosEmissorAsync(dados, false, 900, false);
    }

    /// <summary>
    /// A test's own step on Client's database, through its unit of work.
    /// </summary>
    public async Task<T> NaBaseAsync<T>(Func<IUnitOfWork, Task<T>> passo)
    {
        using var escopo = _client.Services.CreateScope();
        return await passo(escopo.ServiceProvider.GetRequiredService<IUnitOfWork>());
    }

    /// <summary>One run of one of Client's own workers, in a scope of its own as its recurrence runs it.</summary>
    public async Task RodaAsync<T>() where T : BackgroundRecurrentWorker
    {
        using var escopo = _client.Services.CreateScope();
        var worker = ActivatorUtilities.CreateInstance<T>(escopo.ServiceProvider);
        typeof(BackgroundRecurrentWorker).GetField("_unitOfWork", BindingFlags.NonPublic | BindingFlags.Instance)!
            .SetValue(worker, escopo.ServiceProvider.GetRequiredService<IUnitOfWork>());
        await (Task)typeof(T).GetMethod("ExecuteRecurrenceAsync", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(worker, [CancellationToken.None])!;
    }

    public async Task DisposeAsync()
    {
        Http?.Dispose();
        if (_client is not null)
            await _client.DisposeAsync();
        await _nuvem.DisposeAsync();
        if (_settingsOriginal is not null)
            File.WriteAllText(Settings, _settingsOriginal);
        Limpa();
        // The next host of this test run starts first-time too.
        ClientParameters.SetDataBaseStatus(Client.Common.Models.DataBaseStatus.NoExiste);
    }

    private static void Limpa()
    {
        SqliteConnection.ClearAllPools();
        foreach (var arquivo in Arquivos.Where(File.Exists))
            File.Delete(arquivo);
        if (Directory.Exists(Pasta))
            Directory.Delete(Pasta, true);
    }
}
