/*
 * Reports database startup to clients over SignalR. It checks whether the client database exists,
 * either as a SQLite file or as a SQL Server database named ClientDB. It also relays the current
 * `ClientParameters.DataBaseStatus` as progress messages. `_initializationInfo` holds the message
 * and error for the service's lifetime; once an error is set, later broadcasts keep the earlier
 * message text.
 */
using Client.VALNENEX.Context;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Helpers.Initialization;
using Client.Infrastructure;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Services;
using Client.Interfaces;
using Client.Tools.IO;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using System;
using System.Threading.Tasks;

namespace Client.Services;

public class InitializationService : IInitializationService
{
    private readonly IHubContext<Hubs.InitializationHub>? _initializationHub;
    private readonly InitializationInfo _initializationInfo;
    private readonly ILoggerAdapter _loggerAdapter;
    private readonly IUnitOfWork _unitOfWork;

    public InitializationService(IHubContext<Hubs.InitializationHub>? initializationHub, ILoggerAdapter loggerAdapter, IUnitOfWork unitOfWork)
    {
        _initializationHub = initializationHub;
        _initializationInfo = new InitializationInfo();
        _loggerAdapter = loggerAdapter;
        _unitOfWork = unitOfWork;
    }

    /// <summary>
    /// Blanks the catalog so the query connects at server level and can run even when ClientDB does
    /// not exist yet. The connection is returned already open, inside the command.
    /// </summary>
    private async Task<SqlCommand> CreateSqlServerCommandAsync(string commandSQL)
    {
        var context = await _unitOfWork.GetContextAsync();

        // Cria uma instacia sem o nome do banco de dados
        var builder = new SqlConnectionStringBuilder(context.Database.GetDbConnection().ConnectionString)
        {
            InitialCatalog = string.Empty
        };

        var connection = new SqlConnection
        {
            ConnectionString = builder.ConnectionString
        };

        var command = new SqlCommand
        {
            Connection = connection,
            CommandText = commandSQL
        };
        await connection.OpenAsync();
        return command;
    }

    /// <summary>
    /// Creates the database directory as a side effect, then checks only for the file's presence.
    /// </summary>
    private static bool SqliteExists()
    {
        var dir = AppDirectories.DataBase;
        if (!System.IO.Directory.Exists(dir))
        {
            System.IO.Directory.CreateDirectory(dir);
        }

        var fileName = "ClientDB.sqlite";
        var filePath = Tools.Extensions.PathExtensions.CombineOSPlatform(dir, fileName);

        return System.IO.File.Exists(filePath);
    }

    private bool HasErrors()
    {
        if (!string.IsNullOrEmpty(_initializationInfo.ErrorMessage))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Treats any `database_id` above 0 as existing. No row gives a null scalar, so the result is
    /// false. A failed query also returns false, but it records `ErrorMessage`, which stops later
    /// messages from replacing the text.
    /// </summary>
    private async Task<bool> SQLServerExistsAsync()
    {
        var dbExists = false;
        var databaseID = 0;
        try
        {
            var commandSQL = "SELECT database_id FROM sys.databases WHERE Name = 'ClientDB'";

            _loggerAdapter.LogAsInformation($"Verificando a existência de um banco SQL Server: {commandSQL}", nameof(SQLServerExistsAsync));

            var command = await CreateSqlServerCommandAsync(commandSQL);
            var oDatabase = await command.ExecuteScalarAsync();
            if (oDatabase != null)
            {
                int.TryParse(oDatabase.ToString(), out databaseID);
            }
            if (databaseID > 0)
            {
                dbExists = true;
            }

        }
        catch (Exception ex)
        {
            const string errorMessage = "Ocorreu um erro ao verificar a existência de um banco SQL Server";
            _initializationInfo.ErrorMessage = errorMessage;
            _loggerAdapter.LogAsError(ex, errorMessage, nameof(SQLServerExistsAsync));
            dbExists = false;
        }

        return dbExists;
    }

    public async Task<bool> CheckIfDataBaseExistsAsync()
    {
        // The provider comes from the unit of work, so this check follows whichever database the
        // client is configured for.
        if (_unitOfWork.IsSqlite)
        {
            return SqliteExists();
        }

        return await SQLServerExistsAsync();
    }

    /// <summary>
    /// Keeps broadcasting until the status is UPDATED or COMPLETED. NOT_STARTED and ERROR each send
    /// once and leave the loop. GENERATING and UPDATING send their message again on every pass
    /// until another flow changes the status.
    /// </summary>
    public async Task<InitializationInfo> CheckUpdatingStatusAsync()
    {
        var notExistsMessage = "Redirecionando para a tela de login...";
        var creatingMessage = $"Criando o banco de dados para a versão {VersionInfo.ClientApplicationVersion}";
        var updatingMessage = $"Verificando atualização para o banco de dados da versão {VersionInfo.ClientApplicationVersion}";
        var errorMessage = $"Ocorreu um erro na aplicação. A criação do banco de dados não foi concluída";

        // The version number is built into the messages once, before the loop, so each repeat
        // sends the same text.
        while (ClientParameters.DataBaseStatus != DataBaseStatus.UPDATED && ClientParameters.DataBaseStatus != DataBaseStatus.COMPLETED)
        {
            if (ClientParameters.DataBaseStatus == DataBaseStatus.NOT_STARTED)
            {
                await SendMessageToClientAsync(notExistsMessage);
                break;
            }

            if (ClientParameters.DataBaseStatus == DataBaseStatus.GENERATING)
            {
                await SendMessageToClientAsync(creatingMessage);
            }

            if (ClientParameters.DataBaseStatus == DataBaseStatus.UPDATING)
            {
                await SendMessageToClientAsync(updatingMessage);
            }

            if (ClientParameters.DataBaseStatus == DataBaseStatus.ERROR)
            {
                await SendErrorMessageToClientAsync(errorMessage);
                break;
            }
        }
        return _initializationInfo;
    }

    public async Task SendErrorMessageToClientAsync(string message)
    {
        // Setting the error first makes `HasErrors` true, so the broadcast keeps the earlier
        // `Message`.
        _initializationInfo.ErrorMessage = message;
        await SendMessageToClientAsync();
    }

    public async Task SendMessageToClientAsync(string message = "")
    {
        if (!string.IsNullOrEmpty(message) && !HasErrors())
        {
            _initializationInfo.Message = message;
        }
        // Unlike the constructor parameter, there is no null check here, so the hub context must
        // have been supplied.
        await _initializationHub!.Clients.All.SendAsync("ReceiveMessage", _initializationInfo);
    }
}
