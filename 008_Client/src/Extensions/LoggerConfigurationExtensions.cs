/*
 * Builds the Serilog pipeline: an async console sink plus separate rolling files for controllers,
 * hosted services, SAT hosted services, workers and all remaining events, under a folder named
 * after the machine. Levels come from the Logging:LogLevel section. ConfigureDefault sets the root
 * minimum and the per-source overrides. Each file method looks up its own sink level through
 * GetLogEventLevel, which caches answers behind a lock. Only ConfigureDefault enables LogContext
 * enrichment, so the ContextId, CallerMemberName and StateObject properties pushed by
 * LoggingExtensions reach the shared template only when it is part of the same configuration.
 */
using Client.Tools.IO;
using Client.Extensions;
using Client.Helpers.Login;
using Client.Infrastructure;
using Client.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using Serilog.Events;
using Client.Tools.Extensions;

namespace Client.Extensions;
public static class LoggerConfigurationExtensions
{
    private const string LOG_TEMPLATE = "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] <{ContextId}> [{SourceContext}] [{CallerMemberName}] {Message:lj} {StateObject}{NewLine}{Exception}";

    /// <summary>
    /// Cache para evitar reler a configuração a cada log
    /// </summary>
    private static readonly TimeSpan _cacheExpiration = TimeSpan.FromMinutes(5);

    /// <summary>
    /// Guards both _configurationCache and _lastCacheUpdate; TryGetFromCache and UpdateCache touch
    /// them only inside this lock.
    /// </summary>
    private static readonly object _cacheLock = new();

    /// <summary>
    /// Maps a category name to the level GetLogEventLevel resolved for it. The whole map is emptied
    /// once _cacheExpiration has passed since the last write.
    /// </summary>
    private static readonly Dictionary<string, LogEventLevel> _configurationCache = new();

    /// <summary>
    /// Dicionário thread-safe para mapeamento de níveis de log
    /// </summary>
    private static readonly Dictionary<string, LogEventLevel> _levelMap = new(StringComparer.OrdinalIgnoreCase)
    {
        ["TRACE"] = LogEventLevel.Verbose,
        ["DEBUG"] = LogEventLevel.Debug,
        ["INFORMATION"] = LogEventLevel.Information,
        ["WARNING"] = LogEventLevel.Warning,
        ["ERROR"] = LogEventLevel.Error,
        ["CRITICAL"] = LogEventLevel.Fatal,
        ["NONE"] = LogEventLevel.Fatal
    };

    /// <summary>
    /// Each host writes into its own subfolder under the common log root.
    /// </summary>
    private static readonly string DirectoryLogs = PathExtensions.CombineOSPlatform(AppDirectories.Log, Environment.MachineName);

    // Optimization: Store paths as properties to avoid repeated string concatenation
    private static readonly LogPaths Paths = new()
    {
        Controllers = PathExtensions.CombineOSPlatform(DirectoryLogs, "\\LogControllers.log"),
        Other = PathExtensions.CombineOSPlatform(DirectoryLogs, "\\LogOther.log"),
        Services = PathExtensions.CombineOSPlatform(DirectoryLogs, "\\LogServicos.log"),
        ServicesSat = PathExtensions.CombineOSPlatform(DirectoryLogs, "\\LogServicosSAT.log"),
        Workers = PathExtensions.CombineOSPlatform(DirectoryLogs, "\\LogWorkers.log")
    };

    /// <summary>
    /// Holds the predicates that decide which events each file sink receives; all the sink methods
    /// share this one instance.
    /// </summary>
    private static readonly LogFilters Filters = new();

    // Optimization: Cache for last configuration update time
    private static DateTime _lastCacheUpdate = DateTime.MinValue;

