using Client.Infrastructure.Interfaces;
using Client.Infrastructure.Interfaces.Repositories;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using System.Threading.Tasks;
using System;
using Client.VALNENEX.Context;

namespace Client.Infrastructure.SettingsDomain
{
    public abstract partial class Database : IDatabaseClient
    {
        /// <summary>
        /// The dialect is chosen by exact runtime type, so SQL Server words are used only when the
        /// instance is a DatabaseSqlServer itself, and any other subclass gets SQLite words.
        /// FormatCurrentDateDatabaseType runs last, after both fields are set.
        /// </summary>
        protected Database(IUnitOfWork unitOfWork)
        {
            this._unitOfWork = unitOfWork;
            if (this.GetType() == typeof(DatabaseSqlServer))
            {
                reservedWord = new ReservedWordSqlServer();
            }
            else
            {
                reservedWord = new ReservedWordSqlite();
            }

            FormatCurrentDateDatabaseType();
        }

        /// <summary>
        /// Does no work and returns an already-completed task.
        /// </summary>
        public Task CleanDataBase()
        {
            return Task.CompletedTask;
        }

        #region Métodos da Classe
        /// <summary>
        /// Closes the context's underlying connection only when it is Open, so a connection in any
        /// other state is left as it is. The context is not disposed here, so it can still be used
        /// afterwards.
        /// </summary>
        public async Task CloseDbConnectionAsync(ClientCoreDBContext context)
        {
            var conn = context.Database.GetDbConnection();
            if (conn.State == System.Data.ConnectionState.Open)
            {
                await conn.CloseAsync();
            }
        }
        #endregion

        #region Scripts 2.13.03.00
        private void Scripts_2_13_03_00(List<string> lScripts)
        {
            #region Tabela Certificado
            // Dropping the table discards every existing certificate row before the table is
            // recreated with the current columns.
            lScripts.Add("DROP TABLE Certificado;");
            lScripts.Add($"CREATE TABLE Certificado (IdCertificado INTEGER PRIMARY KEY {reservedWord.AutoIncrement} NOT NULL,\r\n                                                  CnpjRaiz varchar(14) NOT NULL, NumeroSerie varchar(50) NOT NULL,\r\n                                                  Conteudo {reservedWord.NtextType} NOT NULL,\r\n                                                  Senha varchar(1000) NOT NULL,\r\n                                                  Chave varchar(1000) NOT NULL,\r\n                                                  Vetor varchar(1000) NOT NULL)");
            // Substring(0, 8) keeps only the first eight characters of the fourteen-character
            // literal, so CnpjRaiz holds the root part of the number.
            lScripts.Add($"INSERT INTO Certificado (CnpjRaiz, NumeroSerie, Conteudo, Senha, Chave, Vetor) VALUES\r\n            ('{"11222333000181".Substring(0, 8)}', '{"6A470DBAC6BA2B1C"}',\r\n            '{"<CERTIFICATE_CONTENT>"}',\r\n            '{"<CERTIFICATE_PASSWORD>"}',\r\n            '{"<ENCRYPTION_KEY>"}',\r\n            '{"<ENCRYPTION_IV>"}')");
            #endregion

            #region Removendo chaves criptografadas
            // This has no WHERE clause, so PublicKey and PrivateKey become null on all emit rows.
            lScripts.Add("UPDATE emit SET PublicKey=null, PrivateKey=null;");
            #endregion
        }
        #endregion

