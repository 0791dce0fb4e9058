/*
 * Fills the dependency-injection container at startup with MVC, cookie authentication, hosted
 * workers, caching, the EF Core context, CORS, HTTP clients, Serilog and application services.
 * Much of the registration is done by reflection rather than by hand. Repository interfaces are
 * paired with implementing classes found in already loaded Client.* assemblies. Validators,
 * handlers, helpers and workers are found in the executing assembly by their generic base class.
 * Lifetimes differ per group, and a singleton that needs scoped services receives the scope
 * factory instead.
 */
using Client.VALNENEX.Context;
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Handler;
using Client.HostedServices;
using Client.HostedServices.Management;
using Client.Infrastructure;
using Client.Infrastructure.Cache;
using Client.Infrastructure.Interfaces;
using Client.Infrastructure.Interfaces.Services;
using Client.Infrastructure.Providers;
using Client.Infrastructure.Resolvers;
using Client.Infrastructure.Security;
using Client.Infrastructure.Services;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Interfaces;
using Client.Interfaces.DanfeGenerator;
using Client.Interfaces.Workers.Services;
using Client.Services;
using Client.Strategies;
using Client.Tools.ApplicationSettings;
using Client.Tools.Extensions;
using Client.Workers;
using Client.Workers.Services;
using DanfeGenerator.FastReport;
using DanfeGenerator.Interfaces;
using FluentValidation;
using MidaZa.Domain.Interfaces;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Cors.Infrastructure;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Polly;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;

namespace Client.Extensions;

public static class ServiceCollectionExtensions
{    
    /// <summary>
    /// Only assemblies already loaded into the AppDomain when this runs are scanned, so a Client.*
    /// assembly loaded later contributes no repositories.
    /// </summary>
    private static void AddRepositoriesAsScoped(this IServiceCollection services)
    {
        var assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && !string.IsNullOrWhiteSpace(a.FullName) && a.FullName.StartsWith("Client.")).ToArray();

        var allTypes = assemblies
            .SelectMany(a =>
            {
                try
                {
                    return a.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    // Types holds null for every type that failed to load; dropping those keeps
                    // the ones that loaded.
                    return ex.Types.Where(t => t != null);
                }
                catch
                {
                    // Any other failure skips the whole assembly rather than stopping startup.
                    return Array.Empty<Type>();
                }
            })
            .ToArray();

        var repoInterfaces = allTypes
            .Where(t => t.IsInterface && t.Name.EndsWith("Repository"))
            .ToList();