    /// <summary>
    /// Aplica overrides de log level
    /// </summary>
    private static LoggerConfiguration ApplyLogLevelOverrides(
    this LoggerConfiguration config,
    Dictionary<string, LogEventLevel> overrides)
    {
        // Each key is a source context from Logging:LogLevel. Serilog applies the override to that
        // namespace and to every namespace beneath it.
        foreach (var (source, level) in overrides)
        {
            config = config.MinimumLevel.Override(source, level);
        }
        return config;
    }

    /// <summary>
    /// Configura logger para arquivo com filtro
    /// </summary>
    private static LoggerConfiguration ConfigureFileLogger(
    this LoggerConfiguration config,
    Func<LogEvent, bool> filter,
    string path,
    LogEventLevel minimumLevel)
    {
        // The sub-logger lets the filter affect only this file. It admits Verbose, and the file's
        // restrictedToMinimumLevel does the real cut, but events below the root minimum never
        // arrive here. Files roll hourly with a 50 MiB cap (52,428,800 bytes). Because
        // rollOnFileSizeLimit is off, a full file takes no more events until the next hour.
        // Retention keeps at most 72 files, and none older than seven days, so hourly files
        // usually go after about three days.
        return config.WriteTo.Logger(lc => lc
                .Filter.ByIncludingOnly(filter)
                .Enrich.With<CustomSourceContextEnricher>()
                .WriteTo.Async(w => w.File(
                    path: path,
                    restrictedToMinimumLevel: minimumLevel,
                    outputTemplate: LOG_TEMPLATE,
                    fileSizeLimitBytes: 52_428_800,
                    rollingInterval: RollingInterval.Hour,
                    rollOnFileSizeLimit: false,
                    shared: true,
                    flushToDiskInterval: TimeSpan.FromSeconds(1),
                    retainedFileCountLimit: 72,
                    retainedFileTimeLimit: TimeSpan.FromDays(7))
                ),
            LogEventLevel.Verbose);
    }

    /// <summary>
    /// Resolves a level in this order: the exact key under Logging:LogLevel, then the longest
    /// dotted prefix that has a value, then Default, and finally Error if Default is missing. Every
    /// answer is cached, so a configuration change shows up only once the cache expires.
    /// </summary>
    private static LogEventLevel GetLogEventLevel(
    IConfiguration configuration,
    string categoryName)
    {
        if (configuration is null)
        {
            return LogEventLevel.Error;
        }

        var key = categoryName ?? "";
        // A hit returns without reading configuration. An expired cache is cleared inside
        // TryGetFromCache and reported as a miss.
        if (TryGetFromCache(key, out var cachedLevel))
        {
            return cachedLevel;
        }

        var logLevelSection = configuration.GetSection("Logging:LogLevel");

        // Primeiro, tentar match exato
        var fullMatch = logLevelSection[categoryName];
        if (!string.IsNullOrEmpty(fullMatch))
        {
            var exactLevel = ParseLogLevel(fullMatch);
            UpdateCache(key, exactLevel);
            return exactLevel;
        }

        // Se não houver match exato, tentar match parcial
        var segments = categoryName.Split('.');
        var level = LogEventLevel.Information;
        var hasPartialMatch = false;
        // Tries the longest proper prefix first and stops at the first one that has a value.
        // Example: Client.HostedServices.ProcessarSatWorker tries Client.HostedServices, then
        // Client. A one-segment name such as Default skips the loop entirely.
        for (var i = segments.Length - 1; i > 0; i--)
        {
            var partialName = string.Join(".", segments, 0, i);
            var partialMatch = logLevelSection[partialName];
            if (!string.IsNullOrEmpty(partialMatch))
            {
                level = ParseLogLevel(partialMatch);
                hasPartialMatch = true;
                break;
            }
        }

        // Se não houver match parcial, usar Default
        if (!hasPartialMatch)
        {
            // When Default is absent this yields Error, while GetLogLevelConfiguration uses
            // Information for the root and the console.
            var defaultLevel = logLevelSection["Default"] ?? "Error";
            level = ParseLogLevel(defaultLevel);
        }

        UpdateCache(key, level);
        return level;
    }

