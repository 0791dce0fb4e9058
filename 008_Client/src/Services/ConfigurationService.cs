/*
 * Applies a client configuration request in a fixed sequence: ConfigureAsync clears cached
 * authentication entries, pauses background services, logs in, rejects emission type 1, switches
 * and checks the database connection, and then writes the path, interval and device settings onto
 * the stored configuration row. Each step answers a ClientConfigResponse, and the first failure is
 * returned unchanged. The login step stores its login model in _loginModel, which the database
 * step copies into its view model, so login must run first. ValidateClientConfigRequestAsync is a
 * separate check that reports only the first validation failure.
 */
using Client.Common.Models.Configuracoes;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Interfaces;
using Client.Validators;
using Microsoft.AspNetCore.Http;
using System.Threading.Tasks;
using System.Security.Claims;
using ClientParameters = Client.ClientParameters;
using Client.ViewModels;
using Client.Helpers;
using Microsoft.Extensions.Logging;
using Client.Resources;
using Client.Common.Interfaces;
using Client.Tools.ApplicationSettings;
using Client.Tools.ApplicationSettings.DataBase;
using Client.Tools.ApplicationSettings.Models;
using Client.Common.Models;
using Client.Models;
using Client.VALNENEX;
using FluentValidation;
using FluentValidation.Internal;

namespace Client.Services;

public class ConfigurationService : IConfigurationService
{
    private readonly ILogger<ConfigurationService> _logger;
    private readonly IDataBaseService _dataBaseService;
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILoginService _loginService;
    /// <summary>
    /// Set by LoginStartAsync and read by FillDatabaseViewModel, so it stays null until a login has
    /// run on this instance.
    /// </summary>
    private LoginModel _loginModel;

    public ConfigurationService(
        ILogger<ConfigurationService> _logger,
        IDataBaseService _dataBaseService,
        ILoggerAdapter _loggerAdapter,
        IUnitOfWork _unitOfWork,
        ILoginService loginService)
    {
        this._logger = _logger;
        this._dataBaseService = _dataBaseService;
        this._unitOfWork = _unitOfWork;
        _loginService = loginService;
    }

    private static ClientConfigResponse CreateResponse(int statusCode, bool success, string message)
    {
        return new ClientConfigResponse
        {
            StatusCode = statusCode,
            Success = success,
            Message = message
        };
    }

    /// <summary>
    /// Mutates the loaded entity in place, so any field the request leaves out keeps its stored
    /// value, and nothing changes when both the path and interval sections are missing.
    /// </summary>
    private static void FillConfigurations(Configuracoes config, ClientConfigRequest request)
    {
        if (request.IntervalsConfig == null && request.PathConfig == null) return;

        if(request.PathConfig != null)
        {
            // A blank backup path keeps the stored one, whereas blank XML or Danfe paths clear
            // those settings to null.
            config.pathBackup = string.IsNullOrWhiteSpace(request.PathConfig.CaminhoBackup) ? config.pathBackup : request.PathConfig.CaminhoBackup;
            config.PathXML = string.IsNullOrWhiteSpace(request.PathConfig.CaminhoXml) ? null : request.PathConfig.CaminhoXml;
            config.PathDanfe = string.IsNullOrWhiteSpace(request.PathConfig.CaminhoDanfe) ? null : request.PathConfig.CaminhoDanfe;
            // The timeout and the two flags below are taken only when PathConfig is present; a
            // timeout of 30 replaces the stored value, but 0 or less keeps it.
            config.tempoTimeOut = request.TempoTimeout > 0 ? request.TempoTimeout : config.tempoTimeOut;
            config.Permite_Salvar_XML_Danfe = request.PermiteSalvarXmlDanfe;
            config.Indica_Zalvirel = request.AuthConfig.IsOnRenrilix;
        }
        
        if (request.IntervalsConfig == null) return;

        // The backup interval is applied for every mode; the two thread cycles below are changed
        // only when IsOnRenrilix is 1.
        config.tempoBackup = request.IntervalsConfig.IntervaloBackup > 0 ? request.IntervalsConfig.IntervaloBackup : config.tempoBackup;
        if (request.AuthConfig.IsOnRenrilix != 1) return;

        // A null cycle leaves the stored cycle untouched, while any other value, zero included, is
        // written.
        if (request.IntervalsConfig.CicloThreadComunicaCentral != null)
        {
            config.Ciclo_Thread_Comunica_Central = request.IntervalsConfig.CicloThreadComunicaCentral.Value;
        }
        if(request.IntervalsConfig.CicloThreadContingencia != null)
        {
            config.Ciclo_Thread_Contingencia = request.IntervalsConfig.CicloThreadContingencia.Value;
        }
        
    }

