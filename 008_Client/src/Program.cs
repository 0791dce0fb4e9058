/*
 * Starts the client as a web host. Settings are loaded, configuration and the Serilog logger are
 * built, then controllers, SignalR, authentication, cache, data access, validators, handlers,
 * workers and hosted services are registered. The app is then built, its middleware pipeline and
 * endpoints are set up, and it runs until shutdown. Every registration must come before Build, and
 * middleware runs in the order it is added.
 */
using Client.Common.Models;
using Client.Common.Models.Configuracoes;
using Client.Extensions;
using Client.Handler.ParametrosCalculoTributario;
using Client.HostedServices;
using Client.Infrastructure;
using Client.Infrastructure.Filters;
using Client.Infrastructure.Middlewares;
using Client.Interfaces;
using Client.Interfaces.ParametrosCalculoTributario;
using Client.Interfaces.Workers;
using Client.Models.Validation;
using Client.Tools.ApplicationSettings;
using Client.Workers.ParametrosCalculoTributario;
using FluentValidation;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection.Extensions;
using MidaZa.Common.Handlers.Authorization;
using MidaZa.Domain.Interfaces;
using Serilog;

// Runs before the host builder exists, so whatever it loads is in place before any configuration
// or service is read.
ConfigurationAppSettings.Load(ClientConstants.AppSettingsFileName, ClientConstants.AppSettingsDataBaseFileName);

var builder = WebApplication.CreateBuilder(args);
// Added after the default sources, so its keys override environment variables and command-line
// arguments. optional: false makes startup fail when the file is missing, and reloadOnChange
// re-reads it when edited.
builder.Configuration.AddJsonFile(Path.Combine(AppContext.BaseDirectory, "Settings", ClientConstants.AppSettingsFileName), optional: false, reloadOnChange: true);

// Built before any service is registered, so the AddSerilog call below can take up this static
// logger.
Log.Logger = new LoggerConfiguration()
    .ConfigureDefault(builder.Configuration)
    .ConfigureFromControllers(builder.Configuration)
    .ConfigureFromHostedServices(builder.Configuration)
    .ConfigureFromSATHostedServices(builder.Configuration)
    .ConfigureWorkers(builder.Configuration)
    .ConfigureOtherLogs(builder.Configuration)
    .CreateLogger();

builder.WebHost.UseUrls(ClientConstants.DefaultHostUrl);

var services = builder.Services;
services.AddSerilog();
services.AddCorsConfiguration();
services.AddAllControllers();
// The payload models leave their strings unmarked; only their own attributes make a field required.
services.Configure<MvcOptions>(options => options.SuppressImplicitRequiredAttributeForNonNullableReferenceTypes = true);
services.AddSignalR();
services.AddAuthenticationConfiguration();
services.AddCacheAsSingleton(builder.Configuration);
services.AddHttpClientAsSingleton();
services.AddClientEFCoreDbContext();
services.AddServices();
services.AddSimuladorAsSingleton();
services.AddFluentValidatorsAsSingleton();
services.AddHandlersAsSingleton();
services.AddHelpersAsScoped();
services.AddWorkersAsScoped();

// Hosted services live as long as the program; the scoped adapter and NFC-e worker they take
// come from a scope of their own. Registered first, AddBackgroundWorkers does not add them again.
services.AddHostedService(sp => ActivatorUtilities.CreateInstance<ContingenciaWorker>(sp, sp.CreateScope().ServiceProvider.GetRequiredService<IAdapter>()));
services.AddHostedService(sp => ActivatorUtilities.CreateInstance<MonitoriaWorker>(sp, sp.CreateScope().ServiceProvider.GetRequiredService<IAdapter>()));
services.AddHostedService(sp => ActivatorUtilities.CreateInstance<ProcessoIncompletoWorker>(sp, sp.CreateScope().ServiceProvider.GetRequiredService<IAutorizacaoNfCe>()));
services.AddBackgroundWorkers();

// Built with their arguments where they are used (WorkerBase, ClientConfigRequestValidator).
services.RemoveAll<AbstractValidator<DataBaseValidationContext>>();
services.RemoveAll<AbstractValidator<IntervalsConfig>>();

services.AddHttpContextAccessor();
services.AddScoped<WebApiFilters>();
services.AddScoped(typeof(IScoppedLoggerClient<>), typeof(ScoppedLoggerClient<>));
services.AddSingleton<IAliquotaHandlerProviderClient, AliquotaHandlerProviderClient>();
services.AddSingleton<IAliquotaHandlerClient, AliquotaHandlerClient>();
// The tax parameters are read from memory, then the file, then the cloud.
services.AddSingleton<ParametrosCalculoTributarioHandlerInMemory>();
services.AddSingleton<ParametrosCalculoTributarioHandlerFile>();
// Both interfaces resolve through factories to the same singletons, so InMemory and File each
// exist once, shared by every consumer.
services.AddSingleton<IParametrosCalculoTributarioHandler>(sp => sp.GetRequiredService<ParametrosCalculoTributarioHandlerInMemory>());
services.AddSingleton<IParametrosCalculoTributarioHandler>(sp => sp.GetRequiredService<ParametrosCalculoTributarioHandlerFile>());
// Resolving a single IParametrosCalculoTributarioHandler yields this last registration, the HTTP
// client. An IEnumerable yields InMemory, File, then HttpClient, in registration order.
services.AddSingleton<IParametrosCalculoTributarioHandler, ParametrosCalculoTributarioHandlerHttpClient>();
services.AddSingleton<IParametrosCalculoTributarioHandlerDataManipulation>(sp => sp.GetRequiredService<ParametrosCalculoTributarioHandlerInMemory>());
// A single IParametrosCalculoTributarioHandlerDataManipulation resolves to File, the last one
// registered, and the enumerable gives InMemory then File.
services.AddSingleton<IParametrosCalculoTributarioHandlerDataManipulation>(sp => sp.GetRequiredService<ParametrosCalculoTributarioHandlerFile>());
services.AddSingleton<IParametrosCalculoTributarioWorker, ParametrosCalculoTributarioWorker>();

// After Build the service collection is fixed, so any later registration would not be seen.
var app = builder.Build();

app.DevelopmentSettings(app.Environment);
app.InitializePaths();
app.UseGlobalExceptionHandler(app.Services);
app.UseStaticFiles();
app.UseRouting();
// Sits after UseRouting and before authentication and authorization, the order ASP.NET Core needs
// for CORS with endpoint routing.
app.UseCors("CorsPolicy");
app.UseAuthentication();
app.UseAuthorization();
// Runs after authentication and authorization, so it sees only the requests those steps let
// through.
app.UseMiddleware<ConfigurationClientMiddleware>();
app.ConfigureClientParameters();
app.DefineEndpoints();

// Blocks until the host shuts down.
app.Run();

public partial class Program { }
