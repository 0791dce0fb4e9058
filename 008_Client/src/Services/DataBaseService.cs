/*
 * Drives first-run setup of the client database and pushes each step's progress to all SignalR
 * clients. It writes the connection settings, then creates the database or brings it up to date,
 * then saves configuration, main issuer, communication URL and token, login and activation data.
 * The shared `_dataBaseInfo` carries the latest `Message` and `ErrorMessage`. Each public step
 * checks `HasErrors` first, so once any step records an error, later steps return at once without
 * doing work. Progress is also written to the static `ClientParameters.DataBaseStatus`, which
 * other services can read while this one runs.
 */
using Client.VALNENEX;
using Client.VALNENEX.Context;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Common.Util;
using Client.Extensions;
using Client.Helpers.DataBase;
using Client.Helpers.Login;
using Client.Infrastructure;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Security;
using Client.Infrastructure.Services;
using Client.Interfaces;
using Client.Tools.ApplicationSettings;
using Client.Tools.ApplicationSettings.DataBase;
using Client.Tools.ApplicationSettings.Interfaces;
using Client.Tools.ApplicationSettings.Models;
using Client.Tools.IO;
using Client.ViewModels;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using ConfigurationAppSettings = Client.Tools.ApplicationSettings.ConfigurationAppSettings;

namespace Client.Services;

/// <summary>
/// One instance keeps one `DataBaseInfo` for its lifetime. An error recorded by one call therefore
/// still blocks every later gated call on the same instance.
/// </summary>
public class DataBaseService : IDataBaseService
{
    /// <summary>
    /// Holds the progress text and error text that is broadcast to clients and returned to callers.
    /// No method here clears `ErrorMessage`; only `SendErrorMessageToClientAsync` replaces it.
    /// </summary>
    private readonly DataBaseInfo _dataBaseInfo;
    /// <summary>
    /// Nullable. `SendMessageToClientAsync` only updates `_dataBaseInfo` and skips the broadcast
    /// when no hub context is injected.
    /// </summary>
    private readonly IHubContext<Hubs.DataBaseProgressHub>? _dataBaseProgressHub;
    private readonly IAdapter _defaultAdapter;
    private readonly ILogger<DataBaseService> _loggerDatabaseService;
    private readonly IUnitOfWork _unitOfWork;

    public DataBaseService(
        IHubContext<Hubs.DataBaseProgressHub>? dataBaseProgressHub,
        ILogger<DataBaseService> loggerDatabaseService,
        IUnitOfWork unitOfWork,
        IAdapter defaultAdapter
        )
    {
        _dataBaseInfo = new DataBaseInfo();
        _dataBaseProgressHub = dataBaseProgressHub;
        _defaultAdapter = defaultAdapter;
        _loggerDatabaseService = loggerDatabaseService;
        _unitOfWork = unitOfWork;
    }

    /// <summary>
    /// SQLite needs no server fields, so it gets empty options. Every other `DBType` value falls
    /// through to SQL Server options built from the four SQL Server fields of the view model.
    /// </summary>
    private static IDataBaseConfigurationOptions GetDataBaseConfigurationOptions(DataBaseViewModel dataBaseViewModel)
    {
        if (dataBaseViewModel.DBType == DataBaseType.SqLite)
        {
            return new SqLiteConfigurationOptions();
        }

        var options = new SqlServerConfigurationOptions
        {
            DataSource = dataBaseViewModel.DataSourceSQLServer,
            InitialCatalog = dataBaseViewModel.InitialCatalogSQLServer,
            UserId = dataBaseViewModel.UserIdSQLServer,
            Password = dataBaseViewModel.PasswordSQLServer
        };

        return options;
    }

    /// <summary>
    /// Upsert on the most recent communication row. If one exists, only its `URL` changes. If none
    /// exists, a new row is created that is active, in use, at order 0, with `Indica_PDE` 0.
    /// </summary>
    private static async Task SaveComunicationAsync(IUnitOfWork unitOfWork, string urlComunicacao)
    {
        var comunicacao = await unitOfWork.ComunicacaoRepository.GetLastComunicacaoAsync();

        if (comunicacao == null)
        {
            await unitOfWork.ComunicacaoRepository.SaveAsync(new Comunicacoes
            {
                inativo = 0,
                ordem = 0,
                Em_Uso = 1,
                Indica_PDE = 0,
                URL = urlComunicacao
            });
            return;
        }

        comunicacao.URL = urlComunicacao;
        await unitOfWork.ComunicacaoRepository.UpdateInDataBaseAndCacheAsync(comunicacao);
    }