    /// <summary>
    /// Obtém a configuração de logs do arquivo de configuração
    /// </summary>
    private static LogLevelConfiguration GetLogLevelConfiguration(IConfiguration configuration)
    {
        if (configuration is null)
        {
            return new LogLevelConfiguration();
        }

        var logLevelSection = configuration.GetSection("Logging:LogLevel");

        // A missing Default gives Information for both the root minimum and the console sink.
        var defaultLevel = logLevelSection["Default"] ?? "Information";
        var overrides = new Dictionary<string, LogEventLevel>();

        // Every other key becomes a source override. A value that is not a known level name
        // becomes Information through ParseLogLevel.
        foreach (var section in logLevelSection.GetChildren())
        {
            if (section.Key != "Default")
            {
                var level = ParseLogLevel(section.Value);
                overrides[section.Key] = level;
            }
        }

        return new LogLevelConfiguration
        {
            DefaultLevel = ParseLogLevel(defaultLevel),
            Overrides = overrides
        };
    }

    /// <summary>
    /// Converte string para LogEventLevel
    /// </summary>
    private static LogEventLevel ParseLogLevel(string level)
        => level?.ToUpperInvariant() switch
        {
            "TRACE" => LogEventLevel.Verbose,
            "DEBUG" => LogEventLevel.Debug,
            "INFORMATION" => LogEventLevel.Information,
            "WARNING" => LogEventLevel.Warning,
            "ERROR" => LogEventLevel.Error,
            "CRITICAL" => LogEventLevel.Fatal,
            "NONE" => LogEventLevel.Fatal,
            _ => LogEventLevel.Information
        };

    /// <summary>
    /// Métodos auxiliares para cache thread-safe
    /// </summary>
    private static bool TryGetFromCache(string key, out LogEventLevel level)
    {
        // Error is only a placeholder for the out parameter and is ignored when false is returned.
        level = LogEventLevel.Error;
        lock (_cacheLock)
        {
            // Expiry counts from the last UpdateCache call, not from when each entry was added.
            // Steady writes therefore keep older entries alive. After five minutes with no write,
            // the whole cache is dropped.
            if (DateTime.UtcNow - _lastCacheUpdate > _cacheExpiration)
            {
                _configurationCache.Clear();
                return false;
            }
            return _configurationCache.TryGetValue(key, out level);
        }
    }

    /// <summary>
    /// Atualiza o cache de níveis de log
    /// </summary>
    private static void UpdateCache(string key, LogEventLevel level)
    {
        lock (_cacheLock)
        {
            _configurationCache[key] = level;
            _lastCacheUpdate = DateTime.UtcNow;
        }
    }

    /// <summary>
    /// Configura logger default com enriquecimento
    /// </summary>
    public static LoggerConfiguration ConfigureDefault(this LoggerConfiguration config,
        IConfiguration configuration = null)
    {
        var logLevelConfig = GetLogLevelConfiguration(configuration);
        // An override that lowers a namespace below the default still lets those events reach the
        // file sinks, but the console stops at DefaultLevel. Console output goes through a
        // 10,000-event async buffer that drops events rather than blocking when it is full.
        return config
            .MinimumLevel.Is(logLevelConfig.DefaultLevel)
            .ApplyLogLevelOverrides(logLevelConfig.Overrides)
            .Enrich.FromLogContext()
            .Enrich.With<CustomSourceContextEnricher>()
            .WriteTo.Async(w => w.Console(
                    restrictedToMinimumLevel: logLevelConfig.DefaultLevel,
                    outputTemplate: LOG_TEMPLATE),
                blockWhenFull: false,
                bufferSize: 10000);
    }

    /// <summary>
    /// Configura logs de controllers em arquivo
    /// </summary>
    public static LoggerConfiguration ConfigureFromControllers(this LoggerConfiguration config,
        IConfiguration configuration = null)
    {
        var level = GetLogEventLevel(configuration, "Client.Controllers");
        return config.ConfigureFileLogger(Filters.IsController, Paths.Controllers, level);
    }