        foreach (var interfaceType in repoInterfaces)
        {
            // The first matching concrete class wins, so with two implementations the one earlier
            // in assembly and type order is registered. An interface with no implementation is
            // skipped without notice.
            var implType = allTypes.FirstOrDefault(t =>
                t.IsClass && !t.IsAbstract && interfaceType.IsAssignableFrom(t));

            if (implType != null)
            {
                services.AddScoped(interfaceType, implType);

                Console.WriteLine($"Registrado: {interfaceType.Name} -> {implType.Name}");
            }
        }
    }

    /// <summary>
    /// Registers both API controllers and controllers with views, applying the same Default() call
    /// to the JSON serializer options of each builder.
    /// </summary>
    public static void AddAllControllers(this IServiceCollection services)
    {
        services.AddControllers().AddJsonOptions(options => options.JsonSerializerOptions.Default());
        services.AddControllersWithViews().AddJsonOptions(options => options.JsonSerializerOptions.Default());
    }

    public static void AddAuthenticationConfiguration(this IServiceCollection services)
    {
        // Runs before any LoginOptions value is read below.
        ConfigurationAppSettings.GetCurrentAppSettings();
        // One scheme name serves as the default scheme, the cookie handler's scheme and the cookie
        // name. For example, a TimeoutLoginInMinutes of 30 gives a 30-minute cookie lifetime.
        services
            .AddAuthentication(ConfigurationAppSettings.LoginOptions.IdentitySchemeName)
            .AddCookie(ConfigurationAppSettings.LoginOptions.IdentitySchemeName, config =>
            {
                config.Cookie.Name = ConfigurationAppSettings.LoginOptions.IdentitySchemeName;
                // Unauthenticated requests are sent to /login, and forbidden ones to /error.
                config.LoginPath = "/login";
                config.AccessDeniedPath = "/error";
                config.ExpireTimeSpan = TimeSpan.FromMinutes(ConfigurationAppSettings.LoginOptions.TimeoutLoginInMinutes);
            });
    }

    /// <summary>
    /// Registers 18 hosted services. The generic host starts them in this order when the
    /// application starts.
    /// </summary>
    public static void AddBackgroundWorkers(this IServiceCollection services)
    {
        services.AddHostedService<SpeedUpProcessesWorker>();
        services.AddHostedService<DataBaseManagementWorker>();
        services.AddHostedService<ProcessarLimpezaWorker>();
        services.AddHostedService<AuthenticationWorker>();
        services.AddHostedService<AtualizaEmissoresWorker>();
        services.AddHostedService<BancoCorrompidoWorker>();
        services.AddHostedService<CarregaStatusSefazPrimeiraVezWorker>();
        services.AddHostedService<ContingenciaWorker>();
        services.AddHostedService<FinalizaProcessosIntegradorWorker>();
        services.AddHostedService<GuardaNFCeIntegradorWorker>();
        services.AddHostedService<IntegracaoSapWorker>();
        services.AddHostedService<NotasEnviadasSefazWorker>();
        services.AddHostedService<ProcessarBackupWorker>();
        services.AddHostedService<ProcessarWorker>();
        services.AddHostedService<ProcessarConciliacaoFinanceiraWorker>();
        services.AddHostedService<ProcessoIncompletoWorker>();
        services.AddHostedService<MonitoriaWorker>();
        services.AddHostedService<RemoveThreadsQueueSatWorker>();
    }

    public static void AddCacheAsSingleton(this IServiceCollection services, ConfigurationManager configuration)
    {
        services.AddMemoryCache();
        services.AddSingleton<ICacheInMemory, CacheInMemory>(
            s =>
            {
                // A missing or non-numeric setting falls back to 1620; for example "600" gives
                // 600, and "abc" gives 1620.
                if (!int.TryParse(configuration["ExpirationTimeSeconds"], out int expirationTimeSeconds))
                    expirationTimeSeconds = 1620; // 27 minutes

                // AddMemoryCache above guarantees IMemoryCache is present. The singleton gets the
                // root scope factory because it cannot hold scoped services directly.
                var memoryCache = s.GetService<IMemoryCache>();
                IServiceScopeFactory serviceScopeFactory = s.GetService<IServiceScopeFactory>();
                return new CacheInMemory(memoryCache, serviceScopeFactory, expirationTimeSeconds);
            });
        services.AddSingleton<ICache, CacheClient>();
    }

    /// <summary>
    /// AddDbContext registers the context as scoped by default, matching the scoped unit of work
    /// and repositories.
    /// </summary>
    public static void AddClientEFCoreDbContext(this IServiceCollection services)
    {
        services.AddDbContext<ClientCoreDBContext>();

        services.AddScoped<IUnitOfWork, UnitOfWork>();
        services.AddRepositoriesAsScoped();
    }

    public static void AddCorsConfiguration(this IServiceCollection services)
    {
        // This policy takes effect only where the name CorsPolicy is applied to the pipeline or an
        // endpoint.
        services.AddCors(options => options.AddPolicy("CorsPolicy",
            builder =>
                builder.AllowAnyMethod().AllowAnyHeader().AllowAnyOrigin()));
    }

    /// <summary>
    /// Only classes whose direct base is AbstractValidator&lt;T&gt; are found; for example
    /// XValidator : AbstractValidator&lt;X&gt; is resolved as AbstractValidator&lt;X&gt;. A class
    /// derived through an intermediate base is not picked up.
    /// </summary>
    public static void AddFluentValidatorsAsSingleton(this IServiceCollection services)
    {
        var validators = Assembly.GetExecutingAssembly().GetTypes().Where(t => t.BaseType != null
                                                                           && t.BaseType.IsGenericType
                                                                           && t.BaseType.GetGenericTypeDefinition() == typeof(AbstractValidator<>));
        foreach (var validator in validators)
        {
            services.Add(new ServiceDescriptor(validator.BaseType, validator, ServiceLifetime.Singleton));
        }
    }

    public static void AddHandlersAsSingleton(this IServiceCollection services)
    {
        var assemblyTypes = Assembly.GetExecutingAssembly().GetTypes();
        // Each subclass of GenerateXmlBaseHandler<T> is registered as a singleton under every
        // interface it implements.
        RegisterOpenGenericDerivedTypes(assemblyTypes, services, typeof(GenerateXmlBaseHandler<>), ServiceLifetime.Singleton);
    }

    public static void AddHelpersAsScoped(this IServiceCollection services)
    {
        var assemblyTypes = Assembly.GetExecutingAssembly().GetTypes();
        // Subclasses of CfeBaseHandler<T> are registered the same way but scoped.
        RegisterOpenGenericDerivedTypes(assemblyTypes, services, typeof(CfeBaseHandler<>), ServiceLifetime.Scoped);
    }

    public static void AddHttpClientAsSingleton(this IServiceCollection services)
    {
        // The policy object is created once here, and the factory hands out that same instance.
        var httpConfigEvo = HttpConfigEvoHelper.CreatePolicy();
        services.AddSingleton<IHttpConfigEvo, HttpConfigEvo>(s => httpConfigEvo);
        services.AddSingleton<IHttpClientEvo, HttpClientEvo>();
        services.AddHttpClient();
    }

    public static void AddSerilog(this IServiceCollection services)
    {
        // ClearProviders removes the default logging providers, so logging goes only through
        // Serilog.
        services.AddLogging(configure => configure.ClearProviders().AddSerilog());
    }

    public static void AddServices(this IServiceCollection services)
    {
        // Injeção Sigleton
        services.AddSingleton<IDatabaseInfo, DatabaseInfo>();
        // LoggerDelegate is built with the typed logger resolved from the container.
        services.AddSingleton<ILoggerAdapter, LoggerDelegate>(s =>
        {
            var logger = s.GetRequiredService<ILogger<LoggerDelegate>>();
            return new LoggerDelegate(logger);
        });
        services.AddSingleton<IAesCriptografy, AesCriptografy>();
        services.AddSingleton<IDanfeFactory, DanfeGeneratorFactory>();
        services.AddSingleton<IRsaCriptografy, RsaCriptografy>();
        
        // Injeção Scoped
        services.AddScoped<IDataBaseService, DataBaseService>();
        services.AddScoped<IConfigurationService, ConfigurationService>();
        services.AddScoped<IInitializationService, InitializationService>();
        services.AddScoped<ICertificado, Certificado>();
        services.AddScoped<ILoginService, LoginService>();
        services.AddScoped<IStatusSefazMidHandler, StatusSefazMidHandler>();
        services.AddScoped<IAdapter, DefaultAdapter>();
        services.AddScoped<IWorkerDanfeServices, WorkerDanfeServices>();
        services.AddScoped<IWorkerCacheServices, WorkerCacheServices>();
        services.AddScoped<IWorkerCommunicationServices, WorkerCommunicationServices>();
        services.AddScoped<IWorkerSecurityServices, WorkerSecurityServices>();
        services.AddScoped<IWorkerTributarioServices, WorkerTributarioServices>();
        
        // Injeção Transient
        services.AddTransient<LocalDanfeStrategy>();
        // Each resolution builds a new provider around a new LocalDanfeStrategy, since both are
        // transient.
        services.AddTransient<IDanfeGeneratorProvider>(sp =>
                new DanfeGeneratorProvider(
                    sp.GetRequiredService<LocalDanfeStrategy>()
                )
            );
        // Open generic registrations are closed on request; asking for NfeDanfeTypeResolver<X>
        // creates that closed type.
        services.AddTransient(typeof(NfeDanfeTypeResolver<>));
        services.AddTransient(typeof(CFeDanfeTypeResolver<>));
        services.AddTransient(typeof(NfceDanfeTypeResolver<>));
        
        // Injeção Sigleton
        services.AddSingleton<IDanfeTypeResolverProvider, DanfeTypeResolverProvider>();
    }

    public static void AddSimuladorAsSingleton(this IServiceCollection services)
    {
        // Wraps the real disk file system from System.IO.Abstractions.
        services.AddSingleton<IFileIOWrapper>((s) => new FileIOWrapper(new FileSystem()));
    }

    public static void AddWorkersAsScoped(this IServiceCollection services)
    {
        var assemblyTypes = Assembly.GetExecutingAssembly().GetTypes();
        // Subclasses of WorkerBase with two type arguments are registered as scoped under their
        // interfaces.
        RegisterOpenGenericDerivedTypes(assemblyTypes, services, typeof(WorkerBase<,>), ServiceLifetime.Scoped);
    }

    /// <summary>
    /// For an interface, it matches types implementing any closed form of it. For a class, it
    /// matches only types whose direct base is a closed form, not deeper descendants. Each match is
    /// registered under every interface it implements, including inherited ones, so a type with no
    /// interfaces registers nothing. With Add, the last registration for an interface wins a single
    /// resolution, while IEnumerable resolution returns them all.
    /// </summary>
    private static void RegisterOpenGenericDerivedTypes(IEnumerable<Type> asmTypes, IServiceCollection services, Type genericBaseType, ServiceLifetime serviceLifetime)
    {
        IEnumerable<Type> types = null;
        if (genericBaseType.IsInterface)
        {
            var list = new List<Type>();
            list.AddRange(asmTypes.Where(t => t.GetInterfaces().Any(x => x.IsGenericType && x.GetGenericTypeDefinition() == genericBaseType)));
            types = list;
        }
        else
            types = asmTypes.Where(t => t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == genericBaseType);

        foreach (var type in types)
        {
            var interfaces = type.GetInterfaces();
            if (interfaces!= null)
            {
                foreach (var i in interfaces)
                {
                    services.Add(new ServiceDescriptor(i, type, serviceLifetime));
                }
            }
        }
    }
}
