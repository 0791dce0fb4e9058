/*
 * Every 30 minutes, copies the SQLite database used by the unit of work into a fixed file under a
 * configured backup folder. ExecuteRecurrenceAsync proceeds only for SQLite storage with a
 * non-empty pathBackup. GerarBackupAsync then normalizes the folder and creates it, and
 * BackupSqliteAsync copies the data with the SQLite online backup over the EF Core context's own
 * connection. Failures are logged and left for the next cycle.
 */
using Client.Common.Interfaces;
using Client.Extensions;
using Client.Tools.Extensions;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Client.HostedServices
{
    public class ProcessarBackupWorker : BackgroundRecurrentWorker
    {

        private async Task BackupSqliteAsync(string backupDestinationPath)
        {
            var context = await this._unitOfWork.GetContextAsync();

            // Wrap the primary EF Core connection in a SqliteConnection and cast it for proper type support
            var connectionDefault = context.Database.GetDbConnection() as SqliteConnection;

            // Create the connection for the destination database, which in this case, is a file on disk
            var connectionDestination = new SqliteConnection(@"DataSource =" + backupDestinationPath);

            // Open the connections, perform the backup, close the connections
            try
            {
                // Opened only when closed, since the EF context may already hold it open. It is
                // closed afterwards on both the success and the failure paths.
                if (connectionDefault.State == System.Data.ConnectionState.Closed)
                {
                    await connectionDefault.OpenAsync();
                }

                connectionDefault.BackupDatabase(connectionDestination);

                await connectionDefault.CloseAsync();

                this.LogAsInformation("Backup do banco de dados realizado em " + backupDestinationPath);

            }
            catch
            {
                // Any exception is swallowed here and logged at information level, so backup
                // failures never reach the error log in GerarBackupAsync.
                await connectionDefault.CloseAsync();
                this.LogAsInformation("Falha ao tentar realizar o backup. Uma nova tentativa será realizada em breve.");
            }
        }

        private async Task GerarBackupAsync(string path)
        {
            try
            {
                // A null or empty path ends the run without logging.
                if (string.IsNullOrEmpty(path))
                {
                    return;
                }

                // Forward slashes become backslashes and a trailing backslash is added, so
                // C:/dados/bkp becomes C:\dados\bkp\.
                path = path.Replace("/", "\\");

                // The Substring call reads only the last character, because its start is Length -
                // 1 and its length works out to 1.
                if (!path.Substring(path.Length - 1, path.Length - (path.Length - 1)).Equals("\\"))
                {
                    path = path + "\\";
                }

                // Directory.CreateDirectory also creates any missing parent folders on first use.
                if (!System.IO.Directory.Exists(path.NormalizeToOSPlatform()))
                {
                    System.IO.Directory.CreateDirectory(path.NormalizeToOSPlatform());
                }

                // With a fixed name, every run writes to the same backup file rather than keeping
                // a history.
                var fileName = $"ClientDB_Backup.sqlite";
                var pathDestination = PathExtensions.CombineOSPlatform(new[] { path, fileName });
                await BackupSqliteAsync(pathDestination);
            }
            catch (System.Exception ex)
            {
                this.LogAsError(ex, "Erro inesperado");
            }
        }

        private async Task ProcessarBackupAsync(string pathBackup)
        {
            this.LogAsInformation("Processar Backup (START)");
            await GerarBackupAsync(pathBackup);
            this.LogAsInformation("Processar Backup (END)");
        }

        protected override async Task ExecuteRecurrenceAsync(CancellationToken stoppingToken)
        {
            // Backups apply only to SQLite storage, which BackupSqliteAsync needs for its
            // SqliteConnection cast.
            if (!this._unitOfWork.IsSqlite)
            {
                return;
            }
            var configuracao = await this._unitOfWork.ConfiguracaoRepository.GetConfiguracoesAsync();
            var pathbackup = configuracao.pathBackup;

            // The backup stays off until pathBackup is configured.
            if (string.IsNullOrEmpty(pathbackup))
            {
                return;
            }

            await ProcessarBackupAsync(pathbackup);
        }

        protected override TimeSpan IntervalConfiguration()
        {
            return TimeSpan.FromMinutes(30);
        }

        public ProcessarBackupWorker(
            Microsoft.Extensions.Logging.ILogger<ProcessarBackupWorker> logger,
            IServiceScopeFactory serviceScopeFactory,
            IHttpClientEvo httpClientEvo) : base(logger, serviceScopeFactory, httpClientEvo)
        {
            logger.InitializeContextId();
        }
    }
}