        #region Scripts 2.13.03.02
        private void Scripts_2_13_03_02(List<string> lScripts)
        {
            // SQL Server can change the IE column in place, so only one statement is queued for
            // it.
            if (GetType() == typeof(DatabaseSqlServer))
            {
                lScripts.Add($"ALTER TABLE emit ALTER COLUMN IE nvarchar(14) NULL;");
            }
            else
            {
                // SQLite has no ALTER COLUMN, so the table is rebuilt instead: create emittmp with
                // IE as nvarchar(14) NULL, copy the rows, drop emit, then rename emittmp.
                lScripts.Add($"CREATE TABLE emittmp (Id_emit INTEGER PRIMARY KEY {reservedWord.AutoIncrement} NOT NULL, CNPJ nvarchar(14) NULL, xFant nvarchar(60) NULL, xNome nvarchar(60) NULL, dadosEmissor {reservedWord.NtextType} NULL, Indica_Usuario_Autenticacao {reservedWord.ByteType} NOT NULL, Lx_Tipo_Filial {reservedWord.ByteType} NOT NULL, Indica_Emissor {reservedWord.ByteType} NOT NULL, xLgr nvarchar(60) NULL, nro nvarchar(60) NULL, xCpl nvarchar(60) NULL, xBairro nvarchar(60) NULL, xMun nvarchar(60) NULL, CEP nvarchar(8) NULL, IE nvarchar(14) NULL, IM nvarchar(15) NULL, cRegTrib decimal(1,0) NULL, cRegTribISSQN decimal(1,0) NULL, indRatISSQN nvarchar(1) NULL, Id_emissorPrincipal INTEGER NULL , UF VARCHAR(2), ValidadeCertificado datetime NULL, Permite_Contingencia {reservedWord.ByteType} DEFAULT 1 NOT NULL, Permite_CFe_SAT {reservedWord.ByteType} DEFAULT 0 NOT NULL, UtilizaNovaRegraNT {reservedWord.ByteType} DEFAULT 0 NOT NULL, dataAlteracao datetime NULL, Central_Contingencia {reservedWord.ByteType} DEFAULT 0 NOT NULL, Logo_Imagem {reservedWord.VarbinaryType}, NFCe int, NFe int, CFe int, NFe_Entrada int, Estado_Utiliza_CFe_SAT int, AssCFe int, Utiliza_Integrador_Sefaz {reservedWord.ByteType} DEFAULT 0 NOT NULL, ChaveAcessoValidador varchar(50) NULL, PublicKey {reservedWord.NtextType} NULL, PrivateKey {reservedWord.NtextType} NULL); ");

                // The identity-insert wrappers are added only when the dialect defines them, and
                // their format strings take the table name as {0}.
                if (!string.IsNullOrWhiteSpace(reservedWord.IdentityInsertOn))
                {
                    lScripts.Add(string.Format(reservedWord.IdentityInsertOn, "emittmp"));
                }

                // Id_emit is copied explicitly, so existing ids stay the same and any rows that
                // refer to them still match.
                lScripts.Add("insert into emittmp (Id_emit, CNPJ, xFant, xNome, dadosEmissor, Indica_Usuario_Autenticacao, Lx_Tipo_Filial, Indica_Emissor, xLgr, nro, xCpl, xBairro, xMun, CEP, IE, IM, cRegTrib, cRegTribISSQN, indRatISSQN, Id_emissorPrincipal, UF, ValidadeCertificado, Permite_Contingencia, Permite_CFe_SAT, UtilizaNovaRegraNT, dataAlteracao, Central_Contingencia, Logo_Imagem, NFCe, NFe, CFe, NFe_Entrada, Estado_Utiliza_CFe_SAT, AssCFe, Utiliza_Integrador_Sefaz, ChaveAcessoValidador, PublicKey, PrivateKey) select Id_emit, CNPJ, xFant, xNome, dadosEmissor, Indica_Usuario_Autenticacao, Lx_Tipo_Filial, Indica_Emissor, xLgr, nro, xCpl, xBairro, xMun, CEP, IE, IM, cRegTrib, cRegTribISSQN, indRatISSQN, Id_emissorPrincipal, UF, ValidadeCertificado, Permite_Contingencia, Permite_CFe_SAT, UtilizaNovaRegraNT, dataAlteracao, Central_Contingencia, Logo_Imagem, NFCe, NFe, CFe, NFe_Entrada, Estado_Utiliza_CFe_SAT, AssCFe, Utiliza_Integrador_Sefaz, ChaveAcessoValidador, PublicKey, PrivateKey from emit;");

                if (!string.IsNullOrWhiteSpace(reservedWord.IdentityInsertOff))
                {
                    lScripts.Add(string.Format(reservedWord.IdentityInsertOff, "emittmp"));
                }

                lScripts.Add("drop table emit;");

                // RenameTo is a format string with two slots: the old name ({0}) and the new name
                // ({1}).
                lScripts.Add(string.Format(reservedWord.RenameTo, "emittmp", "emit"));
            }
        }
        #endregion


