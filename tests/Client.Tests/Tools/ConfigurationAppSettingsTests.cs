/*
 * Exercises the static ConfigurationAppSettings against real files in the Settings folder under
 * the test output. Each test instance saves whatever those files held and writes a known
 * appsettings.json. It deletes the database file and then calls Load. Dispose writes the saved
 * contents back. The state is static and the files are shared, so every class that touches them
 * joins one collection with parallel runs turned off.
 */
using Client.Tools.ApplicationSettings;
using Client.Tools.ApplicationSettings.DataBase;
using Client.Tools.ApplicationSettings.Models;
using Client.Tools.IO;

namespace Client.Tests.Tools;

/// <summary>
/// Tests that write the Settings files run alone.
/// </summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public class SettingsFilesCollection
{
    /// <summary>
    /// RepositoryTests joins this collection by the same name, so it never runs beside these tests.
    /// </summary>
    public const string Name = "Settings files";
}

/// <summary>
/// Writes Settings/appsettings.json and Settings/appsettings.db.json under the test output and puts
/// back whatever was there.
/// </summary>
[Collection(SettingsFilesCollection.Name)]
public sealed class ConfigurationAppSettingsTests : IDisposable
{
    /// <summary>
    /// The three URLs differ only in port, so an assertion shows exactly which one was read.
    /// </summary>
    private const string AppSettings = """
        {
          "Environment": "Producao",
          "CommunicationOptions": {
            "ApplicationId": "app-1",
            "UrlHomologation": "http://127.0.0.1:5001/",
            "UrlProduction": "http://127.0.0.1:5002/",
            "UrlProductionAux": "http://127.0.0.1:5003/"
          },
          "LoginOptions": { "IdentitySchemeName": "ClientScheme", "TimeoutLoginInMinutes": 30 }
        }
        """;

    private static readonly string SettingsFolder = Path.Combine(AppContext.BaseDirectory, Constants.AppSettingsPath);
    private static readonly string AppSettingsFile = Path.Combine(SettingsFolder, Constants.AppSettingsFileName);
    private static readonly string DataBaseFile = Path.Combine(SettingsFolder, Constants.AppSettingsDataBaseFileName);

    /// <summary>
    /// Field initializers run before the constructor body, so these capture the folder and files as
    /// they were before the overwrite; null marks a file that didn't exist.
    /// </summary>
    private readonly bool _folderExisted = Directory.Exists(SettingsFolder);
    private readonly string _appSettings = Read(AppSettingsFile);
    private readonly string _dataBase = Read(DataBaseFile);

    public ConfigurationAppSettingsTests()
    {
        Directory.CreateDirectory(SettingsFolder);
        File.WriteAllText(AppSettingsFile, AppSettings);
        // Removing the database file makes each test start with no provider written.
        File.Delete(DataBaseFile);
        ConfigurationAppSettings.Load(Constants.AppSettingsFileName, Constants.AppSettingsDataBaseFileName);
    }

    [Fact]
    public void The_environment_is_written_back_and_read_with_the_other_settings()
    {
        // A valid name is written first; "Teste" must then be refused with
        // InvalidOperationException.
        ConfigurationAppSettings.ConfigureEnvironment("Homologacao");
        Assert.Throws<InvalidOperationException>(() => ConfigurationAppSettings.ConfigureEnvironment("Teste"));

        // Rereading from disk shows the environment was persisted, not only kept in memory, and
        // that the other sections survived the write.
        ConfigurationAppSettings.GetCurrentAppSettings();

        Assert.Equal("Homologacao", ConfigurationAppSettings.Environment);
        Assert.Equal("http://127.0.0.1:5001/", ConfigurationAppSettings.CommunicationOptions.UrlHomologation);
        Assert.Equal("app-1", ConfigurationAppSettings.CommunicationOptions.ApplicationId);
        Assert.Equal(30, ConfigurationAppSettings.LoginOptions.TimeoutLoginInMinutes);
    }

    [Fact]
    public void The_database_provider_is_written_and_read_with_its_connection_string()
    {
        ConfigurationAppSettings.ConfigureDataBase(DataBaseType.SqlServer,
            new SqlServerConfigurationOptions { DataSource = "servidor", UserId = "sa", Password = "segredo" });
        ConfigurationAppSettings.GetCurrentDataBaseAppSettings();

        Assert.Equal(Constants.EntityFrameworkSQLServerProvider, ConfigurationAppSettings.DataBaseOptions.ProviderName);
        // The catalog ClientDB is added even though the options carry only server and credentials.
        Assert.Contains("Initial Catalog=ClientDB", ConfigurationAppSettings.DataBaseOptions.ConnectionString);
        Assert.Contains("Data Source=servidor", ConfigurationAppSettings.DataBaseOptions.ConnectionString);

        ConfigurationAppSettings.ConfigureDataBase(DataBaseType.SqLite, new SqLiteConfigurationOptions());
        ConfigurationAppSettings.GetCurrentDataBaseAppSettings();

        Assert.Equal(Constants.EntityFrameworkCoreSqliteProvider, ConfigurationAppSettings.DataBaseOptions.ProviderName);
        // SQLite options with no values fall back to ClientDB.sqlite in the DataBase folder of the
        // working directory.
        Assert.Equal("DataSource=" + Path.Combine(AppDirectories.WorkingDirectory, "DataBase", "ClientDB.sqlite"),
            ConfigurationAppSettings.DataBaseOptions.ConnectionString);
    }

    public void Dispose()
    {
        Restore(AppSettingsFile, _appSettings);
        Restore(DataBaseFile, _dataBase);
        // The folder is removed only if these tests created it and it is now empty.
        if (!_folderExisted && !Directory.EnumerateFileSystemEntries(SettingsFolder).Any())
            Directory.Delete(SettingsFolder);
    }

    private static string Read(string file) => File.Exists(file) ? File.ReadAllText(file) : null;

    private static void Restore(string file, string content)
    {
        // A null saved content means the file was absent, so restoring deletes it.
        if (content is null)
            File.Delete(file);
        else
            File.WriteAllText(file, content);
    }
}
