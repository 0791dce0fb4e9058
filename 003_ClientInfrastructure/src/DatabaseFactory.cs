/*
 * Chooses a SQLite or SQL Server database client from the unit of work and forwards the schema,
 * maintenance and query calls to it. Creating or updating the database first refreshes VersionInfo
 * with the unit of work; the other calls pass straight through.
 */
using Client.Common.Models;
using Client.Infrastructure.Interfaces;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.SettingsDomain;

namespace Client.Infrastructure
{
    public class DatabaseFactory
    {
        private readonly IDatabaseClient _database;
        private readonly IUnitOfWork _unitOfWork;

        public DatabaseFactory(IUnitOfWork unitOfWork, IDatabaseClient database)
        {
            _database = database;
            _unitOfWork = unitOfWork;
        }

        public static DatabaseFactory Create(IUnitOfWork unitOfWork)
        {
            // IsSqlite true selects the SQLite client; otherwise the SQL Server client is used.
            IDatabaseClient database = unitOfWork.IsSqlite ? new DatabaseSqlite(unitOfWork) : new DatabaseSqlServer(unitOfWork);
            return new DatabaseFactory(unitOfWork, database);
        }

        public async Task<bool> AtualizaDataBaseAsync()
        {
            await VersionInfo.RefreshAsync(_unitOfWork);
            // VersionInfo is refreshed before the client updates the database.
            return await _database.AtualizaDataBaseAsync();
        }

        public async Task CleanDataBaseAsync()
        {
            await _database.CleanDataBase();
        }

        public async Task<string> ExecGetQueryBDCorrompidoAsync(string sTabela, string sThread)
        {
            return await _database.ExecGetQueryBDCorrompidoAsync(sTabela, sThread);
        }

        /// <summary>
        /// Returns the count that the client's non-query reports; sThread defaults to an empty
        /// string.
        /// </summary>
        public async Task<int> ExecutaComandoAsync(string sql, string sThread = "")
        {
            return await _database.ExecNonQueryAsync(sql, sThread);
        }

        public async Task GerarDataBaseAsync()
        {
            await VersionInfo.RefreshAsync(_unitOfWork);
            await _database.GerarDataBaseAsync();
        }

        public async Task<bool> VerificaSeExisteBancoDeDadosAsync()
        {
            return await _database.VerificaSeExisteBancoDeDadosAsync();
        }
    }
}