        #region Scripts 2.14.07.00
        /// <summary>
        /// Unlike the other builders, this one runs its setup statements against the database right
        /// away. Only the script chosen by the final query is appended to the list.
        /// </summary>
        private async Task Scripts_2_14_07_00Async(List<string> lScripts)
        {
            var temporaryTableName = $"{reservedWord.TemporaryTableName}indicaZalvirel";
            var createTemporaryTable = $"{reservedWord.CreateTemporaryTable} (name {reservedWord.NtextType}, value something);";

            // CreateTemporaryTable is formatted with the temporary table name, so it must contain
            // a {0} placeholder.
            await ExecNonQueryAsync(string.Format(createTemporaryTable, temporaryTableName));

            // Seeds the single 'alterar' row with 'false' so the update below always has a row to
            // change.
            await ExecNonQueryAsync($"insert into {temporaryTableName} (name, value) values ('alterar', 'false');");

            // Sets 'alterar' to 'true' when at least one comunicacoes row has a url containing
            // zalvirel, and to 'false' when none does.
            await ExecNonQueryAsync($"update {temporaryTableName} set value =\r\n                                            (\r\n                                                select case when 0 =\r\n                                                                 (select count()\r\n                                                                    from comunicacoes\r\n                                                                        where url like '%zalvirel%'\r\n                                                                 )\r\n                                                            then 'false'\r\n                                                            else 'true'\r\n                                                        end\r\n                                                as teste\r\n                                            )\r\n                                            where name = 'alterar';");

            // The query returns SQL text rather than data. If 'alterar' is 'true', it returns an
            // UPDATE that sets Indica_Zalvirel to 1; otherwise it returns a SELECT of a constant
            // string, so a statement is appended in either case.
            lScripts.Add(await ExecGetQueryAsync($"select case when 'true' =\r\n                                                               (select value\r\n                                                                  from {temporaryTableName}\r\n                                                                 where name = 'alterar'\r\n                                                                )\r\n                                                          then 'UPDATE Configuracoes SET Indica_Zalvirel=1;'\r\n                                                          else 'SELECT ''VAZIO'';'\r\n                                                           end as query;"));
        }
        #endregion

        /// <summary>
        /// Runs sqlCommand and reads the column named alias from each row. When that value is "0"
        /// or empty, it appends every secondary script to lScripts. This happens once for each
        /// matching row, so two matching rows add the batch twice.
        /// </summary>
        private async Task UsingExecuteCommandAsync(string sqlCommand, List<string> lScripts, List<string> secundaryScripts, string alias)
        {
            ClientCoreDBContext context = await _unitOfWork.GetContextAsync();
            System.Data.Common.DbConnection connection = context.Database.GetDbConnection();

            // The connection is opened here only if it is closed, and it is not closed at the end.
            // CloseDbConnectionAsync is the method that closes it.
            if (connection.State == ConnectionState.Closed)
            {
                await connection.OpenAsync();
            }

            await using var command = connection.CreateCommand();

            command.CommandText = sqlCommand;
            command.CommandType = CommandType.Text;

            // Binds the command to the context's open transaction so that it runs inside that
            // transaction together with the other work.
            if (context.Database.CurrentTransaction != null)
            {
                command.Transaction = context.Database.CurrentTransaction.GetDbTransaction();
            }

            await using DbDataReader result = await command.ExecuteReaderAsync();
            while (await result.ReadAsync())
            {
                var count = result.GetValue(alias).ToString();
                if (result.HasRows)
                {
                    if (count == "0" || count == string.Empty || count == null)
                    {
                        foreach (string s in secundaryScripts)
                        {
                            lScripts.Add(s);
                        }
                    }
                }
            }
        }

        #region Utilitários
        //Formatando a data para pegar a data de hoje no SQLServer e no Sqlite.
        private string dateTodayFormat = string.Empty;

        #endregion
    }
}