    /// <summary>
    /// Missing proxy or auth sections become empty strings and port 0, EnableProxy is true only for
    /// the value 1, and a missing Ambiente falls back to 1 before the enum cast; ProxyIp fills both
    /// DominioProxy and ServidorProxy.
    /// </summary>
    private static LoginViewModel FillLoginViewModel(ClientConfigRequest config)
    {
        return new LoginViewModel
        {
            DominioProxy = config.ProxyConfig?.ProxyIp ?? string.Empty,
            EmissorPrincipalCNPJ = config.CnpjEmissorPrincipal ?? string.Empty,
            EnableProxy = config.ProxyConfig?.EnableProxy == 1,
            Password = config.AuthConfig?.Senha ?? string.Empty,
            PortaProxy = config.ProxyConfig?.ProxyPorta ?? 0,
            SenhaProxy = config.ProxyConfig?.ProxySenha ?? string.Empty,
            ServidorProxy = config.ProxyConfig?.ProxyIp ?? string.Empty,
            UrlConnection = (Common.Models.UrlConnectionEnv)(config.AuthConfig?.Ambiente ?? 1),
            UserName = config.AuthConfig?.Usuario ?? string.Empty,
            UsuarioProxy = config.ProxyConfig?.ProxyUser ?? string.Empty
        };
    }

    /// <summary>
    /// utilizaSAT is reset to 0 first, so a request that is not type 1 with a SatConfig turns the
    /// device off and leaves its other stored device fields as they were.
    /// </summary>
    private static void FillSatConfigurations(Configuracoes config, ClientConfigRequest request)
    {
        config.utilizaSAT = 0;
        if (request.TipoEmissao != 1) return;
        if (request.SatConfig == null) return;

        config.utilizaSAT = request.TipoEmissao;
        config.fabricante = request.SatConfig.Fabricante;
        config.modeloSAT = request.SatConfig.ModeloSat;
        config.tempoTimeOutSAT = request.SatConfig.TempoTimeoutSat;
        config.codigoAtivacaoSAT = request.SatConfig.CodigoAtivacaoSat;

        // A blank signature keeps the stored one.
        if (string.IsNullOrWhiteSpace(request.SatConfig.AssinaturaSat)) return;

        config.assinaturaSAT = request.SatConfig.AssinaturaSat;
    }

    /// <summary>
    /// Rebuilds a view model from the settings currently in use so they can be restored later. A
    /// provider name matching the Sqlite provider in any letter case yields only the type. Anything
    /// else is treated as SQL Server, and its connection string is split on ';' and '='. For
    /// example, "Data Source=srv;User ID=app;Password=pw" sets all three fields. A part with no
    /// '=', or with '=' inside its value, does not split into two pieces and is skipped. Keys are
    /// compared as they stand, so a space after ';' keeps that key from matching.
    /// </summary>
    private static DataBaseViewModel GetDataBaseType(DataBaseOptions dataBaseOptions)
    {
        var dataBaseViewModel = new DataBaseViewModel();
        if (dataBaseOptions.ProviderName != null &&
            dataBaseOptions.ProviderName.Equals("Microsoft.EntityFrameworkCore.Sqlite", StringComparison.OrdinalIgnoreCase))
        {
            dataBaseViewModel.DBType = DataBaseType.SqLite;
            return dataBaseViewModel;
        }
        dataBaseViewModel.DBType = DataBaseType.SqlServer;
        var connectionParts = dataBaseOptions.ConnectionString.Split(';');
        foreach (var part in connectionParts)
        {
            var keyValue = part.Split('=');
            if (keyValue.Length != 2) continue;
            if (keyValue[0].Equals("Data Source", StringComparison.OrdinalIgnoreCase))
            {
                dataBaseViewModel.DataSourceSQLServer = keyValue[1];
            }
            else if (keyValue[0].Equals("User ID", StringComparison.OrdinalIgnoreCase))
            {
                dataBaseViewModel.UserIdSQLServer = keyValue[1];
            }
            else if (keyValue[0].Equals("Password", StringComparison.OrdinalIgnoreCase))
            {
                dataBaseViewModel.PasswordSQLServer = keyValue[1];
            }
        }
        return dataBaseViewModel;
    }

