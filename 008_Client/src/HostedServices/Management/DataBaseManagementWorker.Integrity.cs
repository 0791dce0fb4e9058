using Client.Common.Models;
using Client.Extensions;
using Client.Infrastructure;
using Client.Infrastructure.Interfaces.Repositories;
using Microsoft.Extensions.Logging;

namespace Client.HostedServices.Management;

/// <summary>
/// The integrity half of the database start: creates a missing database with the schema scripts,
/// brings it to the application version and records the outcome in ClientParameters.
/// </summary>
public partial class DataBaseManagementWorker
{
    private async Task CheckDataBaseIntegrityAsync(IUnitOfWork unitOfWork)
    {
        var databaseFactory = DatabaseFactory.Create(unitOfWork);
        var dbExists = await databaseFactory.VerificaSeExisteBancoDeDadosAsync();

        // An empty SQLite file left by an interrupted creation is deleted and created again.
        if (unitOfWork.IsSqlite)
            dbExists = RemoveDataBaseInvalid(dbExists);

        if (dbExists is false)
        {
            ClientParameters.SetDataBaseStatus(DataBaseStatus.Creating);
            await databaseFactory.GerarDataBaseAsync();
            ClientParameters.SetDataBaseStatus(DataBaseStatus.Created);
        }

        ClientParameters.SetDataBaseStatus(DataBaseStatus.Updating);
        var dataBaseTools = new DataBaseTools(unitOfWork,
            (message, memberName) => _logger.LogAsInformation(message, memberName),
            (exception, message, memberName) => _logger.LogAsError(exception, message, memberName));
        await dataBaseTools.UpdateDataBaseAsync();
        ClientParameters.SetDataBaseStatus(dataBaseTools.GetDataBaseStatus());
    }
}
