/*
 * Runs a background loop that repeats every 30 seconds until its stopping token is cancelled.
 * While ClientParameters reports the database as not ready, each pass opens a service scope and
 * makes sure an app-settings database configuration exists, creating a default SQLite one if it is
 * absent. It then loads that configuration and runs the integrity check with the scoped unit of
 * work. Once the database is ready, the worker stops itself and logs the status. An exception
 * escaping the loop is logged and sets the database status to UpgradeError.
 */
using Client.Common;
using Client.Extensions;
using Client.Infrastructure;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Client.Common.Models;
using Client.Helpers.DataBase;
using Client.Tools.ApplicationSettings.Models;
using Client.Tools.ApplicationSettings;
using Client.Tools.ApplicationSettings.DataBase;
using Client.Tools.Extensions;
using Client.Tools.IO;
using Client.VALNENEX;
using System.IO;
using Client.Infrastructure.Interfaces.Repositories;

namespace Client.HostedServices.Management;

public partial class DataBaseManagementWorker : BackgroundService
{
    private readonly ILogger<DataBaseManagementWorker> _logger;
    private readonly IServiceScopeFactory _serviceScopeFactory;

    static void LoadAppSettingsDataBase()
    {
        ConfigurationAppSettings.GetCurrentDataBaseAppSettings();
    }

    /// <summary>
    /// Returns true only when dbExists is true and the database file has a nonzero length. A 0-byte
    /// file is deleted and the method returns false. If dbExists is true but the file is absent,
    /// FileInfo.Length throws FileNotFoundException.
    /// </summary>
    static bool RemoveDataBaseInvalid(bool dbExists)
    {
        if (dbExists is false) return false;

        var caminhoBanco = PathExtensions.CombineOSPlatform(AppDirectories.DataBase, "ClientDB.sqlite");

        var fileInfo = new FileInfo(caminhoBanco);

        if (fileInfo.Length > 0)
        {
            return true;
        }

        File.Delete(caminhoBanco);
        return false;
    }

    /// <summary>
    /// Writes a default SQLite configuration only when none exists, so existing settings are never
    /// replaced.
    /// </summary>
    static void ResolveAppSettingsDataBase()
    {
        var dbExists = DatabaseTools.CheckIfAppSettingsDbExists();

        if (dbExists is true) return;

        ConfigurationAppSettings.ConfigureDataBase(DataBaseType.SqLite, new SqLiteConfigurationOptions());
    }

    /// <summary>
    /// The scope bounds the unit of work's lifetime to this one pass. Resolve runs before Load so
    /// that Load always finds a configuration.
    /// </summary>
    private async Task StartAsync()
    {
        await Task.Yield();
        using var scope = _serviceScopeFactory.CreateScope();

        // The null-forgiving operator only silences the warning; an unregistered IUnitOfWork still
        // yields null.
        var unitOfWork = scope.ServiceProvider.GetService<IUnitOfWork>()!;

        ResolveAppSettingsDataBase();
        LoadAppSettingsDataBase();

        await CheckDataBaseIntegrityAsync(unitOfWork);

        await Task.CompletedTask;
    }

    /// <summary>
    /// The same fixed 30-second value is used both in the startup log and as the delay between
    /// passes.
    /// </summary>
    protected static TimeSpan IntervalConfiguration()
    {
        return TimeSpan.FromSeconds(30.0);
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        _logger.InitializeContextId();
        _logger.LogAsInformation($"Período recorrente: {IntervalConfiguration()}", nameof(ExecuteAsync));

        try
        {
            await ExecuteRecurrenceAsync(stoppingToken);
        }
        catch (Exception ex)
        {
            _logger.LogAsError(ex, "Erro inesperado", nameof(ExecuteAsync));
            ClientParameters.SetDataBaseStatus(DataBaseStatus.UpgradeError);
        }
    }

    protected async Task ExecuteRecurrenceAsync(CancellationToken stoppingToken)
    {
        await Task.Yield();
        while (stoppingToken.IsCancellationRequested is false)
        {

            if (ClientParameters.DataBaseIsReady is false)
            {
                _logger.LogAsInformation("Database Management (START)", nameof(ExecuteRecurrenceAsync));
                await StartAsync();
                _logger.LogAsInformation("Database Management (END)", nameof(ExecuteRecurrenceAsync));
            }

            else
            {
                _logger.LogAsInformation("Database Management (STOPPING)", nameof(ExecuteRecurrenceAsync));
                // BackgroundService.StopAsync cancels the token this loop checks, so the loop
                // exits after the next delay and logs STOPPED.
                await StopAsync(stoppingToken);
                _logger.LogAsInformation("Database Status = " + ClientParameters.GetDataBaseStatusToString(), nameof(ExecuteRecurrenceAsync));
            }

            // The delay ignores the token, so a full 30 seconds still elapses after cancellation
            // before the loop ends.
            await Task.Delay(IntervalConfiguration());
        }

        _logger.LogAsInformation("Database Management (STOPPED)", nameof(ExecuteRecurrenceAsync));
    }

    public DataBaseManagementWorker(ILogger<DataBaseManagementWorker> logger, IServiceScopeFactory serviceScopeFactory)
    {
        _logger = logger!;
        _logger.InitializeContextId();
        _serviceScopeFactory = serviceScopeFactory!;
    }
}