    private async Task<ClientConfigResponse> CheckSatConfigurationAsync(ClientConfigRequest config)
    {
        // Emission type 1 is rejected before the database step and the settings, device settings
        // included, are saved.
        if (config.TipoEmissao == 1) return CreateResponse(400, false, ConfigurationMessages.SatConfigForbidden);

        return CreateResponse(200, true, ConfigurationMessages.ConfigurationSuccess);
    }

    /// <summary>
    /// Loads the stored row and applies the general settings before the device settings; the caller
    /// saves the result.
    /// </summary>
    private async Task<Configuracoes> CreateConfigurationsAsync(ClientConfigRequest config)
    {
        var entity = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesAsync();
        FillConfigurations(entity, config);
        FillSatConfigurations(entity, config);
        return entity;
    }

    /// <summary>
    /// Copies the request's database section together with the login model saved by
    /// LoginStartAsync.
    /// </summary>
    private DataBaseViewModel FillDatabaseViewModel(ClientConfigRequest config)
    {
        return new DataBaseViewModel
        {
            DBType = config.DatabaseConfig.DataBaseType,
            DataSourceSQLServer = config.DatabaseConfig.SqlServerDataSource,
            UserIdSQLServer = config.DatabaseConfig.UserId,
            PasswordSQLServer = config.DatabaseConfig.Password,
            LoginModelDB = _loginModel,
        };
    }

    /// <summary>
    /// Keeps the current settings as databaseViewModelOld, applies the requested ones and runs
    /// database management. On an error message it restores the old settings and answers 404 with
    /// the message appended. Otherwise it saves the parameters and marks the database, background
    /// services and initialization as ready.
    /// </summary>
    private async Task<ClientConfigResponse> HandleDatabaseManagementAsync(ClientConfigRequest config)
    {
        ConfigurationAppSettings.GetCurrentDataBaseAppSettings();
        var dataBaseOptions = ConfigurationAppSettings.DataBaseOptions;
        var databaseViewModelOld = GetDataBaseType(dataBaseOptions);
        var databaseViewModel = FillDatabaseViewModel(config);
        
        await _dataBaseService.ConfigureDataBaseConnectionSettingsAsync(databaseViewModel);

        var dataBaseInfo = await _dataBaseService.DataBaseManagementAsync();

        if (!string.IsNullOrEmpty(dataBaseInfo.ErrorMessage))
        {
            var responseError = CreateResponse(404, false, ConfigurationMessages.DatabaseNotFound + " " + dataBaseInfo.ErrorMessage);
            // Cleared on the returned info, so it no longer holds this failure's text.
            dataBaseInfo.ErrorMessage = null;
            await _dataBaseService.ConfigureDataBaseConnectionSettingsAsync(databaseViewModelOld);
            return responseError;
        }

        // The ! asserts that AuthConfig is set; its IsOnRenrilix flag is passed through to the
        // save.
        var response = await SaveDataBaseManagementParametersAsync(databaseViewModel, config.AuthConfig!.IsOnRenrilix);

        if (!response.Success) return response;

        ClientParameters.SetDataBaseStatus(Common.Models.DataBaseStatus.Ok);

        ClientParameters.SetBackgroundServicesState(true);

        ClientParameters.SetInitializationState(true);

        // Returns null on success; ConfigureAsync goes on only then.
        return null!;
    }