    /// <summary>
    /// Upsert of the single main issuer. A new one always gets id 1 and `Indica_Acesso_Servidor` 0;
    /// an existing one only has its `CNPJ` replaced.
    /// </summary>
    private static async Task SaveEmissorPrincipalAsync(IUnitOfWork unitOfWork, string CNPJ)
    {
        var emissorPrincipal = await unitOfWork.EmissorPrincipalRepository.GetEmissorPrincipalAsync();

        if (emissorPrincipal == null)
        {
            emissorPrincipal = new EmissorPrincipal
            {
                Id_emissorPrincipal = 1,
                CNPJ = CNPJ,
                Indica_Acesso_Servidor = 0
            };

            await unitOfWork.EmissorPrincipalRepository.SalvarEmissorPrincipalAsync(emissorPrincipal);
            return;
        }

        emissorPrincipal.CNPJ = CNPJ;
        await unitOfWork.EmissorPrincipalRepository.AtualizaEmissorPrincipalAsync(emissorPrincipal);
    }

    /// <summary>
    /// Unlike the other save helpers, this one never creates a row. It expects an authentication
    /// record to exist already and overwrites its credential, proxy and public-key fields. The
    /// boolean proxy flag is stored as `LoginConstants.ProxyEnabled` or `ProxyDisabled`.
    /// </summary>
    private static async Task SaveLoginAsync(IUnitOfWork unitOfWork, DataBaseViewModel dataBaseViewModel)
    {
        var autenticacao = await unitOfWork.AutenticacaoRepository.GetAutenticacaoWithoutDecryptAsync();

        autenticacao.UserName = dataBaseViewModel.LoginModelDB.UserName;
        autenticacao.Password = dataBaseViewModel.LoginModelDB.Password;
        autenticacao.applicationId = ConfigurationAppSettings.CommunicationOptions.ApplicationId;
        autenticacao.Proxy_Utiliza = dataBaseViewModel.LoginModelDB.ProxyEnabled ? LoginConstants.ProxyEnabled : LoginConstants.ProxyDisabled;
        autenticacao.Proxy_Porta = dataBaseViewModel.LoginModelDB.ProxyPort;
        autenticacao.Proxy_Dominio_Usuario = dataBaseViewModel.LoginModelDB.ProxyUserDomain;
        autenticacao.Proxy_Senha_Usuario = dataBaseViewModel.LoginModelDB.ProxyPassword;
        autenticacao.Proxy_Servidor = dataBaseViewModel.LoginModelDB.ProxyServer;
        autenticacao.Proxy_Usuario = dataBaseViewModel.LoginModelDB.ProxyUser;
        autenticacao.PublicKey = dataBaseViewModel.LoginModelDB.PublicKey;
        await unitOfWork.AutenticacaoRepository.UpdateAsync(autenticacao);
    }

    /// <summary>
    /// Thin wrapper so that `SaveClientConfigurationAsync` reads as a sequence of save steps.
    /// </summary>
    private static async Task SaveTokenAsync(IUnitOfWork unitOfWork, string url, string token)
    {
        await unitOfWork.ComunicacaoRepository.SaveTokenAsync(url, token);
    }

