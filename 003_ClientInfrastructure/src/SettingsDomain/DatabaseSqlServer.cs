/*
 * Runs the SQL Server side of the database lifecycle. It checks whether the ClientDB database
 * exists, creates it and runs the default scripts, and applies update scripts with version
 * logging. It also runs ad-hoc queries through the unit of work's EF context. Creation and the
 * existence check use a separate ADO.NET connection without an initial catalog, because the
 * database may not exist yet. Schema work runs inside an EF execution strategy with one
 * transaction. Backup, vacuum and the corrupted-database check are no-ops or pass-throughs here.
 */
using Client.VALNENEX.Context;
using Client.Common.Helpers;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Tools;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using System.Data;
using System.Data.Common;

namespace Client.Infrastructure.SettingsDomain
{
    public class DatabaseSqlServer : Database
    {
        /// <summary>
        /// Concatenated straight into CREATE DATABASE and the sys.databases query, so it must stay
        /// a plain identifier.
        /// </summary>
        private const string DATABASE_NAME = "ClientDB";
        public DatabaseSqlServer(IUnitOfWork unitOfWork) : base(unitOfWork) { }
        /// <summary>
        /// Copies the context's connection string. When dataBaseExists is false it clears
        /// InitialCatalog, so the connection reaches the server even before ClientDB exists. The
        /// returned command's connection is already open; the caller owns and disposes both.
        /// </summary>
        private async Task<SqlCommand> CreateCommandAsync(string commandSQL, bool dataBaseExists)
        {
            var context = await _unitOfWork.GetContextAsync();
            var strBuilder = new SqlConnectionStringBuilder { ConnectionString = context.Database.GetDbConnection().ConnectionString };
            if (!dataBaseExists)
            {
                strBuilder.InitialCatalog = string.Empty;
            }
            var sqlConnection = new SqlConnection { ConnectionString = strBuilder.ConnectionString };
            var sqlcommand = new SqlCommand { Connection = sqlConnection, CommandText = commandSQL };
            await sqlConnection.OpenAsync();

            return sqlcommand;
        }
        /// <summary>
        /// Sets the timeout before EnsureDeletedAsync so a slow drop is not cut short; it deletes
        /// whatever database the context points at.
        /// </summary>
        private async Task DropDatabaseAsync(int commandTimeout)
        {
            var context = await _unitOfWork.GetContextAsync();
            context.Database.SetCommandTimeout(commandTimeout);
            await context.Database.EnsureDeletedAsync();
        }
        /// <summary>
        /// Returns false when a script fails, after rolling back; later scripts are not run. Any
        /// other exception is rolled back, logged and rethrown. Version info is logged and stored
        /// only when there was at least one script.
        /// </summary>
        public override async Task<bool> AtualizaDataBaseAsync()
        {
            var context = await _unitOfWork.GetContextAsync();

            return await context.Database.CreateExecutionStrategy().Execute(async () =>
            {
                try
                {
                    var scripts = await GetScriptDatabaseUpdateAsync();
                    var hasScriptsToUpdate = scripts.Count > 0;

                    // The transaction opens even with no scripts; it is then committed empty.
                    await context.Database.BeginTransactionAsync();

                    if (hasScriptsToUpdate)
                    {
                        await VersionInfo.LogVersionAsync("Informações da versão antes da atualização:", _unitOfWork);
                    }
                    foreach (var sql in scripts)
                    {
                        LogHelper.GravaLog("XXXX", "DatabaseSqlServer.AtualizaDataBase", " SQL=" + sql);

                        try
                        {
                            await context.Database.ExecuteSqlRawAsync(sql);
                        }
                        catch (Exception ex)
                        {
                            await context.Database.RollbackTransactionAsync();

                            LogHelper.GravaLog("XXXX", "DatabaseSqlite.AtualizaDataBase", $" Erro: {ex} SQL={sql}");

                            return false;
                        }
                    }

                    // Committed only if a transaction is still active on the context.
                    if (context.Database.CurrentTransaction != null)
                    {
                        await context.Database.CommitTransactionAsync();
                    }

                    if (hasScriptsToUpdate)
                    {
                        // Runs after the commit, so the version update is not part of the script
                        // transaction.
                        await VersionInfo.UpdateConfiguracoesDatabaseVersionAsync(_unitOfWork, VersionInfo.ClientApplicationVersion.ToString(), hasScriptsToUpdate);

                        await VersionInfo.LogVersionAsync("Informações da versão após atualização:", _unitOfWork);
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    await context.Database.RollbackTransactionAsync();

                    LogHelper.GravaLog("XXXX", "DatabaseSqlServer.AtualizaDataBase", $" Mensagem={ex.Message} Erro={ex}");

                    throw;
                }
            });
        }
        public override Task BackupAntesAtualizacaoAsync(bool GeraArquivoNome = false)
        {
            return Task.CompletedTask;
        }
        /// <summary>
        /// Uses the catalog-less connection because the database it creates does not exist yet.
        /// </summary>
        public async Task CreateDatabaseAsync(int commandTimeout)
        {
            var sqlCreateDBQuery = $"CREATE DATABASE {DATABASE_NAME}";

            using var cmdCreateDatabase = await CreateCommandAsync(sqlCreateDBQuery, false);
            // Disposed separately since disposing the command does not close its connection.
            using var connCreateDatabase = cmdCreateDatabase.Connection;
            cmdCreateDatabase.CommandTimeout = commandTimeout;

            await cmdCreateDatabase.ExecuteNonQueryAsync();
        }

        /// <summary>
        /// Returns the first column of the first row as text, or null when there are no rows. A
        /// database NULL yields an empty string. The context connection is opened if needed and
        /// left open.
        /// </summary>
        public override async Task<string?> ExecGetQueryAsync(string query, string sThread = "")
        {
            LogHelper.GravaLog(sThread == "" ? "XXXX" : sThread, "DatabaseSqlServer.ExecGetQuery", " SQL=" + query);
            try
            {
                var context = await _unitOfWork.GetContextAsync();
                if (context.Database.GetDbConnection().State != ConnectionState.Open)
                {
                    await context.Database.GetDbConnection().OpenAsync();
                }
                using (var command = context.Database.GetDbConnection().CreateCommand())
                {
                    command.CommandText = query;

                    using (var reader = await command.ExecuteReaderAsync())
                    {
                        if (await reader.ReadAsync())
                        {
                            return reader[0].ToString();
                        }
                        return null;
                    }
                }
            }
            catch (Exception ie)
            {
                LogHelper.GravaLog("XXXX", "DatabaseSqlServer.ExecGetQuery", $" Mensagem={ie.Message} Erro={ie}");

                throw;
            }

        }
        /// <summary>
        /// Passes the table name back unchanged; no corruption check is made for SQL Server.
        /// </summary>
        public override Task<string?> ExecGetQueryBDCorrompidoAsync(string sTabela, string sThread)
        {
            return Task.FromResult<string?>(sTabela);
        }
        /// <summary>
        /// Returns the affected-row count reported by ExecuteSqlRawAsync.
        /// </summary>
        public override async Task<int> ExecNonQueryAsync(string sql, string sThread = "")
        {
            try
            {
                LogHelper.GravaLog(string.IsNullOrWhiteSpace(sThread) ? "XXXX" : sThread, "DatabaseSqlServer.ExecNonQuery", " SQL=" + sql);
                var context = await _unitOfWork.GetContextAsync();
                return await context.Database.ExecuteSqlRawAsync(sql);
            }
            catch (Exception ex)
            {
                LogHelper.GravaLog("XXXX", "DatabaseSqlServer.ExecNonQuery", $" Mensagem={ex.Message} Erro={ex}");

                throw;
            }

        }
        public override Task ExecutaVacumAsync()
        {
            return Task.CompletedTask;
        }
        /// <summary>
        /// Creates ClientDB, then runs every default script in one transaction. On any failure it
        /// rolls back and drops the database, so a later existence check does not find a partly
        /// built one. The error is logged and rethrown. The installed version is logged only after
        /// a successful commit.
        /// </summary>
        public override async Task GerarDataBaseAsync()
        {
            try
            {
                // A timeout of 0 lets both database creation and the scripts run without a time
                // limit.
                var commandTimeout = 0;
                await CreateDatabaseAsync(commandTimeout);
                var context = await _unitOfWork.GetContextAsync();
                await context.Database.CreateExecutionStrategy().Execute(async () =>
                {
                    var transaction = await context.Database.BeginTransactionAsync();
                    try
                    {
                        context.Database.SetCommandTimeout(commandTimeout);
                        // Runs on the transaction's open connection before the scripts, so date
                        // strings in them are read year-month-day for that session.
                        await SetDateTimeLanguageAsync();
                        try
                        {
                            var sqls = await GetScriptsDatabaseDefaultAsync();
                            foreach (var sql in sqls)
                            {
                                LogHelper.GravaLog("XXXX", "DatabaseSqlServer.GerarDataBase", " SQL=" + sql);
                                await context.Database.ExecuteSqlRawAsync(sql);
                            }
                            await transaction.CommitAsync();
                        }
                        catch
                        {
                            await transaction.RollbackAsync();
                            // Uses its own 180-second timeout instead of the unlimited one used
                            // for creation.
                            await DropDatabaseAsync(180);
                            throw;
                        };
                        await VersionInfo.LogVersionAsync("Informações da versão instalada:", _unitOfWork);
                    }
                    finally
                    {
                        if (transaction != null)
                            await transaction.DisposeAsync();
                    };
                });
            }
            catch (Exception ex)
            {
                LogHelper.GravaLog("XXXX", "DatabaseSqlServer.GerarDataBase", $" Mensagem={ex.Message} Erro={ex}");

                throw;
            }
        }
        /// <summary>
        /// SET DATEFORMAT lasts for the session, so it only affects commands sent on the same open
        /// connection afterwards.
        /// </summary>
        public async Task SetDateTimeLanguageAsync()
        {
            try
            {
                var sql = $"SET DATEFORMAT ymd";
                var context = await _unitOfWork.GetContextAsync();
                await context.Database.ExecuteSqlRawAsync(sql);
                LogHelper.GravaLog("XXXX", "DatabaseSqlServer.SetDateTimeLanguage", " SQL=" + sql);
            }
            catch (Exception ex)
            {
                LogHelper.GravaLog("XXXX", "DatabaseSqlServer.SetDateTimeLanguage", $" Mensagem={ex.Message} Erro={ex}");

                throw;
            }

        }
        /// <summary>
        /// A database exists when sys.databases returns a positive database_id. A missing row gives
        /// null, which becomes 0 and so false. Any exception is logged and also gives false.
        /// </summary>
        public override async Task<bool> VerificaSeExisteBancoDeDadosAsync()
        {
            var result = false;
            try
            {
                var sqlDatabaseExistsQuery = "SELECT database_id FROM sys.databases WHERE Name = '" + DATABASE_NAME + "'";
                using var cmdDatabaseExists = await CreateCommandAsync(sqlDatabaseExistsQuery, false);
                using var connDatabaseExists = cmdDatabaseExists.Connection;
                LogHelper.GravaLog("XXXX", "DatabaseSqlServer.VerificaSeExisteBancoDeDados", " SQL=" + sqlDatabaseExistsQuery);
                var databaseId = await cmdDatabaseExists.ExecuteScalarAsync();

                var intId = 0;
                if (databaseId != null)
                {
                    int.TryParse(databaseId.ToString(), out intId);
                }
                result = intId > 0;
            }
            catch (Exception ex)
            {
                LogHelper.GravaLog("XXXX", "DatabaseSqlServer.VerificaSeExisteBancoDeDados", $" Mensagem={ex.Message} Erro={ex}");
            }
            return result;
        }
    }
}