    /// <summary>
    /// Flags the login service as running from configuration and clears its previous error before
    /// starting. IsOnRenrilix 1 passes the whole auth section, and any other value passes only
    /// whether the section is present. The login model is stored even when login failed, and any
    /// error maps to 401.
    /// </summary>
    private async Task<ClientConfigResponse> LoginStartAsync(ClientConfigRequest config, HttpContext httpContext)
    {
        var loginViewModel = FillLoginViewModel(config);
        _loginService.UsingConfiguration = true;
        _loginService.SetErrorMessageNull();

        if(config.AuthConfig.IsOnRenrilix == 1)
        {
            await _loginService.StartAsync(loginViewModel, httpContext, config.AuthConfig);
        }
        else
        {
            await _loginService.StartAsync(loginViewModel, httpContext, config.AuthConfig != null);
        }

        _loginModel = _loginService.GetLoginModel();
        if (_loginService.HasErrors()) return CreateResponse(401, false, ConfigurationMessages.AuthenticationError);
        return CreateResponse(200, true, ConfigurationMessages.ConfigurationSuccess);
    }

    /// <summary>
    /// Exceptions from loading or updating are logged and turned into a 500 response that carries
    /// the exception text.
    /// </summary>
    private async Task<ClientConfigResponse> SaveConfigurationsAsync(ClientConfigRequest config)
    {
        try
        {
            var entity = await CreateConfigurationsAsync(config);
            await _unitOfWork.ConfiguracaoRepository.UpdateConfiguracoesAsync(entity);
            return CreateResponse(200, true, ConfigurationMessages.ConfigurationSuccess);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, ConfigurationMessages.ConfigurationError);
            return CreateResponse(500, false, string.Format(ConfigurationMessages.ConfigurationError, ex.Message));
        }
    }

    /// <summary>
    /// Failure is read from the service's error state after the call rather than from a return
    /// value.
    /// </summary>
    private async Task<ClientConfigResponse> SaveDataBaseManagementParametersAsync(DataBaseViewModel databaseViewModel, byte isOnRenrilix)
    {
        await _dataBaseService.SaveClientConfigurationAsync(databaseViewModel, isOnRenrilix);
        if (_dataBaseService.HasErrors())
        {
            return CreateResponse(500, false, ConfigurationMessages.DatabaseConfigurationError);
        }
        return CreateResponse(200, true, ConfigurationMessages.ConfigurationSuccess);
    }

    /// <summary>
    /// The order matters because login supplies _loginModel to the database step, and the settings
    /// row is saved only after the database has been switched and checked.
    /// </summary>
    public async Task<ClientConfigResponse> ConfigureAsync(ClientConfigRequest config, HttpContext httpContext, IHttpClientEvo httpClientEvo)
    {
        // A null request answers 400 before any cache entry or service state is touched.
        if (config == null)
        {
            return CreateResponse(400, false, ConfigurationMessages.InvalidConfiguration);
        }

        try
        {
            // Cleared first, so values cached under the previous configuration are gone before
            // login starts.
            var cache = httpClientEvo.GetCacheInMemory();
            cache.RemoveCache("PublicKey");
            cache.RemoveCache("AuthenticateToken");
            cache.RemoveCache("AuthenticatePayload");
            cache.RemoveCache("OnRenrilix");
            // Paused for the whole run; the finally block resumes them on every path, including
            // early returns and exceptions.
            ClientParameters.SetBackgroundServicesState(false);
            
            var response = await LoginStartAsync(config, httpContext);

            if (!response.Success) return response;

            response = await CheckSatConfigurationAsync(config);

            if (!response.Success) return response;

            response = await HandleDatabaseManagementAsync(config);

            // The database step answers null on success and its failure otherwise.
            if (response != null) return response;

            response = await SaveConfigurationsAsync(config);

            if (!response.Success) return response;
            
            return CreateResponse(200, true, ConfigurationMessages.ConfigurationSuccess);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, ConfigurationMessages.ConfigurationError);
            return CreateResponse(500, false, string.Format(ConfigurationMessages.ConfigurationError, ex.Message));
        }
        finally
        {
            ClientParameters.SetBackgroundServicesState(true);
        }
    }

    /// <summary>
    /// On failure it answers 400 with only the first error's message; on success the response part
    /// is null.
    /// </summary>
    public async Task<(bool isValid, ClientConfigResponse validationResult)> ValidateClientConfigRequestAsync(ClientConfigRequest config)
    {
        ClientConfigRequestValidator validator = new();
        var validationResult = await validator.ValidateAsync(config);
        if (validationResult.IsValid)
        {
            return (true, null);
        }
        var failureMessage = validationResult.Errors[0];
        var errorResponse = CreateResponse(400, false, failureMessage.ErrorMessage);
        return (false, errorResponse);
    }
}