    /// <summary>
    /// State machine over `ClientParameters.DataBaseStatus`. Example traces: NOT_STARTED with an
    /// existing database moves to COMPLETED, then UPDATING, then whatever `DataBaseTools` reports.
    /// NOT_STARTED with no database only sends a redirect message. Any other non-COMPLETED status,
    /// including ERROR left over from an earlier run, moves to GENERATING and runs creation. A
    /// successful creation then falls straight into the update block within the same call.
    /// </summary>
    private async Task CheckDataBaseManagementAsync(IUnitOfWork unitOfWork)
    {
        if (ClientParameters.DataBaseStatus == DataBaseStatus.NOT_STARTED)
        {
            // A database found on disk or on the server is treated as already created, so creation
            // is skipped and only the structure update runs.
            var exists = await Infrastructure.DatabaseFactory.Create(_unitOfWork).VerificaSeExisteBancoDeDadosAsync();

            if (exists)
            {
                ClientParameters.SetDataBaseStatus(DataBaseStatus.COMPLETED);
            }
        }

        // Still NOT_STARTED here means no database was found. Nothing is created in this case;
        // clients are only told they are being redirected.
        if (ClientParameters.DataBaseStatus == DataBaseStatus.NOT_STARTED)
        {
            await SendMessageToClientAsync("Redirecionando...");
            return;
        }

        // A failed creation sets ERROR, which skips the update block below. `CreateDataBaseAsync`
        // has already written an error message, so later gated calls stop.
        if (ClientParameters.DataBaseStatus != DataBaseStatus.COMPLETED)
        {
            ClientParameters.SetDataBaseStatus(DataBaseStatus.GENERATING);
            await SendMessageToClientAsync("Criando o banco de dados");
            ClientParameters.SetDataBaseStatus(await CreateDataBaseAsync());
        }

        if (ClientParameters.DataBaseStatus == DataBaseStatus.COMPLETED)
        {
            ClientParameters.SetDataBaseStatus(DataBaseStatus.UPDATING);
            await SendMessageToClientAsync("Atualizando a estrutura do banco de dados");

            // Hands `DataBaseTools` this service's logger as plain delegates, so the update
            // reports through the same log source.
            var dataBaseTools = new DataBaseTools(_unitOfWork, (m, c) => _loggerDatabaseService.LogAsInformation(m, c), (e, m, c) => _loggerDatabaseService.LogAsError(e, m, c));
            await dataBaseTools.UpdateDataBaseAsync();
            // COMPLETED (Updated) comes back only if the update succeeds. An exception leaves the
            // status at UPDATING and surfaces in DataBaseManagementAsync.
            ClientParameters.SetDataBaseStatus(dataBaseTools.GetDataBaseStatus());
        }
    }

    /// <summary>
    /// Converts any creation failure into a status value instead of throwing. The ERROR result also
    /// sets `ErrorMessage`, so `HasErrors` blocks the remaining setup steps.
    /// </summary>
    private async Task<DataBaseStatus> CreateDataBaseAsync()
    {
        try
        {
            var databaseFactory = Infrastructure.DatabaseFactory.Create(_unitOfWork);
            await databaseFactory.GerarDataBaseAsync();
        }
        catch (Exception ex)
        {
            _loggerDatabaseService.LogAsError(ex, "Erro inesperado", nameof(CreateDataBaseAsync));
            _dataBaseInfo.ErrorMessage = "Ocorreu um erro ao criar o banco de dados.";
            return DataBaseStatus.ERROR;
        }

        return DataBaseStatus.COMPLETED;
    }

    /// <summary>
    /// Refreshes issuers only after a main issuer has been saved. Failures are logged and recorded
    /// in `ErrorMessage` but not rethrown, so the caller's `catch` does not run for them.
    /// </summary>
    private async Task UpdateEmissoresAsync(IUnitOfWork unitOfWork)
    {
        try
        {
            if (await unitOfWork.EmissorPrincipalRepository.GetEmissorPrincipalAsync() != null)
            {
                await SendMessageToClientAsync("Atualizando emissores");
                await _defaultAdapter.AtualizaEmissoresMidAsync(false);
            }
        }
        catch (Exception ex)
        {
            _loggerDatabaseService.LogAsError(ex, "Erro inesperado", nameof(UpdateEmissoresAsync));
            _dataBaseInfo.ErrorMessage = $"Ocorreu um erro ao tentar buscar os emissores";
        }

    }

    /// <summary>
    /// Only a positive result changes state, to COMPLETED. When the database is absent, the current
    /// status is left as it is.
    /// </summary>
    public async Task<bool> CheckIfDataBaseExistsAsync()
    {
        var databaseFactory = DatabaseFactory.Create(_unitOfWork);
        var exists = await databaseFactory.VerificaSeExisteBancoDeDadosAsync();

        if (exists)
        {
            ClientParameters.SetDataBaseStatus(DataBaseStatus.COMPLETED);
        }

        return exists;
    }

