/*
 * Gives each test its own SQLite file, named with a GUID, by replacing the static DataBaseOptions
 * before the context is built. EnsureCreated then makes the schema. Dispose drops the database,
 * disposes the context and puts the old options back. The repositories come from UnitOfWork over
 * that one context.
 */
using Client.Tests.Tools;
using Client.Tools.ApplicationSettings;
using Client.Tools.ApplicationSettings.DataBase;
using Client.Tools.ApplicationSettings.Models;
using Client.Tools.IO;
using Client.VALNENEX.Context;
using Client.VALNENEX.DataBaseRepository;
using Client.VALNENEX.Domains;

namespace Client.Tests.ValnenexData;

/// <summary>
/// The repository base over a SQLite file that ClientCoreDBContext opens from DataBaseOptions, as
/// the program sets it; shares the settings collection, since the context also reads the settings file.
/// </summary>
[Collection(SettingsFilesCollection.Name)]
public sealed class RepositoryTests : IDisposable
{
    /// <summary>
    /// A fresh name per instance keeps tests and runs from sharing a database file.
    /// </summary>
    private readonly string _arquivo = $"repositorio-{Guid.NewGuid():N}.sqlite";
    /// <summary>
    /// Captured before the constructor replaces it, so Dispose can restore it.
    /// </summary>
    private readonly DataBaseOptions _opcoesAnteriores = ConfigurationAppSettings.DataBaseOptions;
    private readonly ClientCoreDBContext _context;

    public RepositoryTests()
    {
        // SQLite won't create a missing directory, so the DataBase folder named in the connection
        // string is made first.
        Directory.CreateDirectory(Path.Combine(AppDirectories.WorkingDirectory, "DataBase"));
        ConfigurationAppSettings.DataBaseOptions = new DataBaseOptions
        {
            ProviderName = Constants.EntityFrameworkCoreSqliteProvider,
            ConnectionString = $"DataSource=.\\DataBase\\{_arquivo}"
        };
        // The options must be set before this line, since the context takes its provider and
        // connection string from them.
        _context = new ClientCoreDBContext();
        _context.Database.EnsureCreated();
    }

    /// <summary>
    /// Every field is filled so the insert passes whatever the schema requires.
    /// </summary>
    private static ConciliacaoPendente Conciliacao(string protocolo) => new()
    {
        Cnpj = "12345678000195",
        Protocolo = protocolo,
        DadosConciliacaoFinanceira = "{}",
        Retorno = "",
        Data = new DateTime(2025, 1, 10),
        DataLimite = new DateTime(2025, 1, 11),
        LxStatus = 0,
        TipoConciliacao = 1
    };

    [Fact]
    public async Task Rows_are_added_found_updated_and_deleted()
    {
        var repositorio = new UnitOfWork(_context).GetRepository<ConciliacaoPendente>();

        var primeira = await repositorio.AddAsync(Conciliacao("P1"));
        await repositorio.AddAsync(Conciliacao("P2"));
        // AddAsync returns the entity with the key the database generated.
        Assert.True(primeira.IdConciliacaoPendente > 0);

        primeira.LxStatus = 3;
        await repositorio.UpdateAsync(primeira);
        Assert.Equal(3, (await repositorio.FirstOrDefaultAsync(c => c.Protocolo == "P1")).LxStatus);
        // After P1 moves to status 3, only P2 still has status 0.
        Assert.Single(await repositorio.SearchListAsync(c => c.LxStatus == 0));

        // Values go to the database as parameters, both in the raw and in the interpolated form.
        Assert.Single(await repositorio.FromSqlAsync("SELECT * FROM ConciliacaoPendente WHERE Protocolo = {0}", "P2"));
        // Both rows share the CNPJ, so two rows are affected.
        Assert.Equal(2, await repositorio.ExecuteSqlInterpolatedAsync($"UPDATE ConciliacaoPendente SET LxStatus = {5} WHERE Cnpj = {"12345678000195"}"));

        await repositorio.DeleteAsync(c => c.Protocolo == "P2");
        // Deleting by key returns the removed row, which still carries its values.
        var apagada = await repositorio.DeleteAsync(primeira.IdConciliacaoPendente);

        Assert.Equal("P1", apagada.Protocolo);
        Assert.Empty(await repositorio.GetAllAsync());
    }

    [Fact]
    public async Task The_context_keeps_the_certificate_entity_the_repositories_use()
    {
        var repositorio = new UnitOfWork(_context).GetRepository<Certificado>();

        await repositorio.AddAsync(new Certificado { CNPJRaiz = "12345678", NumeroSerie = "01AB", Conteudo = "c", Senha = "s" });

        Assert.Equal("01AB", (await repositorio.FirstOrDefaultAsync(c => c.CNPJRaiz == "12345678")).NumeroSerie);
    }

    public void Dispose()
    {
        // The file is deleted through the open context before the context is disposed.
        _context.Database.EnsureDeleted();
        _context.Dispose();
        ConfigurationAppSettings.DataBaseOptions = _opcoesAnteriores;
    }
}
