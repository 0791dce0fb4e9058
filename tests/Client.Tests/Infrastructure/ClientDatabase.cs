using Client.Common.Helpers;
using Client.Infrastructure;
using Client.Infrastructure.Cache;
using Client.Services;
using Client.Tools.ApplicationSettings;
using Client.Tools.ApplicationSettings.DataBase;
using Client.Tools.ApplicationSettings.Models;
using Client.Tools.IO;
using Client.VALNENEX;
using Client.VALNENEX.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using MidaZa.Domain.Models.Config;

namespace Client.Tests.Infrastructure;

/// <summary>
/// A fresh SQLite ClientDB.sqlite made by the program's own scripts (DatabaseFactory, as
/// DataBaseService does: create, then update to the last version), under the unit of work the
/// program registers.
/// </summary>
public sealed class ClientDatabase : IAsyncDisposable
{
    private readonly DataBaseOptions _opcoesAnteriores = ConfigurationAppSettings.DataBaseOptions;

    public UnitOfWork UnitOfWork { get; }

    private ClientDatabase()
    {
        File.Delete(Path.Combine(AppDirectories.DataBase, "ClientDB.sqlite"));
        ConfigurationAppSettings.DataBaseOptions = new DataBaseOptions
        {
            ProviderName = Constants.EntityFrameworkCoreSqliteProvider,
            ConnectionString = "DataSource=.\\DataBase\\ClientDB.sqlite"
        };
        UnitOfWork = new UnitOfWork(new DatabaseInfo(), new CacheInMemory(new MemoryCache(new MemoryCacheOptions()), null, 60), new ClientCoreDBContext());
    }

    public static async Task<ClientDatabase> CreateAsync()
    {
        var banco = new ClientDatabase();
        var factory = DatabaseFactory.Create(banco.UnitOfWork);
        await factory.GerarDataBaseAsync();
        await factory.AtualizaDataBaseAsync();
        return banco;
    }

    /// <summary>
    /// An issuer row as the program keeps it: the cloud's issuer data as JSON and every text
    /// column filled.
    /// </summary>
    public async Task<Emit> SalvaEmitenteAsync(string cnpj, DadosEmissor dadosEmissor)
    {
        var emit = new Emit { CNPJ = cnpj, dadosEmissor = JsonSerializerHelper.Serialize(dadosEmissor), Permite_Contingencia = 1, Permite_CFe_SAT = 0, Utiliza_Integrador_Sefaz = 0, UtilizaNovaRegraNT = 0, Estado_Utiliza_CFe_SAT = 0, AssCFe = 0, Logo_Imagem = [] };
        foreach (var propriedade in typeof(Emit).GetProperties().Where(p => p.PropertyType == typeof(string) && p.CanWrite && p.GetValue(emit) is null))
            propriedade.SetValue(emit, "");

        await UnitOfWork.EmitRepository.SalvarEmitAsync(emit);
        return emit;
    }

    public async ValueTask DisposeAsync()
    {
        var context = await UnitOfWork.GetContextAsync();
        await context.Database.CloseConnectionAsync();
        UnitOfWork.Dispose();
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        ConfigurationAppSettings.DataBaseOptions = _opcoesAnteriores;
    }
}
