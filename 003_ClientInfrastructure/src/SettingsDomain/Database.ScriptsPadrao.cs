/*
 * Builds, in execution order, the SQL that creates a fresh database: base tables, seed rows, then
 * the statements appended by each versioned Scripts_* step. GetScriptsDatabaseDefaultAsync only
 * assembles the list and runs nothing itself; the caller executes the returned strings one by one,
 * so list position is execution order. Provider-specific keywords such as the auto-increment
 * marker and the long-text column type come from reservedWord, so the same templates can serve
 * more than one engine. OpenDbConnectionAsync is a shared helper that opens the context's
 * underlying connection only when it is currently closed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Client.VALNENEX.Context;
using Client.Common.Helpers;
using Client.Tools.Extensions;
using Client.Tools.IO;
using Client.Infrastructure.Interfaces;
using Client.Infrastructure.Interfaces.Repositories;
using Microsoft.EntityFrameworkCore;

namespace Client.Infrastructure.SettingsDomain
{
    public abstract partial class Database : IDatabaseClient
    {
        /// <summary>
        /// Starts from the emit table and appends every script in dependency order, so a table
        /// always exists before anything that inserts into it. Because several versioned steps are
        /// awaited, the method is async even though the base scripts are plain strings.
        /// </summary>
        public async Task<List<string>> GetScriptsDatabaseDefaultAsync()
        {
            // Each element is one complete statement. Statements are never split or joined later,
            // so a string must not hold two statements unless the executing provider accepts that.
            List<string> lScripts = new List<string>
            {
            $@"CREATE TABLE emit (
                          Id_emit INTEGER PRIMARY KEY {reservedWord.AutoIncrement} NOT NULL,
                          CNPJ varchar(14) NULL,
                          xFant varchar(60) NULL,
                          xNome varchar(60) NULL,
                          dadosEmissor varchar(8000) NULL,
                          Indica_Usuario_Autenticacao tinyint NOT NULL,
                          Lx_Tipo_Filial tinyint NOT NULL,
                          Indica_Emissor tinyint NOT NULL,
                          xLgr varchar(60) NULL,
                          nro varchar(60) NULL,
                          xCpl varchar(60) NULL,
                          xBairro varchar(60) NULL,
                          xMun varchar(60) NULL,
                          CEP varchar(8) NULL,
                          IE varchar(12) NULL,
                          IM varchar(15) NULL,
                          cRegTrib decimal(1,0) NULL,
                          cRegTribISSQN decimal(1,0) NULL,
                          indRatISSQN varchar(1) NULL,
                          Id_emissorPrincipal INTEGER NULL
                        );"
            };
            // The default backup path is built with its single quotes already included, because it
            // is interpolated directly into a DEFAULT clause below and must read as an SQL string
            // literal there.
            string sPathBackupDefault = "'C:\\Temp'";
            // On Linux the Windows-style default is replaced before the configuracoes script is
            // built. The value is fixed into the column DEFAULT when the table is created, so
            // later platform changes do not alter it.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                // The quoted value is passed through NormalizeToOSPlatform before it is
                // interpolated, so the quotes stay part of the text handed to the DEFAULT clause.
                sPathBackupDefault = "'\\tmp'".NormalizeToOSPlatform();
            }
            #region Tabela de configurações
            // configuracoes has no auto-increment key. Its single row is inserted further down
            // with an explicit Id_configuracoes of 1.
            lScripts.Add(
                $@"CREATE TABLE configuracoes (
                          Id_configuracoes INTEGER NOT NULL,
                          chaveSAT varchar(1000) NULL,
                          tipoCertificadoSAT varchar(1000) NULL,
                          cnpjContribuinteSAT varchar(14) NULL,
                          codigoAtivacaoSAT varchar(1000) NULL,
                          cnpjSoftwareSAT varchar(14) NULL,
                          assinaturaSAT varchar(2000) NULL,
                          ufSAT varchar(10) NULL,
                          modoOfflineDesabilitado tinyint default 0 NOT NULL,
                          modoOffline tinyint NOT NULL,
                          versao varchar(10) NULL,
                          inativo tinyint DEFAULT 0 NOT NULL,
                          pathBackup varchar(150) DEFAULT {sPathBackupDefault} NOT NULL,
                          tempoBackup int DEFAULT 1 NOT NULL,
                          utilizaSAT tinyint DEFAULT 0 NOT NULL,
                          LogSAT tinyint DEFAULT 0 NOT NULL,
                          PRIMARY KEY (Id_configuracoes)
                        );");
            #endregion

            // The embedded \r\n is only whitespace inside the column list and has no effect on the
            // statement.
            lScripts.Add($"CREATE TABLE autorizacoesPendentes ( Id_autorizacao INTEGER PRIMARY KEY {reservedWord.AutoIncrement} NOT NULL, Id_produto INTEGER NOT NULL, xml varchar(8000) NULL, data datetime NOT NULL,\r\n                          dataLimite datetime NOT NULL, numeroNota varchar(50) NULL, serie varchar(10) NULL, retorno varchar(8000) NULL, Lx_status INTEGER NOT NULL, Id_emit INTEGER NULL )");
            lScripts.Add(
            $@"CREATE TABLE autenticacao ( Id_autenticacao INTEGER PRIMARY KEY {reservedWord.AutoIncrement} NOT NULL, UserName varchar(60) NULL, Password varchar(200) NULL, applicationId varchar(60) NULL,
                          Proxy_Utiliza tinyint NOT NULL, Proxy_Servidor varchar(100) NULL, Proxy_Porta INTEGER NULL, Proxy_Dominio_Usuario varchar(100) NULL, Proxy_Senha_Usuario varchar(100) NULL,
                          Proxy_Usuario varchar(100) NULL )");

            lScripts.Add($"CREATE TABLE comunicacoes ( Id_comunicacoes INTEGER PRIMARY KEY {reservedWord.AutoIncrement} NOT NULL, Sistema varchar(60) NULL, URL varchar(100) NULL )");
            lScripts.Add(
            $@"CREATE TABLE comunicacoesHist ( Id_comunicacoesHist INTEGER PRIMARY KEY {reservedWord.AutoIncrement} NOT NULL, tipoComunicacao varchar(60) NULL, data datetime NOT NULL, dataRetorno datetime NULL,
                          sucesso tinyint NOT NULL, qtdeNotas INTEGER NOT NULL, erro varchar(8000) NULL )");
            lScripts.Add(
            $@"CREATE TABLE contingenciaOffHistSet ( Id_contingenciaOffHistSet INTEGER PRIMARY KEY {reservedWord.AutoIncrement} NOT NULL, xmlVenda varchar(8000) NULL, dataContingencia datetime NOT NULL,
                          dataEnvio datetime NOT NULL, dataLimite datetime NOT NULL, xmlRetorno varchar(8000) NULL )");
            // Like configuracoes, emissorPrincipal declares its key without auto-increment, so any
            // insert into it must supply Id_emissorPrincipal itself.
            lScripts.Add("CREATE TABLE emissorPrincipal ( Id_emissorPrincipal INTEGER NOT NULL, CNPJ varchar(14) NULL, PRIMARY KEY (Id_emissorPrincipal) )");

            #region Inserir Inserções Iniciais
            // Seed rows must follow the CREATE TABLE statements for autenticacao and
            // configuracoes, since scripts run strictly in list order. Columns left out of the
            // insert take their declared defaults or NULL.
            lScripts.Add("insert into autenticacao (username, password, applicationid, Proxy_Utiliza) values ('', '', '00000000-0000-0000-0000-000000000000', 0 )");
            // The current application version is concatenated into the insert. If
            // ClientApplicationVersion is null, the ?. yields null and string concatenation turns
            // it into an empty string, so the row is stored with versao = ''. Columns such as
            // pathBackup and inativo are omitted and take their DEFAULT values.
            lScripts.Add("insert into configuracoes (Id_configuracoes, chaveSAT, tipoCertificadoSAT, cnpjContribuinteSAT, codigoAtivacaoSAT, cnpjSoftwareSAT, assinaturaSAT, ufSAT, modoOffline, versao, tempoBackup, utilizaSAT, LogSAT) values (1, null,1, '', '123456789', '', null, null, 0, '" + VersionInfo.ClientApplicationVersion?.ToString() + "', 1, 0, 0)");
            #endregion

            // The retornoSAT and xmlSAT column types come from reservedWord.NtextType, so their
            // SQL type depends on that member.
            lScripts.Add($"CREATE TABLE json (Id_json INTEGER PRIMARY KEY {reservedWord.AutoIncrement} NOT NULL, jsonRecebido varchar(8000) NOT NULL, data datetime NOT NULL, API varchar(50) NOT NULL, numeroNota varchar(50) NULL, serie varchar(10) NULL, Session int NULL, retornoSAT {reservedWord.NtextType}, status char(1), xmlSAT {reservedWord.NtextType})");

            // Each Scripts_* call appends its statements to the same list. Their call order is the
            // order those statements run, so a new step belongs after the steps whose tables or
            // columns it relies on.
            Scripts_1_0_4(lScripts);
            Scripts_1_0_11(lScripts);
            Scripts_1_0_12(lScripts);
            Scripts_1_0_13(lScripts);
            Scripts_1_0_14(lScripts);
            Scripts_1_0_16(lScripts);
            Scripts_1_0_17(lScripts);
            Scripts_1_0_18(lScripts);
            Scripts_1_0_19(lScripts);
            Scripts_1_0_20(lScripts);
            Scripts_1_0_21_00(lScripts);
            Scripts_1_0_21_08(lScripts);
            Scripts_1_0_21_10(lScripts);
            Scripts_1_0_21_20(lScripts);
            Scripts_1_0_22_00(lScripts);
            Scripts_1_0_22_02(lScripts);
            Scripts_1_0_22_03(lScripts);
            Scripts_1_0_22_04(lScripts);
            Scripts_1_0_22_11(lScripts);
            Scripts_1_0_22_13(lScripts);
            Scripts_1_0_23_04(lScripts);
            Scripts_1_0_23_07(lScripts);
            Scripts_1_0_24_03(lScripts);
            Scripts_1_0_24_04(lScripts);
            Scripts_1_0_25_00(lScripts);
            Scripts_1_0_25_03(lScripts);
            Scripts_1_0_26_00(lScripts);
            Scripts_1_0_26_05(lScripts);
            Scripts_1_0_27_00(lScripts);
            Scripts_1_0_27_01(lScripts);
            Scripts_1_0_27_02(lScripts);
            Scripts_1_0_27_03(lScripts);
            Scripts_1_0_28_00(lScripts);
            Scripts_1_0_28_02(lScripts);
            Scripts_1_0_29_02(lScripts);
            Scripts_1_0_29_03(lScripts);
            Scripts_1_0_29_04(lScripts);
            Scripts_1_0_29_06(lScripts);
            Scripts_1_0_29_08(lScripts);
            Scripts_1_0_29_10(lScripts);
            Scripts_1_0_30_01(lScripts);
            Scripts_1_0_30_02(lScripts);
            Scripts_1_0_30_03(lScripts);
            Scripts_1_0_30_04(lScripts);
            Scripts_1_0_31_01(lScripts);
            Scripts_1_0_32_00(lScripts);
            Scripts_1_0_32_02(lScripts);
            Scripts_1_0_32_04(lScripts);
            Scripts_1_0_32_05(lScripts);
            Scripts_1_0_32_11(lScripts);
            Scripts_1_0_33_00(lScripts);
            Scripts_1_0_33_02(lScripts);
            Scripts_1_0_34_00(lScripts);
            Scripts_1_0_34_01(lScripts);
            Scripts_1_0_34_03(lScripts);
            Scripts_1_0_36_00(lScripts);
            Scripts_1_0_36_01(lScripts);
            Scripts_1_0_36_02(lScripts);
            Scripts_1_0_36_05(lScripts);
            Scripts_1_0_38_04(lScripts);
            Scripts_1_0_38_05(lScripts);
            Scripts_1_0_39_00(lScripts);
            Scripts_1_0_39_01(lScripts);
            Scripts_1_0_41_00(lScripts);
            Scripts_1_0_41_01(lScripts);
            Scripts_1_0_41_02(lScripts);
            Scripts_1_0_43_03(lScripts);
            Scripts_1_0_44_00(lScripts);
            Scripts_1_0_44_01(lScripts);
            Scripts_1_0_44_01_OR_HIGHER(lScripts);
            Scripts_1_0_45_00(lScripts);
            Scripts_1_0_45_01(lScripts);
            Scripts_1_0_46_01(lScripts);
            Scripts_1_0_46_02(lScripts);
            Scripts_1_0_47_01(lScripts);
            Scripts_1_0_47_04(lScripts);
            Scripts_1_0_49_00(lScripts);
            Scripts_1_0_49_05(lScripts);
            Scripts_1_0_49_06(lScripts);

            Scripts_1_0_50_01(lScripts);
            Scripts_1_0_53_00(lScripts);
            Scripts_1_0_54_01(lScripts);

            Scripts_2_0_00_00(lScripts);
            Scripts_2_1_00_00(lScripts);
            Scripts_2_2_00_00(lScripts);
            Scripts_2_3_01_00(lScripts);
            Scripts_2_04_02_00(lScripts);
            Scripts_2_06_00_00(lScripts);
            // Async steps are awaited inline so that their statements land in the list at this
            // exact position, before the next synchronous step appends its own.
            await Scripts_2_06_02_00Async(lScripts);
            Scripts_2_6_03_00(lScripts);
            await Scripts_2_08_00_00Async(lScripts);
            await Scripts_2_08_06_00Async(lScripts);
            await Scripts_2_08_10_00Async(lScripts);
            await Scripts_2_08_11_00Async(lScripts);
            Scripts_2_9_04_02(lScripts);
            await Scripts_2_10_03_00Async(lScripts);
            Scripts_2_11_00_00(lScripts);
            await Scripts_2_13_00_00Async(lScripts);
            await Scripts_2_13_01_00Async(lScripts);
            Scripts_2_13_02_00(lScripts);
            Scripts_2_13_03_00(lScripts);
            Scripts_2_13_03_02(lScripts);

            Scripts_2_15_5_00(lScripts);
            Scripts_2_15_5_01(lScripts);

             Scripts_2_16_0_00(lScripts);       

            // The caller receives the full ordered list. Nothing here checks whether any table
            // already exists, so running the list against a populated database would hit the
            // CREATE TABLE statements again.
            return lScripts;
        }

        /// <summary>
        /// Opens only from the Closed state. An already open connection is left untouched, and any
        /// other state is left for the following command to deal with.
        /// ExecGetQueryBDCorrompidoAsync calls this before each of its per-table queries.
        /// </summary>
        public async Task OpenDbConnectionAsync(ClientCoreDBContext context)
        {
            var dbConnection = context.Database.GetDbConnection();
            if (dbConnection.State == ConnectionState.Closed)
            {
                await dbConnection.OpenAsync();
            }
        }
    }
}