    /// <summary>
    /// Configura logs de hosted services em arquivo
    /// </summary>
    public static LoggerConfiguration ConfigureFromHostedServices(this LoggerConfiguration config,
    IConfiguration configuration = null)
    {
        var level = GetLogEventLevel(configuration, "Client.HostedServices");
        // SAT hosted-service events are left out here because ConfigureFromSATHostedServices
        // writes them to their own file.
        return config.ConfigureFileLogger(logEvent =>
            Filters.IsHostedService(logEvent) &&
            !Filters.IsSATHostedService(logEvent),
            Paths.Services,
            level);
    }

    /// <summary>
    /// Configura logs de SAT HostedServices em arquivo
    /// </summary>
    public static LoggerConfiguration ConfigureFromSATHostedServices(this LoggerConfiguration config,
    IConfiguration configuration = null)
    {
        // Because the full category is used as the key, a Client.HostedServices entry still
        // applies through prefix matching when no exact key exists.
        var level = GetLogEventLevel(configuration, "Client.HostedServices.ProcessarSatWorker");
        return config.ConfigureFileLogger(Filters.IsSATHostedService, Paths.ServicesSat, level);
    }

    /// <summary>
    /// Configura logs não enquadrados nas categorias em arquivo
    /// </summary>
    public static LoggerConfiguration ConfigureOtherLogs(this LoggerConfiguration config, IConfiguration configuration = null)
    {
        // Looks up the Default key only. Without it this file takes Error; the sink settings match
        // ConfigureFileLogger and apply to what Filters.IsOtherLog accepts.
        var configuredLevel = GetLogEventLevel(configuration, "Default");
        return config.WriteTo.Logger(lc => lc
            .Filter.ByIncludingOnly(Filters.IsOtherLog)
            .Enrich.With<CustomSourceContextEnricher>()
            .WriteTo.Async(w => w.File(
                path: Paths.Other,
                restrictedToMinimumLevel: configuredLevel,
                outputTemplate: LOG_TEMPLATE,
                fileSizeLimitBytes: 52_428_800,
                rollingInterval: RollingInterval.Hour,
                rollOnFileSizeLimit: false,
                shared: true,
                flushToDiskInterval: TimeSpan.FromSeconds(1),
                retainedFileCountLimit: 72,
                retainedFileTimeLimit: TimeSpan.FromDays(7)
            )), LogEventLevel.Verbose);
    }

    /// <summary>
    /// Configura logs de serviços em arquivo
    /// </summary>
    public static LoggerConfiguration ConfigureWorkers(this LoggerConfiguration config,
    IConfiguration configuration = null)
    {
        // Worker and handler events share one file and the level resolved for Client.Workers.
        var level = GetLogEventLevel(configuration, "Client.Workers");
        return config.ConfigureFileLogger(logEvent =>
            Filters.IsWorker(logEvent) || Filters.IsHandler(logEvent),
            Paths.Workers,
            level);
    }

    /// <summary>
    /// Método estático para converter string em LogEventLevel
    /// </summary>
    public static LogEventLevel GetLogLevel(string level)
        => level != null && _levelMap.TryGetValue(level, out var value)
            ? value
            : LogEventLevel.Information;

    /// <summary>
    /// Resolves the middleware's logger from the given provider and passes it as an explicit
    /// constructor argument. The middleware sits in the pipeline at the point where this is called.
    /// </summary>
    public static IApplicationBuilder UseGlobalExceptionHandler(
        this IApplicationBuilder builder,
        IServiceProvider services)
    {
        var logger = services.GetService<Microsoft.Extensions.Logging.ILogger<ExceptionHandlerGlobalMiddleware>>();
        return builder.UseMiddleware<ExceptionHandlerGlobalMiddleware>(logger);
    }
}
