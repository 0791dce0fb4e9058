using Client.Tests.Tools;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using System.Net;

namespace Client.Tests.App;

/// <summary>
/// The real start (Program) on a first run: the database settings and the SQLite database are
/// created by the hosted services, the status screen is served and the health check answers once
/// the database is ready. The files the program writes under the test output are removed.
/// </summary>
[Collection(SettingsFilesCollection.Name)]
public sealed class HostStartTests : IDisposable
{
    private static readonly string DataBaseSettings = Path.Combine(AppContext.BaseDirectory, "Settings", "appsettings.db.json");
    private static readonly string DataBase = Path.Combine(AppContext.BaseDirectory, "DataBase", "ClientDB.sqlite");

    public HostStartTests() => Dispose();

    [Fact]
    public async Task A_first_start_creates_the_database_shows_the_status_screen_and_answers_the_health_check()
    {
        await using var factory = new WebApplicationFactory<Program>().WithWebHostBuilder(host =>
            host.ConfigureServices(services => services.Configure<HostOptions>(o => o.ShutdownTimeout = TimeSpan.FromSeconds(1))));
        var client = factory.CreateClient();

        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/Client/Hc")).StatusCode);

        // After the health check the container's services still serve the status screen.
        var status = await client.GetStringAsync("/");
        Assert.Contains("/initialization-progress", status);
        Assert.Contains("/initializationProgress", status);
        Assert.True(ClientParameters.DataBaseIsReady);
        Assert.True(File.Exists(DataBaseSettings));
        Assert.True(new FileInfo(DataBase).Length > 0);
    }

    public void Dispose()
    {
        SqliteConnection.ClearAllPools();
        foreach (var file in new[] { DataBaseSettings, DataBase, DataBase + "-shm", DataBase + "-wal" }.Where(File.Exists))
            File.Delete(file);
    }
}
