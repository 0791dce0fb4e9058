/*
 * Provides the SQLite side of database setup and maintenance: creating the database file,
 * upgrading it, backing it up, running raw SQL, and probing a possibly corrupt file. All access
 * goes through the context held by _unitOfWork, which is shared by every method. Creation and
 * upgrade first switch the file to WAL journaling, and upgrades also vacuum before any scripts
 * run. Upgrade scripts then execute inside one transaction that is rolled back on the first
 * failure. Marker files tie the pieces together: BD_CORROMPIDO<date>.TXT is written after a
 * malformed-image error, and ARQUIVO_BACKUP.txt records the last named backup, which
 * ExecGetQueryAsync adds to its log when a marker exists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading.Tasks;
using Client.VALNENEX.Context;
using Client.Common.Helpers;
using Client.Tools.Extensions;
using Client.Tools.IO;
using Client.Infrastructure.Interfaces.Repositories;
using Microsoft.EntityFrameworkCore;

namespace Client.Infrastructure.SettingsDomain
{
    /// <summary>
    /// Overrides the upgrade, backup, query and creation operations declared by Database. The
    /// database file is always named ClientDB.sqlite inside AppDirectories.DataBase.
    /// </summary>
    public class DatabaseSqlite : Database
    {
        public DatabaseSqlite(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        #region Validações e funções executadas antes ou após atualização
        private async Task ExecuteJournalModeCommandAsync() 
        {
            try
            {
                LogHelper.GravaLog("XXXX", "DatabaseSqlite.journal_mode", $" Executando", true);

                #region Define o modo de gravação como WAL (https://www.sqlite.org/wal.html)
                // In SQLite, WAL mode is stored in the database file itself, so setting it once
                // carries over to later connections.
                await (await _unitOfWork.GetContextAsync()).Database.ExecuteSqlRawAsync("PRAGMA journal_mode=WAL");
                #endregion
            }
            catch (Exception ex)
            {
                LogHelper.GravaLog("XXXX", "DatabaseSqlite.journal_mode", $" Erro{ex}", true);
            }
        }

        /// <summary>
        /// Any failure is logged and swallowed, so AtualizaDataBaseAsync goes on to its scripts
        /// even when the vacuum fails.
        /// </summary>
        private async Task ExecuteVacuumCommandAsync()
        {
            #region Limpezas no banco de dados
            try
            {
                LogHelper.GravaLog("XXXX", "DatabaseSqlite.Vacuum", $" Executando", true);

                #region Efetuar uma limpeza do banco para evitar problemas de espaços não utilizados, o que pode deixar o banco com o tamanho inferior ao que precisa.
                //Isso evitar 'Erro: SQLite Error 13: 'database or disk is full'' em alguns clientes
                await (await _unitOfWork.GetContextAsync()).Database.ExecuteSqlRawAsync("VACUUM");
                #endregion
            }
            catch (Exception ex)
            {
                LogHelper.GravaLog("XXXX", "DatabaseSqlite.Vacuum", $" Erro{ex}", true);
                // The full exception text is searched, inner exceptions included. The marker name
                // puts the integer year before the zero-padded month and day, which are strings,
                // so the whole expression becomes concatenation rather than addition: month 3 and
                // day 5 give the four-digit year followed by 0305.
                if (ex.ToString().Contains("The database disk image is malformed"))
                {
                    //Caso que esta corrompido o banco de dados, deixa um aviso
                    await File.WriteAllTextAsync(PathExtensions.CombineOSPlatform(new[] { AppDirectories.Log, Environment.MachineName, $"BD_CORROMPIDO{DateTime.Today.Year + DateTime.Today.Month.ToString().PadLeft(2, '0') + DateTime.Today.Day.ToString().PadLeft(2, '0')}.TXT" }), "Banco");
                }                
            }
            #endregion

            LogHelper.GravaLog("XXXX", "DatabaseSqlite.Vacuum", $" Finalizado", true);
        }
        #endregion

        /// <summary>
        /// Runs only the scripts returned by GetScriptDatabaseUpdateAsync, in order, in a single
        /// transaction. Any script failure rolls back and rethrows, so the method either applies
        /// every script or propagates the error. In the shown code it never returns false.
        /// </summary>
        public override async Task<bool> AtualizaDataBaseAsync()
        {

            await ExecuteJournalModeCommandAsync();
            await ExecuteVacuumCommandAsync();

            List<string> scripts = await GetScriptDatabaseUpdateAsync();
            bool hasScriptsToUpdate = scripts.Count > 0;

            ClientCoreDBContext context = await _unitOfWork.GetContextAsync();
            // The transaction is opened even when the script list is empty, and it is still
            // committed below.
            await context.Database.BeginTransactionAsync();

            if (hasScriptsToUpdate)
            {
                await VersionInfo.LogVersionAsync("Informações da versão antes da atualização:", _unitOfWork);
            }

            foreach (string sql in scripts)
            {
                try
                {
                    LogHelper.GravaLog("XXXX", "DatabaseSqlite.AtualizaDataBase", " SQL=" + sql, true);
                    await context.Database.ExecuteSqlRawAsync(sql);
                }
                catch (Exception ex)
                {
                    LogHelper.GravaLog("XXXX", "DatabaseSqlite.AtualizaDataBase", $"Erro: {ex} sqlUtilizado{sql}", true);
                    // Rolling back before the rethrow undoes scripts that had already succeeded in
                    // this batch. The version update further down is also skipped, so the next
                    // start sees the same pending scripts again.
                    await context.Database.RollbackTransactionAsync();
                    throw;
                }
            }

            // Committed only when a transaction is still active on the context.
            if (context.Database.CurrentTransaction != null)
            {
                await context.Database.CommitTransactionAsync();
            }

            if (hasScriptsToUpdate)
            {
                // Atualiza a versão atual, disponivel para identificação dos scripts executados em caso de BKP
                await VersionInfo.UpdateConfiguracoesDatabaseVersionAsync(_unitOfWork, VersionInfo.ClientApplicationVersion.ToString(), hasScriptsToUpdate);
                await VersionInfo.LogVersionAsync("Informações da versão após atualização:", _unitOfWork);
            }
            return true;
        }

        /// <summary>
        /// Copies ClientDB.sqlite to ClientDB_ plus a 14-digit local timestamp, overwriting any
        /// file of that name. With GeraArquivoNome the copy ends in .tst, and its name without
        /// extension is written to ARQUIVO_BACKUP.txt.
        /// </summary>
        public override async Task BackupAntesAtualizacaoAsync(bool GeraArquivoNome = false)
        {
            string databaseDirectory = AppDirectories.DataBase;

            // Verifica se o diretório existe, se não, cria o diretório
            if (!Directory.Exists(databaseDirectory))
            {
                Directory.CreateDirectory(databaseDirectory);
            }

            // The name has one-second resolution, so two backups taken within the same second
            // share a name, and the second copy replaces the first.
            string backupFileName = $"ClientDB_{DateTime.Now.ToString("yyyyMMddHHmmss")}";

            // Define a extensão do arquivo de backup. Se GeraArquivoNome for verdadeiro, use .tst, caso contrário, use .sqlite.
            string extension = GeraArquivoNome ? ".tst" : ".sqlite";

            // Cria o arquivo de backup no diretório de backup.
            File.Copy(PathExtensions.CombineOSPlatform(new[] { databaseDirectory, "ClientDB.sqlite" }), PathExtensions.CombineOSPlatform(new[] { databaseDirectory, $"{backupFileName}{extension}" }), true);

            if (GeraArquivoNome)
            {
                // Only the base name is stored, with no extension or directory. ExecGetQueryAsync
                // reads the first line of this file back for its log entry.
                await File.WriteAllTextAsync(PathExtensions.CombineOSPlatform(new[] { databaseDirectory, $"ARQUIVO_BACKUP.txt" }) ,backupFileName);
            }
        }

        /// <summary>
        /// Returns the first column of the first row as a string. It returns an empty string when
        /// there are no rows, and a NULL value also becomes an empty string through
        /// DBNull.ToString.
        /// </summary>
        public override async Task<string> ExecGetQueryAsync(string query, string sThread = "")
        {
            string dataBaseDirectory = AppDirectories.DataBase;
            string sErroBanco = $"BD_CORROMPIDO{DateTime.Today.Year + DateTime.Today.Month.ToString().PadLeft(2, '0') + DateTime.Today.Day.ToString().PadLeft(2, '0')}.TXT";
            string fileNameBackup = "";

            if (File.Exists(PathExtensions.CombineOSPlatform(new[] { dataBaseDirectory, sErroBanco })))
            {
                fileNameBackup = (await File.ReadAllLinesAsync(PathExtensions.CombineOSPlatform(new[] { dataBaseDirectory, $"ARQUIVO_BACKUP.txt" })))[0];
            }
            LogHelper.GravaLog(sThread == "" ? "XXXX" : sThread, "DatabaseSqlite.ExecGetQuery", $"SQL=" + query + (fileNameBackup == "" ? "" : $" SQLite="+fileNameBackup), true);

            string retorno = "";

            ClientCoreDBContext context = await _unitOfWork.GetContextAsync();
            var connection = context.Database.GetDbConnection();

            if (connection.State == ConnectionState.Closed)
            {
                await connection.OpenAsync();
            }
            using var command = connection.CreateCommand();
            command.CommandText = query;
            using var rd = await command.ExecuteReaderAsync();

            if (await rd.ReadAsync())
            {
                retorno = rd[0].ToString();
            }

            // The connection is closed after the read whether this method opened it or found it
            // already open.
            if (connection.State == ConnectionState.Open)
            {
                await connection.CloseAsync();
            }
            return retorno;
        }

        /// <summary>
        /// Runs SELECT COUNT(*) over each entry in the list, in order, logging each count. Some
        /// entries carry a WHERE clause on a column, which makes SQLite read that column's data
        /// instead of only counting rows. The incoming sTabela value is overwritten before use, so
        /// on success the method returns the last entry, RetornoConsulta.
        /// </summary>
        public override async Task<string> ExecGetQueryBDCorrompidoAsync(string sTabela, string sThread)
        {
            // Each string is appended directly after FROM, so an entry can be a bare table name or
            // a table name followed by a WHERE clause. The list is fixed here and never empty.
            List<string> oTabelas = new()
            {
                "autorizacoesPendentes", "autorizacoesPendentes where lx_status IS NOT NULL", 
                "notaProcessoIncompleto", "notaProcessoIncompleto WHERE LX_STATUS_NOTA IS NOT NULL", 
                "notassolicitadas", "notassolicitadas WHERE ERRO IS NOT NULL", 
                "RetornoAutorizacoes", "RetornoAutorizacoes WHERE SITUACAO IS NOT NULL", "RetornoAutorizacoes WHERE CodStatus IN('M0009', 'M0013', 'M0014', 'M0015', 'M0019', 'M0034') AND situacao IN(1, 5)",
                "json", "json WHERE NUMERONOTA IS NOT NULL", "administradoras",
                "autenticacao", "comunicacoes", "comunicacoesHist", "configuracoes", "contingenciaOffHistSet",
                "dadosPagamentoCartao", "emissorPrincipal", "emit", "emit where CNPJ IS NOT NULL", 
                "erros_SAT", "Excesso", "fabricantes_autorizados", 
                "fabricantes_autorizados WHERE NOME_FABRICANTE IS NOT NULL", "historicoJson",
                "hostComunicacaoSAT", "IntegracaoSAP", "Lote", "Lote WHERE ID_NOTA IS NOT NULL",
                "modeloSAT", "requisicaoIntegrador",
                "requisicaoIntegrador WHERE CNPJ IS NOT NULL", "requisicaoSAT", "requisicaoSAT WHERE NROSERIESAT IS NOT NULL", 
                "RetornoTempoMedio", "status_sefaz", "RetornoConsulta"
            };

            ClientCoreDBContext context = await _unitOfWork.GetContextAsync();

            try
            {
            foreach (string oTab in oTabelas)
            {
                // Reopened on every pass because the connection is closed at the end of each
                // iteration.
                await OpenDbConnectionAsync(context);
                // sTabela is updated before the query runs, so on an exception it still holds the
                // failing entry, which the catch below logs before the error goes on to the caller.
                sTabela = oTab;
                string query = "SELECT COUNT(*) FROM " + oTab;
                using var command = context.Database.GetDbConnection().CreateCommand();
                command.CommandText = query;
                using var rd = await command.ExecuteReaderAsync();

                if (await rd.ReadAsync())
                {
                    string sQtde = rd[0].ToString();
                    LogHelper.GravaLog(sThread == "" ? "XXXX" : sThread, "DatabaseSqlite.ExecGetQuery", $" SQL=" + query + " Qtde=" + sQtde, false);
                }

                await CloseDbConnectionAsync(context);
            }
            }
            catch (Exception ex)
            {
                LogHelper.GravaLog(sThread == "" ? "XXXX" : sThread, "DatabaseSqlite.ExecGetQuery", $" Tabela=" + sTabela + $" Erro={ex}", true);
                throw;
            }

            return sTabela;
        }

        /// <summary>
        /// Returns the affected-row count reported by ExecuteSqlRawAsync, with the SQL logged
        /// before it runs. No transaction is opened here.
        /// </summary>
        public override async Task<int> ExecNonQueryAsync(string sql, string sThread = "")
        {
            LogHelper.GravaLog(sThread == "" ? "XXXX" : sThread, "DatabaseSqlite.ExecNonQuery", $"SQL=" + sql, true);

            return await (await _unitOfWork.GetContextAsync()).Database.ExecuteSqlRawAsync(sql);
        }

        /// <summary>
        /// Public counterpart of ExecuteVacuumCommandAsync with the same marker logic, except that
        /// only ex.Message is logged here.
        /// </summary>
        public override async Task ExecutaVacumAsync()
        {
            #region Limpezas no banco de dados
            LogHelper.GravaLog("XXXX", "DatabaseSqlite.ExecutaVacum", $" Executando", true);
            try
            {
                //Efetuar uma limpeza do banco para evitar problemas de espaços não utilizados, o que pode deixar o banco com o tamanho inferior ao que precisa.
                //Isso evitar 'Erro: SQLite Error 13: 'database or disk is full'' em alguns clientes
                await (await _unitOfWork.GetContextAsync()).Database.ExecuteSqlRawAsync("VACUUM");
            }
            catch (Exception ex)
            {
                LogHelper.GravaLog("XXXX", "DatabaseSqlite.ExecutaVacum", " Erro " + ex.Message, true);

                if (ex.ToString().Contains("The database disk image is malformed"))
                {
                    //Caso que esta corrompido o banco de dados, deixa um aviso
                    await File.WriteAllTextAsync(PathExtensions.CombineOSPlatform(new[] { AppDirectories.Log, Environment.MachineName, $"BD_CORROMPIDO{DateTime.Today.Year + DateTime.Today.Month.ToString().PadLeft(2, '0') + DateTime.Today.Day.ToString().PadLeft(2, '0')}.TXT" }), "Banco");
                }
            }
            #endregion

            LogHelper.GravaLog("XXXX", "DatabaseSqlite.ExecutaVacum", $" Finalizado", true);
        }

        /// <summary>
        /// File.Create produces an empty file, truncating an existing one, and Close releases the
        /// handle so SQLite can open it. The default scripts then run without a transaction, so a
        /// failure partway leaves a partly built database before the rethrow.
        /// </summary>
        public override async Task GerarDataBaseAsync()
        {
            string databaseDirectory = AppDirectories.DataBase;
            string databasePath = PathExtensions.CombineOSPlatform(new[] { databaseDirectory, "ClientDB.sqlite" });

            try
            {
                // Cria o arquivo de banco de dados
                File.Create(databasePath).Close();
                // WAL is set on the new, empty file before any table is created.
                await ExecuteJournalModeCommandAsync();

                List<string> scripts = await GetScriptsDatabaseDefaultAsync();

                // Obter o contexto fora do loop
                ClientCoreDBContext context = await _unitOfWork.GetContextAsync();

                foreach (string sql in scripts)
                {
                    // Executar o comando SQL
                    LogHelper.GravaLog("XXXX", "DatabaseSqlite.GerarDataBase", "SQL=" + sql, true);
                    await context.Database.ExecuteSqlRawAsync(sql);
                }

                await VersionInfo.LogVersionAsync("Informações da versão instalada:", _unitOfWork);
            }
            catch (Exception ex)
            {
                LogHelper.GravaLog("XXXX", "DatabaseSqlite.GerarDataBase", " Mensagem=" + ex.Message + $" Erro={ex}", true);
                // Re-lançar a exceção após o log para manter a stack trace
                throw;
            }
        }

        /// <summary>
        /// Creating the directory is a side effect even when the answer is false. The check itself
        /// is synchronous and its result is wrapped in a completed task.
        /// </summary>
        public override Task<bool> VerificaSeExisteBancoDeDadosAsync()
        {
            string databaseDirectory = AppDirectories.DataBase;

            // Verifica se o diretório existe, se não, cria o diretório
            if (!Directory.Exists(databaseDirectory))
            {
                Directory.CreateDirectory(databaseDirectory);
            }

            // Verifica se o arquivo de banco de dados existe
            string databasePath = PathExtensions.CombineOSPlatform(new[] { databaseDirectory, "ClientDB.sqlite" });
            return Task.FromResult(File.Exists(databasePath));
        }
    }
}