    /// <summary>
    /// Fills in the activation code and public key only when they are empty; values already stored
    /// are kept. Exceptions are logged but never written to `_dataBaseInfo`, so a failure here does
    /// not stop later setup steps.
    /// </summary>
    public async Task ConfigureActivationPDVAsync()
    {
        _loggerDatabaseService.LogAsInformation("Iniciando Aplicativo", nameof(ConfigureActivationPDVAsync));

        try
        {
            var configCA = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();
            _loggerDatabaseService.LogAsInformation("Iniciando atualização do código de ativação", nameof(ConfigureActivationPDVAsync));

            // Atualiza o código de ativação e chave pública, caso seja necessário
            if (string.IsNullOrEmpty(configCA.CodigoAtivacao))
            {
                _loggerDatabaseService.LogAsInformation("Atualizando CodigoAtivacao", nameof(ConfigureActivationPDVAsync));
                // A fresh value from `Criptografia.Code()` is passed through `Util.Criptografa`
                // before it is stored.
                configCA.CodigoAtivacao = Util.Criptografa(Criptografia.Code());
            }

            if (string.IsNullOrEmpty(configCA.ChavePublica))
            {
                _loggerDatabaseService.LogAsInformation("Atualizando ChavePublica", nameof(ConfigureActivationPDVAsync));
                // An empty string is passed as the second constructor argument.
                var mid = new Mid(_unitOfWork, string.Empty, new LoggerDelegate(_loggerDatabaseService));
                configCA.ChavePublica = await mid.GetChavePublicaAsync();
            }

            // Save all
            await _unitOfWork.ConfiguracaoRepository.UpdateConfiguracoesInDatabaseAndCacheAsync(configCA);

            _loggerDatabaseService.LogAsInformation(
                $"Código de ativação atualizado: " +
                $"ChavePublica: {configCA.ChavePublica}",
                nameof(ConfigureActivationPDVAsync));
        }
        catch (Exception ex)
        {
            _loggerDatabaseService.LogAsError(ex, "Erro inesperado", nameof(ConfigureActivationPDVAsync));
        }
    }

    /// <summary>
    /// Broadcasts first, so clients see this step start even when an earlier error makes it return
    /// immediately.
    /// </summary>
    public async Task<DataBaseInfo> ConfigureDataBaseConnectionSettingsAsync(DataBaseViewModel dataBaseViewModel)
    {
        await SendMessageToClientAsync("Definindo a conexão com o banco de dados");
        if (HasErrors())
        {
            return _dataBaseInfo;
        }

        try
        {
            // Persists the chosen provider and its options; the two calls below then load the
            // settings again.
            ConfigurationAppSettings.ConfigureDataBase(
                dataBaseViewModel.DBType,
                GetDataBaseConfigurationOptions(dataBaseViewModel)
                );

            // Não retirar do serviço abaixo pois necessitar iniciar configurações do ApplicationSettings
            ConfigurationAppSettings.GetCurrentDataBaseAppSettings();
            ConfigurationAppSettings.GetCurrentAppSettings();

            _dataBaseInfo.Message = "Configuração do AppSettings foi realizada com sucesso!";
        }
        catch (Exception ex)
        {
            _loggerDatabaseService.LogAsError(ex, "Erro inesperado", nameof(ConfigureDataBaseConnectionSettingsAsync));
            _dataBaseInfo.ErrorMessage = "Ocorreu um erro ao criar as configurações do banco de dados.";
        }

        return _dataBaseInfo;
    }

    /// <summary>
    /// Unlike the other steps, this one copies the raw exception text into `ErrorMessage` rather
    /// than a fixed message.
    /// </summary>
    public async Task<DataBaseInfo> DataBaseManagementAsync()
    {
        if (HasErrors())
        {
            return _dataBaseInfo;
        }

        try
        {
            await CheckDataBaseManagementAsync(_unitOfWork);
        }
        catch (Exception ex)
        {
            _dataBaseInfo.ErrorMessage = ex.Message;
            _loggerDatabaseService.LogAsError(ex, "Erro inesperado", nameof(DataBaseManagementAsync));
        }

        return _dataBaseInfo;
    }

