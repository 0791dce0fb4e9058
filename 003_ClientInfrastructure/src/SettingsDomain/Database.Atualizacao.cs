/*
 * Builds the ordered list of SQL statements that brings a stored database schema up to the running
 * application's version; it does not run the list. GetScriptDatabaseUpdateAsync first compares the
 * two versions through VersionInfo and returns an empty list when they match or when the database
 * is newer. Otherwise it takes a backup and walks the version blocks in ascending order, and each
 * block appends to the same lScripts list, either inline or through a Scripts_* helper. Only the
 * 1.0.2 and 1.0.3 blocks query the live connection, using a temporary vars table to decide which
 * ALTER to queue. Dialect differences come from reservedWord fragments and, in the 2.15.5 helpers,
 * from comparing the runtime type with DatabaseSqlServer. The list order is the order the
 * statements are meant to run in, so a block that needs another block's column must stay after it.
 */
using Client.Common.Helpers;
using Client.Infrastructure.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Client.Infrastructure.SettingsDomain;

public abstract partial class Database : IDatabaseClient
{
    /// <summary>
    /// Verifica a versão do banco e compara com a versão da aplicação retona os scripts de atualização do banco
    /// </summary>
    /// <returns></returns>
    public async Task<List<string>> GetScriptDatabaseUpdateAsync()
    {
        // Every block and helper below appends to this single list in place, so the final order of
        // its entries is the order in which the blocks are reached.
        List<string> lScripts = [];

        // Returning an empty list means the caller has nothing to run, and no backup is taken.
        if (VersionInfo.AppAndDbVersionAreSame())
        {
            // An empty list is returned rather than null, so callers can iterate the result
            // without checking it.
            return lScripts;
        }

        LogHelper.GravaLog("XXXX", "DAL.Database.GetScriptDatabaseUpdate", "Versão Atual: " + VersionInfo.ClientInDatabaseVersion?.ToString() + " | Versão Nova : " + VersionInfo.ClientApplicationVersion?.ToString(), true);

        // A database newer than the app is logged and left alone. The empty list keeps an older
        // app from applying scripts to it.
        if (VersionInfo.DatabaseIsGreaterThanApp())
        {
            // This is awaited before the return, so the incompatibility message is written before
            // the caller gets the empty list.
            await VersionInfo.LogVersionAsync("Versão da aplicação é incompatível com a versão do banco de dados existente!");
            return lScripts;
        }

        // The backup is taken before any probe or script below touches the database. Moving it
        // later would let the temporary-table probes run first.
        await BackupAntesAtualizacaoAsync();

        #region Ao criar um novo script lembrar de incorporar no instalador do SQLServer (InformacoesAdicionais.cs) e no script.sql!!!

        #region versão 1.0.2

        // The probes below run at once against the live connection, while the scripts are only
        // collected in lScripts. This means the probe sees the schema as it was before any queued
        // script has run.
        if (VersionInfo.DatabaseVersionIsLessThan("1.0.2"))
        {
            //Apaga a tabela vars caso ela exista e cria uma nova temporária
            await ExecNonQueryAsync("drop table vars;");
            // The table is created as temporary, so the flag table belongs to the connection and
            // does not become part of the schema the queued scripts alter. reservedWord.NtextType
            // supplies the dialect's large-text type for the name column.
            await ExecNonQueryAsync("create temporary table vars (name " + reservedWord.NtextType + ", value something);");

            //Verifica a existência do campo versao da tabela configuracoes.
            await ExecNonQueryAsync("insert into vars (name, value) values ('criar', 'false');");

            // Sets 'criar' to 'true' only when the stored CREATE statement for configuracoes
            // contains no "versao" text. For example, if count() returns 0, the value becomes
            // 'true' and the ALTER is generated. Because LIKE matches substrings, any column whose
            // name contains "versao" also counts as present.
            await ExecNonQueryAsync(@"update vars set value =
                                        (
                                            select case when 0 =
                                                             (select count()
                                                                from sqlite_master
                                                               where tbl_name = 'configuracoes'
                                                                 and sql like '%versao%'
                                                             )
                                                        then 'true'
                                                        else 'false'
                                                    end
                                            as teste
                                        )
                                        where name = 'criar';");

            // The query returns either the ALTER text or the placeholder SELECT 'VAZIO'. The
            // placeholder is still added to the list, so every run of this block queues exactly
            // one entry here.
            lScripts.Add(await ExecGetQueryAsync(@"select case when 'true' =
                                                           (select value
                                                              from vars
                                                             where name = 'criar'
                                                            )
                                                      then 'ALTER TABLE configuracoes " + reservedWord.AddColumn + @" versao varchar(10) null;'
                                                      else 'SELECT ''VAZIO'';'
                                                       end as query;"));

            // The four extra configuracoes columns are queued only when the probe produced the
            // ALTER. This means they are added together with versao and skipped when versao
            // already exists.
            string? sAux = lScripts.LastOrDefault();
            // IsNullOrEmpty covers a null or empty result from ExecGetQueryAsync, which
            // LastOrDefault would hand back as the last entry, and which would otherwise make
            // Contains throw.
            if (!string.IsNullOrEmpty(sAux) && sAux.Contains("ALTER"))
            {
                // Each of these columns is NOT NULL with a default, so adding it to a
                // configuracoes table that already has rows fills those rows with the default
                // value.
                lScripts.Add("ALTER TABLE configuracoes " + reservedWord.AddColumn + " modoOfflineDesabilitado tinyint default 0 NOT NULL;");
                lScripts.Add("ALTER TABLE configuracoes " + reservedWord.AddColumn + " inativo tinyint DEFAULT 0 NOT NULL;");
                // The backslashes are C# escapes, so the SQL default becomes C:\Temp\ with single
                // backslashes.
                lScripts.Add("ALTER TABLE configuracoes " + reservedWord.AddColumn + " pathBackup varchar(150) DEFAULT 'C:\\Temp\\' NOT NULL;");
                lScripts.Add("ALTER TABLE configuracoes " + reservedWord.AddColumn + " tempoBackup int DEFAULT 1 NOT NULL;");
            }

            //Corrige a tabela autenticacao
            lScripts.Add(string.Format(reservedWord.CreateTableBySelect, "autenticacao_backup", "*", "autenticacao", ""));
            // The table is rebuilt by copying it out, dropping it, recreating it and copying the
            // rows back. The copy into autenticacao_backup queued just above must stay before this
            // drop, or the rows are lost.
            lScripts.Add("drop table autenticacao;");
            // Proxy_Utiliza is NOT NULL without a default, so the copy back below needs every
            // backed-up row to have a value there. A column added to this definition must also be
            // added to both column lists of the INSERT, or be given a default.
            lScripts.Add(@"CREATE TABLE autenticacao ( Id_autenticacao INTEGER PRIMARY KEY " + reservedWord.AutoIncrement + @" NOT NULL, UserName varchar(60) NULL, Password varchar(200) NULL, applicationId varchar(60) NULL,
                                Proxy_Utiliza tinyint NOT NULL, Proxy_Servidor varchar(100) NULL, Proxy_Porta INTEGER NULL, Proxy_Dominio_Usuario varchar(100) NULL, Proxy_Senha_Usuario varchar(100) NULL,
                                Proxy_Usuario varchar(100) NULL);");
            // Id_autenticacao is left out, so the autoincrement column gives the restored rows new
            // ids.
            lScripts.Add(@"INSERT INTO autenticacao (UserName, Password, applicationId,
                                Proxy_Utiliza, Proxy_Servidor, Proxy_Porta, Proxy_Dominio_Usuario, Proxy_Senha_Usuario,
                                Proxy_Usuario)
                                        SELECT UserName, Password, applicationId,
                                Proxy_Utiliza, Proxy_Servidor, Proxy_Porta, Proxy_Dominio_Usuario, Proxy_Senha_Usuario,
                                Proxy_Usuario
                                          FROM  autenticacao_backup;");

            // The drop is queued only after the INSERT has read from the backup table. Moving it
            // earlier would discard the saved rows before they are restored.
            lScripts.Add("drop table autenticacao_backup;");

            //Corrige a tabela enderemit
            lScripts.Add("drop table enderemit;");


            // After enderemit is dropped, the address and tax fields are added as nullable columns
            // directly on emit, so every existing emit row starts with null in each of them.
            lScripts.Add("ALTER TABLE emit " + reservedWord.AddColumn + " xLgr varchar(60) NULL;");
            lScripts.Add("ALTER TABLE emit " + reservedWord.AddColumn + " nro varchar(60) NULL;");
            lScripts.Add("ALTER TABLE emit " + reservedWord.AddColumn + " xCpl varchar(60) NULL;");
            lScripts.Add("ALTER TABLE emit " + reservedWord.AddColumn + " xBairro varchar(60) NULL;");
            lScripts.Add("ALTER TABLE emit " + reservedWord.AddColumn + " xMun varchar(60) NULL;");
            lScripts.Add("ALTER TABLE emit " + reservedWord.AddColumn + " CEP varchar(8) NULL;");
            lScripts.Add("ALTER TABLE emit " + reservedWord.AddColumn + " IE varchar(12) NULL;");
            lScripts.Add("ALTER TABLE emit " + reservedWord.AddColumn + " IM varchar(15) NULL;");
            // decimal(1,0) holds one digit with no decimal places, so the column accepts whole
            // values from -9 to 9.
            lScripts.Add("ALTER TABLE emit " + reservedWord.AddColumn + " cRegTrib decimal(1,0) NULL;");
            lScripts.Add("ALTER TABLE emit " + reservedWord.AddColumn + " cRegTribISSQN decimal(1,0) NULL;");
            lScripts.Add("ALTER TABLE emit " + reservedWord.AddColumn + " indRatISSQN varchar(1) NULL;");
            // Id_emissorPrincipal is added as a plain nullable integer. No foreign key is declared
            // by this statement.
            lScripts.Add("ALTER TABLE emit " + reservedWord.AddColumn + " Id_emissorPrincipal INTEGER NULL;");
        }

        #endregion

        #region versão 1.0.3

        // Example: a 1.0.1 database whose configuracoes lacks versao gets pathBackup through the
        // 1.0.2 block, the Any check finds it, and this block is skipped. If versao already
        // existed, 1.0.2 queued only the 'VAZIO' placeholder, and this block runs its own probe.
        if (VersionInfo.DatabaseVersionIsLessThan("1.0.3") && !lScripts.Any(s => s.Contains("pathBackup")))
        {
            //Apaga a tabela vars caso ela exista e cria uma nova temporária
            await ExecNonQueryAsync("drop table vars;");
            // The table is dropped and recreated, so the probe below works on a fresh vars table
            // that holds only its own 'criar' row.
            await ExecNonQueryAsync("create temporary table vars (name " + reservedWord.NtextType + ", value something);");

            //Verifica a existência do campo versao da tabela configuracoes.
            await ExecNonQueryAsync("insert into vars (name, value) values ('criar', 'false');");

            // Same probe as in 1.0.2, this time for pathBackup. This block is skipped when the 1.0.2
            // block already queued pathBackup and tempoBackup, so both columns are not added a
            // second time.
            await ExecNonQueryAsync(@"update vars set value =
                                        (
                                            select case when 0 =
                                                             (select count()
                                                                from sqlite_master
                                                               where tbl_name = 'configuracoes'
                                                                 and sql like '%pathBackup%'
                                                             )
                                                        then 'true'
                                                        else 'false'
                                                    end
                                            as teste
                                        )
                                        where name = 'criar';");

            // When the probe is true, the two ALTER statements come back together as one entry.
            // The doubled quotes inside the SQL literal turn into single quotes, so the default
            // comes out as 'C:\Temp\'.
            lScripts.Add(await ExecGetQueryAsync(@"select case when 'true' =
                                                           (select value
                                                              from vars
                                                             where name = 'criar'
                                                            )
                                                      then 'ALTER TABLE configuracoes " + reservedWord.AddColumn + @" pathBackup varchar(150) DEFAULT ''C:\Temp\'' NOT NULL;
                                                            ALTER TABLE configuracoes " + reservedWord.AddColumn + @" tempoBackup int DEFAULT 1 NOT NULL;'
                                                      else 'SELECT ''VAZIO'';'
                                                       end as query;"));
        }

        #endregion

        #region versão 1.0.4

        // The json table is created without an existence check, so this statement depends on the
        // block running only for databases below 1.0.4.
        if (VersionInfo.DatabaseVersionIsLessThan("1.0.4"))
        {
            // jsonRecebido is limited to varchar(8000), while retornoSAT and xmlSAT use the
            // dialect's large text type.
            lScripts.Add("CREATE TABLE json (Id_json INTEGER PRIMARY KEY " + reservedWord.AutoIncrement + @" NOT NULL, jsonRecebido varchar(8000) NOT NULL, data datetime NOT NULL,
                                          API varchar(50) NOT NULL, numeroNota varchar(50) NULL, serie varchar(10) NULL, Session int NULL, retornoSAT " + reservedWord.NtextType + ", status char(1), xmlSAT " + reservedWord.NtextType + ")");

            lScripts.Add("ALTER TABLE configuracoes " + reservedWord.AddColumn + " utilizaSAT tinyint default 0 NOT NULL;");
            lScripts.Add("ALTER TABLE configuracoes " + reservedWord.AddColumn + " LogSAT tinyint default 0 NOT NULL;");

            //Atualiza URL de Comunicação para midaza
            lScripts.Add("update comunicacoes set url = 'http://midaza.service.example/' where id_comunicacoes = 1;");

            #region se for SQLServer roda o script que faltou em sqlite

            // The helper is called last in this block, so its statements follow the json table and
            // the two configuracoes columns queued above.
            Scripts_1_0_4(lScripts);

            #endregion
        }

        #endregion

        #region versão 1.0.11

        // From here on, each block is a single helper call gated on the stored version. A database
        // at 1.0.10 passes this check and every later one, so all the remaining helpers queue
        // their statements in the order written.
        if (VersionInfo.DatabaseVersionIsLessThan("1.0.11"))
        {
            Scripts_1_0_11(lScripts);
        }

        #endregion

        #region versão 1.0.12

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.12"))
        {
            Scripts_1_0_12(lScripts);
        }

        #endregion

        #region versão 1.0.13

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.13"))
        {
            Scripts_1_0_13(lScripts);
        }

        #endregion

        #region versão 1.0.14

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.14"))
        {
            Scripts_1_0_14(lScripts);
        }

        #endregion

        #region versão 1.0.16

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.16"))
        {
            Scripts_1_0_16(lScripts);
        }

        #endregion

        #region versão 1.0.17

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.17"))
        {
            //Override nos métodos que utilizam campos do CNPJ que era INT e foi retirado com a atualização
            Scripts_1_0_17(lScripts);
        }

        #endregion

        #region versão 1.0.18

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.18"))
        {
            Scripts_1_0_18(lScripts);
        }

        #endregion

        #region versão 1.0.19

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.19"))
        {
            //Dropa temporarias
            Scripts_1_0_19(lScripts);
        }

        #endregion

        #region versão 1.0.20

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.20"))
        {
            Scripts_1_0_20(lScripts);
        }

        #endregion

        #region versão 1.0.21.00

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.21.00"))
        {
            Scripts_1_0_21_00(lScripts);
        }

        #endregion

        #region versão 1.0.21.03

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.21.03"))
        {
            Scripts_1_0_21_03(lScripts);
        }

        #endregion

        #region versão 1.0.21.08

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.21.08"))
        {
            Scripts_1_0_21_08(lScripts);
        }

        #endregion

        #region versão 1.0.21.10

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.21.10"))
        {
            Scripts_1_0_21_10(lScripts);
        }

        #endregion

        #region versão 1.0.21.12

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.21.12"))
        {
            // Unlike its neighbours, this helper is awaited, so whatever database work it does
            // finishes before the next block adds to the list.
            await Scripts_1_0_21_12Async(lScripts);
        }

        #endregion

        #region versão 1.0.21.20

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.21.20"))
        {
            Scripts_1_0_21_20(lScripts);
        }

        #endregion

        #region versão 1.0.22.00

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.22.00"))
        {
            Scripts_1_0_22_00(lScripts);
        }

        #endregion

        #region versão 1.0.22.02

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.22.02"))
        {
            Scripts_1_0_22_02(lScripts);
        }

        #endregion

        #region versão 1.0.22.03

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.22.03"))
        {
            Scripts_1_0_22_03(lScripts);
        }

        #endregion

        #region versão 1.0.22.04

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.22.04"))
        {
            Scripts_1_0_22_04(lScripts);
        }

        #endregion

        #region versão 1.0.22.11

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.22.11"))
        {
            Scripts_1_0_22_11(lScripts);
        }

        #endregion

        #region versão 1.0.22.13

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.22.13"))
        {
            Scripts_1_0_22_13(lScripts);
        }

        #endregion

        #region versão 1.0.23.04

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.23.04"))
        {
            Scripts_1_0_23_04(lScripts);
        }

        #endregion

        #region versão 1.0.23.07

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.23.07"))
        {
            Scripts_1_0_23_07(lScripts);
        }

        #endregion

        #region versão 1.0.24.03

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.24.03"))
        {
            Scripts_1_0_24_03(lScripts);
        }

        #endregion

        #region versão 1.0.24.04

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.24.04"))
        {
            Scripts_1_0_24_04(lScripts);
        }

        #endregion

        #region versão 1.0.25.00

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.25.00"))
        {
            Scripts_1_0_25_00(lScripts);
        }

        #endregion

        #region versão 1.0.25.03

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.25.03"))
        {
            Scripts_1_0_25_03(lScripts);
        }

        #endregion

        #region versão 1.0.26.00

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.26.00"))
        {
            Scripts_1_0_26_00(lScripts);
        }

        #endregion

        #region versão 1.0.26.05

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.26.05"))
        {
            Scripts_1_0_26_05(lScripts);
        }

        #endregion

        #region versão 1.0.27.00

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.27.00"))
        {
            Scripts_1_0_27_00(lScripts);
        }

        #endregion

        #region versão 1.0.27.01

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.27.01"))
        {
            Scripts_1_0_27_01(lScripts);
        }

        #endregion

        #region versão 1.0.27.02

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.27.02"))
        {
            Scripts_1_0_27_02(lScripts);
        }

        #endregion

        #region versão 1.0.27.03

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.27.03"))
        {
            Scripts_1_0_27_03(lScripts);
        }

        #endregion

        #region versão 1.0.28.00

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.28.00"))
        {
            Scripts_1_0_28_00(lScripts);
        }

        #endregion

        #region versão 1.0.28.02

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.28.02"))
        {
            Scripts_1_0_28_02(lScripts);
        }

        #endregion

        #region versão 1.0.29.02

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.29.02"))
        {
            Scripts_1_0_29_02(lScripts);
        }

        #endregion

        #region versão 1.0.29.03

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.29.03"))
        {
            Scripts_1_0_29_03(lScripts);
        }

        #endregion

        #region versão 1.0.29.04

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.29.04"))
        {
            Scripts_1_0_29_04(lScripts);
        }

        #endregion

        #region versão 1.0.29.06

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.29.06"))
        {
            Scripts_1_0_29_06(lScripts);
        }

        #endregion

        #region versão 1.0.29.08

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.29.08"))
        {
            Scripts_1_0_29_08(lScripts);
        }

        #endregion

        #region versão 1.0.29.10

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.29.10"))
        {
            Scripts_1_0_29_10(lScripts);
        }

        #endregion

        #region versão 1.0.30.01

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.30.01"))
        {
            Scripts_1_0_30_01(lScripts);
        }

        #endregion

        #region versão 1.0.30.02

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.30.02"))
        {
            Scripts_1_0_30_02(lScripts);
        }

        #endregion

        #region versão 1.0.30.03

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.30.03"))
        {
            Scripts_1_0_30_03(lScripts);
        }

        #endregion

        #region versão 1.0.30.04

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.30.04"))
        {
            Scripts_1_0_30_04(lScripts);
        }

        #endregion

        #region versão 1.0.31.01

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.31.01"))
        {
            Scripts_1_0_31_01(lScripts);
        }

        #endregion

        #region versão 1.0.32.00

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.32.00"))
        {
            Scripts_1_0_32_00(lScripts);
        }

        #endregion

        #region versão 1.0.32.02

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.32.02"))
        {
            Scripts_1_0_32_02(lScripts);
        }

        #endregion

        #region versão 1.0.32.04

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.32.04"))
        {
            Scripts_1_0_32_04(lScripts);
        }

        #endregion

        #region versão 1.0.32.05

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.32.05"))
        {
            Scripts_1_0_32_05(lScripts);
        }

        #endregion

        #region versão 1.0.32.11

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.32.11"))
        {
            Scripts_1_0_32_11(lScripts);
        }

        #endregion

        #region versão 1.0.33.00

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.33.00"))
        {
            Scripts_1_0_33_00(lScripts);
        }

        #endregion

        #region versão 1.0.33.02

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.33.02"))
        {
            Scripts_1_0_33_02(lScripts);
        }

        #endregion

        #region versão 1.0.34.00

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.34.00"))
        {
            Scripts_1_0_34_00(lScripts);
        }

        #endregion

        #region versão 1.0.34.01

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.34.01"))
        {
            Scripts_1_0_34_01(lScripts);
        }

        #endregion

        #region versão 1.0.34.03

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.34.03"))
        {
            Scripts_1_0_34_03(lScripts);
        }

        #endregion

        #region versão 1.0.36.00

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.36.00"))
        {
            Scripts_1_0_36_00(lScripts);
        }

        #endregion

        #region versão 1.0.36.01

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.36.01"))
        {
            Scripts_1_0_36_01(lScripts);
        }

        #endregion

        #region versão 1.0.36.02

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.36.02"))
        {
            Scripts_1_0_36_02(lScripts);
        }

        #endregion

        #region versão 1.0.36.05

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.36.05"))
        {
            Scripts_1_0_36_05(lScripts);
        }

        #endregion

        #region versão 1.0.38.04

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.38.04"))
        {
            Scripts_1_0_38_04(lScripts);
        }

        #endregion

        #region versão 1.0.38.05

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.38.05"))
        {
            Scripts_1_0_38_05(lScripts);
        }

        #endregion

        #region versão 1.0.39.00

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.39.00"))
        {
            Scripts_1_0_39_00(lScripts);
        }

        #endregion

        #region versão 1.0.39.01

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.39.01"))
        {
            Scripts_1_0_39_01(lScripts);
        }

        #endregion

        #region versão 1.0.41.00

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.41.00"))
        {
            Scripts_1_0_41_00(lScripts);
        }

        #endregion

        #region versão 1.0.41.01

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.41.01"))
        {
            Scripts_1_0_41_01(lScripts);
        }

        #endregion

        #region versão 1.0.41.02

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.41.02"))
        {
            Scripts_1_0_41_02(lScripts);
        }

        #endregion

        #region versão 1.0.43.03

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.43.03"))
        {
            Scripts_1_0_43_03(lScripts);
        }

        #endregion

        #region versão 1.0.44.00

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.44.00"))
        {
            Scripts_1_0_44_00(lScripts);
        }

        #endregion

        #region versão 1.0.44.01

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.44.01"))
        {
            Scripts_1_0_44_01(lScripts);
        }

        #endregion

        #region versão 1.0.44.01 3011

        if (VersionInfo.AppVersionIsGreaterThan("1.0.44.01") ||
            VersionInfo.AppVersionIsEquals("1.0.44.01"))
        {
            Scripts_1_0_44_01_OR_HIGHER(lScripts);
        }

        #endregion

        #region versão 1.0.45.00

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.45.00"))
        {
            Scripts_1_0_45_00(lScripts);
        }

        #endregion

        #region versão 1.0.45.01

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.45.01"))
        {
            Scripts_1_0_45_01(lScripts);
        }

        #endregion

        #region versão 1.0.46.01

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.46.01"))
        {
            Scripts_1_0_46_01(lScripts);
        }

        #endregion

        #region versão 1.0.46.02

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.46.02"))
        {
            Scripts_1_0_46_02(lScripts);
        }

        #endregion

        #region versão 1.0.47.01

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.47.01"))
        {
            Scripts_1_0_47_01(lScripts);
        }

        #endregion

        #region versão 1.0.47.04

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.47.04"))
        {
            Scripts_1_0_47_04(lScripts);
        }

        #endregion

        #region versão 1.0.49.00

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.49.00"))
        {
            Scripts_1_0_49_00(lScripts);
        }

        #endregion

        #region versão 1.0.49.05

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.49.05"))
        {
            Scripts_1_0_49_05(lScripts);
        }

        #endregion

        #region versão 1.0.49.06

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.49.06"))
        {
            Scripts_1_0_49_06(lScripts);
        }

        #endregion

        #region versão 1.0.50.01

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.50.01"))
        {
            Scripts_1_0_50_01(lScripts);
        }

        #endregion

        #region versão 1.0.53.00

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.53.00"))
        {
            Scripts_1_0_53_00(lScripts);
        }

        #endregion

        #region versão 1.0.54.01

        if (VersionInfo.DatabaseVersionIsLessThan("1.0.54.01"))
        {
            Scripts_1_0_54_01(lScripts);
        }

        #endregion

        #region versão 2.0.00.00

        if (VersionInfo.DatabaseVersionIsLessThan("2.0.00.00"))
        {
            Scripts_2_0_00_00(lScripts);
        }

        #endregion

        #region versão 2.1.00.00

        if (VersionInfo.DatabaseVersionIsLessThan("2.1.00.00"))
        {
            Scripts_2_1_00_00(lScripts);
        }

        #endregion

        #region versão 2.2.00.00

        if (VersionInfo.DatabaseVersionIsLessThan("2.2.00.00"))
        {
            Scripts_2_2_00_00(lScripts);
        }

        #endregion

        #region versão 2.3.01.00

        if (VersionInfo.DatabaseVersionIsLessThan("2.3.01.00"))
        {
            Scripts_2_3_01_00(lScripts);
        }

        #endregion

        #region versão 2.4.02.00

        if (VersionInfo.DatabaseVersionIsLessThan("2.4.02.00"))
        {
            Scripts_2_04_02_00(lScripts);
        }

        #endregion

        #region versão 2.6.00.00

        if (VersionInfo.DatabaseVersionIsLessThan("2.6.00.00"))
        {
            Scripts_2_06_00_00(lScripts);
        }

        #endregion

        #region versão 2.6.02.00

        if (VersionInfo.DatabaseVersionIsLessThan("2.6.02.00"))
        {
            // This helper is awaited like the other Async helpers, so its work completes before
            // the later blocks append.
            await Scripts_2_06_02_00Async(lScripts);
        }

        #endregion

        #region versão 2.6.03.00

        if (VersionInfo.DatabaseVersionIsLessThan("2.6.03.00"))
        {
            Scripts_2_6_03_00(lScripts);
        }

        #endregion

        #region versão 2.8.00.00

        if (VersionInfo.DatabaseVersionIsLessThan("2.8.00.00"))
        {
            await Scripts_2_08_00_00Async(lScripts);
        }

        #endregion

        #region versão 2.8.06.00

        if (VersionInfo.DatabaseVersionIsLessThan("2.8.06.00"))
        {
            await Scripts_2_08_06_00Async(lScripts);
        }

        #endregion

        #region versão 2.8.10.00

        if (VersionInfo.DatabaseVersionIsLessThan("2.8.10.00"))
        {
            await Scripts_2_08_10_00Async(lScripts);
        }

        #endregion

        #region versão 2.8.11.00

        if (VersionInfo.DatabaseVersionIsLessThan("2.8.11.00"))
        {
            await Scripts_2_08_11_00Async(lScripts);
        }

        #endregion

        #region versão 2.9.04.02

        if (VersionInfo.DatabaseVersionIsLessThan("2.9.04.02"))
        {
            Scripts_2_9_04_02(lScripts);
        }

        #endregion

        #region versão 2.10.03.00

        if (VersionInfo.DatabaseVersionIsLessThan("2.10.03.00"))
        {
            await Scripts_2_10_03_00Async(lScripts);
        }

        #endregion

        #region versão 2.11.00.00

        if (VersionInfo.DatabaseVersionIsLessThan("2.11.00.00"))
        {
            Scripts_2_11_00_00(lScripts);
        }

        #endregion

        #region versão 2.12.07.00

        if (VersionInfo.DatabaseVersionIsLessThan("2.12.07.00"))
        {
            await Scripts_2_13_00_00Async(lScripts);
        }

        #endregion

        #region versão 2.13.01.00

        if (VersionInfo.DatabaseVersionIsLessThan("2.13.01.00"))
        {
            await Scripts_2_13_01_00Async(lScripts);
        }

        #endregion

        #region versão 2.13.02.00

        if (VersionInfo.DatabaseVersionIsLessThan("2.13.02.00"))
        {
            Scripts_2_13_02_00(lScripts);
        }

        #endregion

        #region versão 2.13.03.00

        if (VersionInfo.DatabaseVersionIsLessThan("2.13.03.00"))
        {
            Scripts_2_13_03_00(lScripts);
        }

        #endregion

        #region versão 2.13.03.02

        if (VersionInfo.DatabaseVersionIsLessThan("2.13.03.02"))
        {
            Scripts_2_13_03_02(lScripts);
        }

        #endregion

        #region versão 2.14.07.00

        if (VersionInfo.DatabaseVersionIsLessThan("2.14.07.00"))
        {
            await Scripts_2_14_07_00Async(lScripts);
        }

        #endregion

        #region Atualização versão


        // Stamps the application version into configuracoes after every versioned block has queued
        // its scripts. Any block added after this point is queued after the stamp. If the list
        // only partly applies, the database can already report the new version while later steps
        // are missing.
        lScripts.Add("update configuracoes set versao = '" + VersionInfo.ClientApplicationVersion?.ToString() + "';");

        #endregion

        // Like the checks on app version above, this runs on every upgrade once the app is past
        // 1.0.22.11. Clearing the date forces a new load of the status data each time the database
        // is upgraded.
        if (VersionInfo.AppVersionIsGreaterThan("1.0.22.11"))
        {
            lScripts.Add("update configuracoes set Data_Ultima_Carga_Status_Sefaz=null;");
        }

        // Runs again on every upgrade for an app past 1.0.24.03. Only rows with situacao 1 or 5
        // and one of the listed CodStatus values move to 6. Rows already at 6 no longer match, so
        // running it again does not change them.
        if (VersionInfo.AppVersionIsGreaterThan("1.0.24.03"))
        {
            lScripts.Add("update RetornoAutorizacoes set situacao=6 where CodStatus IN('M0009', 'M0013', 'M0014', 'M0015', 'M0019', 'M0034') AND situacao IN(1, 5);");
        }

        #region versão 2.15.5.00
        // These blocks are queued after the version stamp and the two app-version updates, not
        // before them. Moving them earlier changes the order in which the list is applied.
        if (VersionInfo.DatabaseVersionIsLessThan("2.15.5.00"))
        {
            Scripts_2_15_5_00(lScripts);
        }
        #endregion

        #region versão 2.15.5.01

        if (VersionInfo.DatabaseVersionIsLessThan("2.15.5.01"))
        {
            Scripts_2_15_5_01(lScripts);
        }
        #endregion

        #region versão 2.16.0.00

        if (VersionInfo.DatabaseVersionIsLessThan("2.16.0.00"))
        {
            // This is the last block appended, so the utilizaSAT reset comes after the version
            // stamp and the 2.15.5 blocks.
            Scripts_2_16_0_00(lScripts);
        }

        #endregion

        #endregion

        // The list can still hold "SELECT 'VAZIO';" placeholders from the 1.0.2 and 1.0.3 probes.
        // They are returned as entries like any other statement.
        return lScripts;
    }

    /// <summary>
    /// Unlike Scripts_2_15_5_00, this helper appends a statement on every dialect. Only the column
    /// type differs.
    /// </summary>
    private void Scripts_2_15_5_01(List<string> lScripts)
    {
        // Picks the column type by the exact runtime type: NVARCHAR(500) on SQL Server, TEXT
        // otherwise. A subclass of DatabaseSqlServer takes the TEXT branch.
        if (GetType() == typeof(DatabaseSqlServer))
        {
            // This uses ALTER TABLE ... ADD without the COLUMN keyword, a form SQL Server accepts.
            lScripts.Add("ALTER TABLE emit ADD InfoUltimaAtualizacao NVARCHAR(500) NULL");
        }
        else
        {
            // The same ADD form is used for the other dialects with TEXT as the type. This line
            // does not go through reservedWord.AddColumn as the older blocks do.
            lScripts.Add("ALTER TABLE emit ADD InfoUltimaAtualizacao TEXT NULL");
        }

    }

    /// <summary>
    /// Queues the SQL Server-only changes. Any other database type gets nothing from this step.
    /// </summary>
    private void Scripts_2_15_5_00(List<string> lScripts)
    {
        //Somente para SQL isso mudanças tem que ser feita atraves de integrador
        if (GetType() != typeof(DatabaseSqlServer))
            return;

        // The primary key has to be dropped before cod_status_sefaz is altered, because SQL Server
        // does not allow altering a column that is part of a key. The key's name is looked up from
        // sys.key_constraints, so this works whatever the key was called. It is recreated as
        // PK_status_sefaz only if no primary key exists at that point.
        lScripts.Add(@" DECLARE @PK sysname;
                        DECLARE @Sql NVARCHAR(MAX);

                        SELECT @PK = kc.name
                        FROM sys.key_constraints kc
                        WHERE kc.type = 'PK'
                          AND kc.parent_object_id = OBJECT_ID(N'dbo.status_sefaz');

                        IF @PK IS NOT NULL
                        BEGIN
                            SET @Sql = N'ALTER TABLE dbo.status_sefaz DROP CONSTRAINT [' + @PK + N']';
                            EXEC sp_executesql @Sql;
                        END

                        ALTER TABLE dbo.status_sefaz
                            ALTER COLUMN cod_status_sefaz NVARCHAR(10) NOT NULL;

                        IF NOT EXISTS (
                            SELECT 1
                            FROM sys.key_constraints
                            WHERE type = 'PK'
                              AND parent_object_id = OBJECT_ID(N'dbo.status_sefaz')
                        )
                        BEGIN
                            ALTER TABLE dbo.status_sefaz
                                ADD CONSTRAINT PK_status_sefaz
                                PRIMARY KEY CLUSTERED (cod_status_sefaz ASC)
                                WITH (DATA_COMPRESSION = PAGE)
                                ON [PRIMARY];
                        END
                        ");

        // EmissorKey is narrowed to NVARCHAR(50) before the index on it is built. Reordering these
        // would make the index creation precede the type change.
        lScripts.Add(@" ALTER TABLE CacheDatabase ALTER COLUMN [EmissorKey] NVARCHAR(50) NOT NULL;");

        // INCLUDE stores the three listed columns in the index leaf, so a lookup by EmissorKey can
        // return them without reading the table. DATA_COMPRESSION=PAGE compresses the index pages.
        lScripts.Add(@"  CREATE INDEX [IDX_CacheDatabase_01] ON [CacheDatabase] (EmissorKey) INCLUDE (IdCacheDatabase, DataEmissor, UpdateDatabase) WITH (DATA_COMPRESSION=PAGE);");

        // The keys are ordered Id_emit, numeroNota, serie, Id_produto, so the index can seek for
        // searches that fix Id_emit first. The long INCLUDE list copies most of the other columns
        // into the index, which makes it large but covering.
        lScripts.Add(@"CREATE INDEX [IDX_autorizacoesPendentes_01]  
                            ON [autorizacoesPendentes] ( 
	                            [Id_emit], 
	                            [numeroNota], 
	                            [serie], 
	                            [Id_produto]
                            ) 
                            INCLUDE ([Id_autorizacao],  
	                            [Consulta_Status],  
	                            [DataProximaConsulta],  
	                            [email_nfce],  
	                            [Evento_XML],  
	                            [Lx_status],  
	                            [Permite_Inutilizar_Contingencia], [StatusOcorrenciaClient], [StatusSincronizacaoSAP], [URL_Autorizacao], [data],  
	                            [dataLimite], [email_SAT], [json_canc_inut], [retorno], [retorno_SAT], [xml]
                            ) 
                            WITH (DATA_COMPRESSION=PAGE);");

        // cnpj is changed to NVARCHAR(14) NOT NULL before IDX_RetornoAutorizacoes_01 keys on it.
        // The change fails if any row still has a null cnpj.
        lScripts.Add(@"ALTER TABLE RetornoAutorizacoes ALTER COLUMN cnpj NVARCHAR(14) NOT NULL;");

        // With cnpj as the leading key, a search that fixes the cnpj and then the note number,
        // series and situacao can seek through this index. The INCLUDE list lets the same lookup
        // return the listed columns without reading the table.
        lScripts.Add(@" CREATE INDEX [IDX_RetornoAutorizacoes_01] 
                            ON RetornoAutorizacoes ( 
                            cnpj, 
                            NumeroNota, 
                            serie, 
                            situacao 
                            ) INCLUDE ( 
                            [AutorizadaIntegrador], [CodStatus], [ConsultaExterna], [ConsultaExternaSincronizada], [ProximaConsulta], [StatusSincronizacaoMID], [URL_Autorizacao],  
                            [XmlEventoDistribuicao], [data_alteracao], [data_solicitacao], [id_produto], [jsonretornoAutorizacao], [jsonretornoCancelamento], [jsonretornoConsulta],  
                            [jsonretornoInutilizacao], [retorno], [xml_enviado] 
                            ) 
                        WITH (DATA_COMPRESSION=PAGE);");

        // This second index on the same table is keyed by LX_STATUS, ID_PRODUTO and DATA, so
        // searches by status and product, ordered by date, can seek here rather than through
        // IDX_autorizacoesPendentes_01.
        lScripts.Add(@"CREATE INDEX [IDX_autorizacoesPendentes_02]  
	                        ON [autorizacoesPendentes] ( 
	                        LX_STATUS, 
	                        ID_PRODUTO, 
	                        [DATA] 
	                        ) 
	                        INCLUDE (
		                        [Id_autorizacao], [Consulta_Status], 
		                        [DataProximaConsulta], [email_nfce], 
		                        [Evento_XML], [Id_emit], [Permite_Inutilizar_Contingencia], 
		                        [StatusOcorrenciaClient], [StatusSincronizacaoSAP], 
		                        [URL_Autorizacao], [dataLimite], [email_SAT], 
		                        [json_canc_inut], [numeroNota], [retorno], 
		                        [retorno_SAT], [serie], [xml]   
	                        )
	                    WITH (DATA_COMPRESSION=PAGE);");

        // As with RetornoAutorizacoes, the NOT NULL here makes the statement raise an error if any
        // notasSolicitadas row has a null cnpj.
        lScripts.Add(@"ALTER TABLE notasSolicitadas ALTER COLUMN cnpj NVARCHAR(14) NOT NULL;");

        // URL stays nullable; only its type and length are set.
        lScripts.Add(@"ALTER TABLE [comunicacoes] ALTER COLUMN [URL] NVARCHAR(100) NULL;");

        // Inativo is a persisted computed column read from the dadosEmissor JSON. A missing or
        // non-boolean value becomes 0 through TRY_CAST and ISNULL.
        lScripts.Add(@" ALTER TABLE [dbo].[Emit]
                        ADD Inativo AS 
                            ISNULL(
                                TRY_CAST(JSON_VALUE(dadosEmissor, '$.Inativo') AS BIT),
                                0
                            ) 
                        PERSISTED;");

        // historicoJson and json receive the same NCHAR(1) NULL type for status, so the two tables
        // stay alike.
        lScripts.Add(@"ALTER TABLE [dbo].[historicoJson] ALTER COLUMN [status] NCHAR(1) NULL;");

        lScripts.Add(@"ALTER TABLE [dbo].[json] ALTER COLUMN [status] NCHAR(1) NULL;");

        // numeroNota and serie get the same lengths the json table uses in the 1.0.4 block, 50 and
        // 10.
        lScripts.Add(@"ALTER TABLE notaProcessoIncompleto ALTER COLUMN numeroNota Nvarchar(50) NULL;");

        lScripts.Add(@"ALTER TABLE notaProcessoIncompleto ALTER COLUMN serie Nvarchar(10) NULL;");

        // NOT NULL requires every existing Certificado row to have a CnpjRaiz. NVARCHAR(14)
        // matches the cnpj width set above for RetornoAutorizacoes and notasSolicitadas.
        lScripts.Add(@"ALTER TABLE [dbo].[Certificado] ALTER COLUMN CnpjRaiz NVARCHAR(14) NOT NULL;");
    }

    private void Scripts_2_16_0_00(List<string> lScripts)
    {
        // Resets utilizaSAT to 0 on every row of configuracoes for any database below 2.16.0.00.
        lScripts.Add(@"UPDATE configuracoes SET utilizaSAT = 0;");
    }
}