    /// <summary>
    /// Copies the login and proxy fields from `LoginModelDB` into a new `LoginViewModel` and
    /// touches no database.
    /// </summary>
    public LoginViewModel GetLoginInfo(DataBaseViewModel dataBaseViewModel)
    {
        var loginViewModel = new LoginViewModel
        {
            DominioProxy = dataBaseViewModel.LoginModelDB.ProxyUserDomain,
            UsuarioProxy = dataBaseViewModel.LoginModelDB.ProxyUser,
            ServidorProxy = dataBaseViewModel.LoginModelDB.ProxyServer,
            PortaProxy = dataBaseViewModel.LoginModelDB.ProxyPort,
            SenhaProxy = dataBaseViewModel.LoginModelDB.ProxyPassword,
            EnableProxy = dataBaseViewModel.LoginModelDB.ProxyEnabled,
            EmissorPrincipalCNPJ = dataBaseViewModel.LoginModelDB.CNPJ,
            UserName = dataBaseViewModel.LoginModelDB.UserName,
            Password = dataBaseViewModel.LoginModelDB.Password
        };

        return loginViewModel;
    }


    /// <summary>
    /// True as soon as `ErrorMessage` is non-empty. This is the gate checked by the public setup
    /// steps and by `SendMessageToClientAsync`.
    /// </summary>
    public bool HasErrors()
    {
        if (!string.IsNullOrEmpty(_dataBaseInfo.ErrorMessage))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Moves the SQLite file aside when it exists and does nothing when it does not. `File.Move`
    /// throws if a file with the new name already exists.
    /// </summary>
    public void RenameSqliteDbNoAuth()
    {
        var dir = AppDirectories.DataBase;
        var fileName = "ClientDB.sqlite";
        var filePath = Tools.Extensions.PathExtensions.CombineOSPlatform(dir, fileName);

        // Example: "ClientDB.sqlite" becomes "ClientDB_noauth", which drops the extension.
        var newFileName = $"{fileName.Replace(".sqlite", string.Empty)}_noauth";
        var newFilePath = Tools.Extensions.PathExtensions.CombineOSPlatform(dir, newFileName);

        // Realiza o rename
        if (System.IO.File.Exists(filePath))
        {
            System.IO.File.Move(filePath, newFilePath);
        }
    }

    /// <summary>
    /// Order matters: configuration, main issuer, communication URL and token, login, activation,
    /// then issuers. The issuer refresh depends on the main issuer saved earlier. A null
    /// isOnRenrilix leaves Indica_Zalvirel unchanged, while utilizaSAT is always forced to 0.
    /// </summary>
    public async Task<DataBaseInfo> SaveClientConfigurationAsync(DataBaseViewModel dataBaseViewModel,
        byte? isOnRenrilix = null)
    {
        if (HasErrors())
        {
            return _dataBaseInfo;
        }

        // Broadcast before the gated `try` block.
        await SendMessageToClientAsync("Salvando as informações no banco de dados");
        try
        {
            _loggerDatabaseService.InitializeContextId();
            var config = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesAsync();

            config.utilizaSAT = 0;

            if (isOnRenrilix != null)
            {
                config.Indica_Zalvirel = isOnRenrilix.Value;
            }

            await _unitOfWork.ConfiguracaoRepository.UpdateConfiguracoesAsync(config);

            // The main issuer must be saved before `UpdateEmissoresAsync` below, which only runs
            // when it finds one.
            await SendMessageToClientAsync("Configurando emissor principal");
            await SaveEmissorPrincipalAsync(_unitOfWork, dataBaseViewModel.LoginModelDB.CNPJ);

            await SendMessageToClientAsync("Configurando comunicação a Nuvem");
            await SaveComunicationAsync(_unitOfWork, dataBaseViewModel.LoginModelDB.UrlConnection);
            // The token is stored against the same URL that was just saved as the communication
            // address.
            await SaveTokenAsync(
                _unitOfWork,
                dataBaseViewModel.LoginModelDB.UrlConnection,
                dataBaseViewModel.LoginModelDB.BackgroundServicesCommunicationToken
                );

            await SendMessageToClientAsync("Salvando as informações de login");
            await SaveLoginAsync(_unitOfWork, dataBaseViewModel);

            // Reads configuration again after the update above and saves it back through the
            // cache-aware method.
            await ConfigureActivationPDVAsync();

            await SendMessageToClientAsync("Buscando emissores");
            // Sets `ErrorMessage` on failure without throwing, so the `catch` below does not
            // handle it.
            await UpdateEmissoresAsync(_unitOfWork);
        }
        catch (Exception ex)
        {
            _loggerDatabaseService.LogAsError(ex, "Erro inesperado", nameof(SaveClientConfigurationAsync));
            _dataBaseInfo.ErrorMessage = "Ocorreu um erro ao salvar as informações no banco de dados.";
        }

        return _dataBaseInfo;
    }

    /// <summary>
    /// Setting the error first makes `HasErrors` true. The broadcast therefore keeps the previous
    /// `Message` alongside the new error.
    /// </summary>
    public async Task SendErrorMessageToClientAsync(string message)
    {
        _dataBaseInfo.ErrorMessage = message;
        await SendMessageToClientAsync();
    }

    /// <summary>
    /// The `Message` is replaced only when text is given and no error is recorded, so an error
    /// state freezes the last progress text. Clients always receive the whole `DataBaseInfo` under
    /// "ReceiveMessage".
    /// </summary>
    public async Task SendMessageToClientAsync(string message = "")
    {
        if (!string.IsNullOrEmpty(message) && !HasErrors())
        {
            _dataBaseInfo.Message = message;
        }

        if (_dataBaseProgressHub != null)
        {
            await _dataBaseProgressHub.Clients.All.SendAsync("ReceiveMessage", _dataBaseInfo);
        }
    }

    /// <summary>
    /// Copies values kept in TempData by an earlier request into `LoginModelDB` and returns the
    /// same view-model instance. "UserName", "EmissorPrincipalCNPJ", "Password" and "UrlConnection"
    /// are read without a null check, so they must be present. "Token" and "PublicKey" may be
    /// absent.
    /// </summary>
    public DataBaseViewModel SetLoginModelDBTempData(DataBaseViewModel dataBaseViewModel, ITempDataDictionary tempData)
    {
        dataBaseViewModel.LoginModelDB.UserName = tempData["UserName"].ToString()!;
        dataBaseViewModel.LoginModelDB.CNPJ = tempData["EmissorPrincipalCNPJ"].ToString()!;
        dataBaseViewModel.LoginModelDB.Password = tempData["Password"].ToString()!;
        dataBaseViewModel.LoginModelDB.UrlConnection = tempData["UrlConnection"].ToString()!;
        dataBaseViewModel.LoginModelDB.BackgroundServicesCommunicationToken = tempData["Token"]?.ToString()!;
        dataBaseViewModel.LoginModelDB.PublicKey = tempData["PublicKey"]?.ToString()!;

        // The proxy keys are optional. A key that is missing leaves the model's current value
        // untouched instead of resetting it.
        if (tempData["ProxyEnabled"] is not null)
        {
            // `Convert` handles values that TempData may hold as strings, for example "true"
            // becomes true and "8080" becomes 8080.
            dataBaseViewModel.LoginModelDB.ProxyEnabled = Convert.ToBoolean(tempData["ProxyEnabled"]);
        }
        if (tempData["ProxyUser"] is not null)
        {
            dataBaseViewModel.LoginModelDB.ProxyUser = tempData["ProxyUser"]!.ToString()!;
        }
        if (tempData["ProxyPassword"] is not null)
        {
            dataBaseViewModel.LoginModelDB.ProxyPassword = tempData["ProxyPassword"]!.ToString()!;
        }
        if (tempData["ProxyPort"] is not null)
        {
            dataBaseViewModel.LoginModelDB.ProxyPort = Convert.ToInt32(tempData["ProxyPort"]);
        }
        if (tempData["ProxyServer"] is not null)
        {
            dataBaseViewModel.LoginModelDB.ProxyServer = tempData["ProxyServer"]!.ToString()!;
        }
        if (tempData["ProxyUser"] is not null)
        {
            dataBaseViewModel.LoginModelDB.ProxyUser = tempData["ProxyUser"]!.ToString()!;
        }
        if (tempData["ProxyUserDomain"] is not null)
        {
            dataBaseViewModel.LoginModelDB.ProxyUserDomain = tempData["ProxyUserDomain"]!.ToString()!;
        }

        return dataBaseViewModel;
    }
}
