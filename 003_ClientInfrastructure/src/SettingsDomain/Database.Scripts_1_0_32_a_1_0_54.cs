/*
 * Builds schema-migration SQL as text: each private method appends statements to the list it
 * receives and runs nothing itself. Statements go in the order they must execute, and later
 * methods rely on what earlier ones create; for example, modeloSAT is created in the first method
 * and then gains rows and columns in later ones. Dialect differences come from the reservedWord
 * field, whose fragments and format strings are spliced into the text, and from a runtime type
 * check against DatabaseSqlServer. Tables whose shape changes are rebuilt through a temporary
 * copy, which is dropped or renamed in the same method.
 */
using Client.Infrastructure.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Client.Infrastructure.SettingsDomain
{
    public abstract partial class Database : IDatabaseClient
    {
        /// <summary>
        /// Adds two settings columns, reshapes fabricantes_autorizados down to four columns, and
        /// creates and seeds the modeloSAT lookup table. The later methods that insert into or
        /// alter modeloSAT need this one to have run first.
        /// </summary>
        private void Scripts_1_0_32_00(List<string> lScripts)
        {
            // Adding a NOT NULL column needs the default so that rows already in configuracoes get
            // a value, 0 in both columns here.
            lScripts.Add($"ALTER TABLE configuracoes {reservedWord.AddColumn} SimulaComunicacaoSEFAZ tinyint not null default 0;");
            lScripts.Add($"ALTER TABLE configuracoes {reservedWord.AddColumn} modeloSAT tinyint default 0 not null;");
            // CreateTableBySelect is a format string that receives the new table name, the column
            // list and the source table. The copy holds all six listed columns, so every existing
            // row is kept before the drop that follows.
            lScripts.Add(string.Format(reservedWord.CreateTableBySelect, "fabricantes_autorizados_tmp",
                "Id_fabricante, Nome_Fabricante, Inativo, Ordem, Versao_SAT, versao_layout",
                "fabricantes_autorizados", ""));
            // The table is dropped and recreated, not altered, so that Versao_SAT and
            // versao_layout disappear. The copy is the only remaining source of the rows until the
            // insert below.
            lScripts.Add("drop table fabricantes_autorizados;");
            // The recreated table has only the four columns chosen back from the copy. Versao_SAT
            // and versao_layout are not carried over; modeloSAT below has columns with those
            // names.
            lScripts.Add($"CREATE TABLE fabricantes_autorizados (Id_fabricante {reservedWord.ByteType} NOT NULL PRIMARY KEY, Nome_Fabricante varchar(50), Inativo {reservedWord.ByteType}, Ordem {reservedWord.ByteType});");
            // Positional insert with no target column list, so the four selected columns must stay
            // in the same order as the CREATE above.
            lScripts.Add("insert into fabricantes_autorizados select Id_fabricante, Nome_Fabricante, Inativo, Ordem from fabricantes_autorizados_tmp;");
            lScripts.Add("drop table fabricantes_autorizados_tmp;");
            // Added after the copy is restored, so it sits alongside the existing rows. It fails
            // on the primary key if a row with Id_fabricante 9 already existed.
            lScripts.Add(@"INSERT INTO fabricantes_autorizados(Id_fabricante, Nome_Fabricante, Inativo, Ordem) VALUES(9, 'Daruma', 0, 11);");
            // Versao_SAT and Versao_layout are NOT NULL with defaults, so the seed inserts below
            // can leave them out: each seeded row gets '' and '0.06'. Scripts_1_0_46_01 later
            // moves every '0.06' to '0.07'.
            lScripts.Add($"CREATE TABLE modeloSAT ( " +
                $"Id_modeloSAT {reservedWord.ByteType} NOT NULL PRIMARY KEY, " +
                $"Id_fabricante {reservedWord.ByteType} NOT NULL, " +
                "Nome_Modelo varchar(50) NOT NULL, " +
                "Versao_SAT varchar(20) NOT NULL default '', " +
                "Versao_layout varchar(6) NOT NULL default '0.06' " +
            ");");
            // Seed rows give each model its Id_fabricante. Later methods target these rows by that
            // value or by Nome_Modelo, so changing an id here changes which rows those updates
            // reach.
            lScripts.Add("INSERT INTO modeloSAT ( Id_modeloSAT, Id_fabricante, Nome_Modelo ) VALUES ( 1, 0, 'D-SAT' );");
            lScripts.Add("INSERT INTO modeloSAT ( Id_modeloSAT, Id_fabricante, Nome_Modelo ) VALUES ( 2, 2, 'SS1000' );");
            lScripts.Add("INSERT INTO modeloSAT ( Id_modeloSAT, Id_fabricante, Nome_Modelo ) VALUES ( 3, 7, 'TS-1000' );");
            lScripts.Add("INSERT INTO modeloSAT ( Id_modeloSAT, Id_fabricante, Nome_Modelo ) VALUES ( 4, 4, 'GerSat' );");
            lScripts.Add("INSERT INTO modeloSAT ( Id_modeloSAT, Id_fabricante, Nome_Modelo ) VALUES ( 5, 1, 'SAT UR' );");
            lScripts.Add("INSERT INTO modeloSAT ( Id_modeloSAT, Id_fabricante, Nome_Modelo ) VALUES ( 6, 1, 'U-S@T' );");
            lScripts.Add("INSERT INTO modeloSAT ( Id_modeloSAT, Id_fabricante, Nome_Modelo ) VALUES ( 7, 5, 'Linker' );");
            lScripts.Add("INSERT INTO modeloSAT ( Id_modeloSAT, Id_fabricante, Nome_Modelo ) VALUES ( 8, 5, 'LinkerII' );");
            lScripts.Add("INSERT INTO modeloSAT ( Id_modeloSAT, Id_fabricante, Nome_Modelo ) VALUES ( 9, 3, 'RB-1000' );");
            lScripts.Add("INSERT INTO modeloSAT ( Id_modeloSAT, Id_fabricante, Nome_Modelo ) VALUES ( 10, 3, 'RB-2000' );");
            lScripts.Add("INSERT INTO modeloSAT ( Id_modeloSAT, Id_fabricante, Nome_Modelo ) VALUES ( 11, 6, 'EASYS@T' );");
            lScripts.Add("INSERT INTO modeloSAT ( Id_modeloSAT, Id_fabricante, Nome_Modelo ) VALUES ( 12, 8, 'NSAT4200' );");
            lScripts.Add("INSERT INTO modeloSAT ( Id_modeloSAT, Id_fabricante, Nome_Modelo ) VALUES ( 13, 9, 'DS-100i' );");
            // Id_fabricante 99 on this row is also matched by the CNPJ_Fabricante_Homol update in
            // Scripts_1_0_49_06 and by Scripts_1_0_53_00.
            lScripts.Add("INSERT INTO modeloSAT ( Id_modeloSAT, Id_fabricante, Nome_Modelo ) VALUES ( 14, 99, 'Emulador' );");
        }

        /// <summary>
        /// Adds the columns and the two tables used with the integrator, plus one more modeloSAT
        /// row, so it needs Scripts_1_0_32_00 to have created modeloSAT.
        /// </summary>
        private void Scripts_1_0_32_02(List<string> lScripts)
        {
            // DEFAULT 0 lets the NOT NULL column be added to an emit table that already has rows.
            lScripts.Add($"ALTER TABLE emit {reservedWord.AddColumn} Utiliza_Integrador_Sefaz tinyint DEFAULT 0 NOT NULL;");
            // Both key columns come from reservedWord.AutoIncrement, so the database generates the
            // key. XmlEnvio and the other required columns must be supplied on every insert.
            lScripts.Add($"CREATE TABLE requisicaoIntegrador (" +
                $"Id_requisicaoIntegrador INTEGER NOT NULL PRIMARY KEY {reservedWord.AutoIncrement}, " +
                "Identificador varchar(50) NOT NULL, " +
                "Cnpj varchar(14), " +
                "NSU INTEGER, " +
                $"XmlEnvio {reservedWord.NtextType} NOT NULL, " +
                $"XmlRecebido {reservedWord.NtextType}, " +
                "Metodo varchar(100) NOT NULL, " +
                "Componente varchar(50) NOT NULL, " +
                "DataEnvio datetime NOT NULL, " +
                "DataRecebimento datetime, " +
                "Etapa int NOT NULL, " +
                "Status int NOT NULL, " +
                $"SincronizadoMID {reservedWord.ByteType} NOT NULL default 0, " +
                "ID_Parent INTEGER, " +
                "Id_json INTEGER" +
            ");");
            // Id_requisicaoIntegrador is a plain integer column with no foreign-key constraint
            // declared, so nothing in this script ties its value to a row of requisicaoIntegrador.
            lScripts.Add($"CREATE TABLE dadosPagamentoCartao (" +
                $"Id_dadosPagamentoCartao INTEGER NOT NULL PRIMARY KEY {reservedWord.AutoIncrement}, " +
                "Id_requisicaoIntegrador INTEGER NOT NULL, " +
                "DataRequisicao datetime NOT NULL, " +
                "CodigoAutorizacao varchar(50), " +
                "InstituicaoFinanceira varchar(50), " +
                "CodigoPagamento varchar(50), " +
                "Tipo varchar(20), " +
                "ChaveAcessoValidador varchar(50)" +
            ");");
            lScripts.Add($"ALTER TABLE configuracoes {reservedWord.AddColumn} IntegradorInput varchar(200);");
            lScripts.Add($"ALTER TABLE configuracoes {reservedWord.AddColumn} IntegradorOutput varchar(200);");
            lScripts.Add($"ALTER TABLE configuracoes {reservedWord.AddColumn} PathIntegrador varchar(150);");
            // Ids 98 are chosen outside the 1–14 range seeded earlier, so this insert does not
            // collide with those keys.
            lScripts.Add("INSERT INTO modeloSAT ( Id_modeloSAT, Id_fabricante, Nome_Modelo ) VALUES ( 98, 98, 'Integrador' );");
        }

        /// <summary>
        /// Rebuilds configuracoes to a new column set through configuracoes_tmp: copy, drop,
        /// recreate, copy back, then drop the copy. Every step must stay in this order, because
        /// dropping configuracoes before the copy exists loses all settings rows.
        /// </summary>
        private void Scripts_1_0_32_05(List<string> lScripts)
        {
            lScripts.Add($"ALTER TABLE emit {reservedWord.AddColumn} ChaveAcessoValidador varchar(50) NULL;");
            // The copy takes every column named here, including ones added by earlier steps such
            // as SimulaComunicacaoSEFAZ, modeloSAT and the three Integrador columns. Each of them
            // must already exist on configuracoes or this statement fails.
            lScripts.Add(string.Format(reservedWord.CreateTableBySelect, "configuracoes_tmp",
                @"Id_configuracoes, chaveSAT, tipoCertificadoSAT, cnpjContribuinteSAT, codigoAtivacaoSAT, cnpjSoftwareSAT, assinaturaSAT, ufSAT, modoOfflineDesabilitado, modoOffline, versao, inativo, pathBackup, tempoBackup, utilizaSAT, LogSAT, fabricante, Prazo_Retencao_Logs, URL_Autenticacao, tempoTimeOut, ultimaAlteracaoHostSAT, tempoTimeOutSAT, maximoFilaSAT, PathDanfe, PathXML, tamanhopacote, Ciclo_Threads, Permite_Salvar_XML_Danfe, Ciclo_Thread_Contingencia, Configuracao_Rede, Executar_Configuracoes_SAT, Retorno_Configuracao_SAT, Data_Ultima_Carga_Status_Sefaz, Ciclo_Thread_Comunica_Central, Contingencia_apos_M0020, Qtde_Contingencia_Emitida, Indica_Zalvirel, Iniciar_Contingencia, Tentativas_Autenticacao, Agendar_Cancelamento_M0020, CodigoAtivacao, ChavePublica, Ciclo_Thread_Tempo_Medio_Autorizacao, TempoMaximoAutorizacao, ConsultarTempoMedio, Ciclo_Thread_Envio_Tempo_Medio, Qtde_Registros_Envio_Tempo_Medio, SimulaComunicacaoSEFAZ, modeloSAT, IntegradorInput, IntegradorOutput, PathIntegrador", "configuracoes", ""));
            lScripts.Add("drop table configuracoes;");
            // The column order of this CREATE is significant: the insert below copies back without
            // a target column list, so its select list has to match this order column for column.
            lScripts.Add($"CREATE TABLE configuracoes (" +
                "Id_configuracoes INTEGER NOT NULL PRIMARY KEY, " +
                "chaveSAT nvarchar(2), " +
                "tipoCertificadoSAT varchar(3), " +
                "cnpjContribuinteSAT nvarchar(14), " +
                "codigoAtivacaoSAT nvarchar(32), " +
                "cnpjSoftwareSAT nvarchar(14), " +
                "assinaturaSAT nvarchar(344), " +
                "ufSAT varchar(2), " +
                "modoOfflineDesabilitado tinyint NOT NULL DEFAULT 0, " +
                "modoOffline tinyint NOT NULL, " +
                "versao nvarchar(10), " +
                "inativo tinyint NOT NULL DEFAULT 0, " +
                "pathBackup nvarchar(150) NOT NULL DEFAULT 'C:\\Temp\\', " +
                "tempoBackup int NOT NULL DEFAULT 1, " +
                "utilizaSAT tinyint NOT NULL DEFAULT 0, " +
                "LogSAT tinyint NOT NULL DEFAULT 0, " +
                "fabricante tinyint default 0 NOT NULL, " +
                "Prazo_Retencao_Logs int NULL, " +
                "URL_Autenticacao varchar(200), " +
                "tempoTimeOut int DEFAULT 0 NOT NULL, " +
                "ultimaAlteracaoHostSAT datetime NULL, " +
                "tempoTimeOutSAT INTEGER NULL, " +
                "maximoFilaSAT INTEGER NULL, " +
                "PathDanfe varchar(150), " +
                "PathXML varchar(150), " +
                "tamanhopacote int default 50000 NOT NULL, " +
                "Ciclo_Threads int default 10 NOT NULL, " +
                "Permite_Salvar_XML_Danfe int default 1, " +
                "Ciclo_Thread_Contingencia int default 10 NOT NULL, " +
                $"Configuracao_Rede {reservedWord.NtextType} default NULL, " +
                $"Executar_Configuracoes_SAT {reservedWord.ByteType} default 0 NOT NULL, " +
                $"Retorno_Configuracao_SAT {reservedWord.NtextType} default NULL, " +
                "Data_Ultima_Carga_Status_Sefaz datetime default NULL, " +
                "Ciclo_Thread_Comunica_Central int default 720 NOT NULL, " +
                "Contingencia_apos_M0020 int default 2 NOT NULL, " +
                "Qtde_Contingencia_Emitida int default 0 NOT NULL, " +
                $"Indica_Zalvirel {reservedWord.ByteType} default 0 NOT NULL, " +
                $"Iniciar_Contingencia {reservedWord.ByteType} default 0 NOT NULL, " +
                $"Tentativas_Autenticacao {reservedWord.ByteType} default 1 NOT NULL, " +
                "Agendar_Cancelamento_M0020 int default 1, " +
                "CodigoAtivacao varchar(100), " +
                "ChavePublica varchar(1024), " +
                "Ciclo_Thread_Tempo_Medio_Autorizacao int null, " +
                $"TempoMaximoAutorizacao {reservedWord.NumericType} null, " +
                "ConsultarTempoMedio tinyint null, " +
                "Ciclo_Thread_Envio_Tempo_Medio int null, " +
                "Qtde_Registros_Envio_Tempo_Medio int null, " +
                "SimulaComunicacaoSEFAZ tinyint not null default 0, " +
                $"modeloSAT tinyint default 0, " +
                "IntegradorInput varchar(200), " +
                "IntegradorOutput varchar(200)" +
            ");");
            // Positional insert: the n-th selected column lands in the n-th column of the
            // recreated table. Reordering or adding a column in the CREATE above without doing the
            // same here shifts values into the wrong columns or fails on the count.
            lScripts.Add($"insert into configuracoes select Id_configuracoes, chaveSAT, tipoCertificadoSAT, cnpjContribuinteSAT, codigoAtivacaoSAT, cnpjSoftwareSAT, assinaturaSAT, ufSAT, modoOfflineDesabilitado, modoOffline, versao, inativo, pathBackup, tempoBackup, utilizaSAT, LogSAT, fabricante, Prazo_Retencao_Logs, URL_Autenticacao, tempoTimeOut, ultimaAlteracaoHostSAT, tempoTimeOutSAT, maximoFilaSAT, PathDanfe, PathXML, tamanhopacote, Ciclo_Threads, Permite_Salvar_XML_Danfe, Ciclo_Thread_Contingencia, Configuracao_Rede, Executar_Configuracoes_SAT, Retorno_Configuracao_SAT, Data_Ultima_Carga_Status_Sefaz, Ciclo_Thread_Comunica_Central, Contingencia_apos_M0020, Qtde_Contingencia_Emitida, Indica_Zalvirel, Iniciar_Contingencia, Tentativas_Autenticacao, Agendar_Cancelamento_M0020, CodigoAtivacao, ChavePublica, Ciclo_Thread_Tempo_Medio_Autorizacao, TempoMaximoAutorizacao, ConsultarTempoMedio, Ciclo_Thread_Envio_Tempo_Medio, Qtde_Registros_Envio_Tempo_Medio, SimulaComunicacaoSEFAZ, modeloSAT, IntegradorInput, IntegradorOutput from configuracoes_tmp;");
            // Runs after the copy-back, so every row ends with Permite_Salvar_XML_Danfe = 1
            // whatever value it had before the rebuild.
            lScripts.Add("update configuracoes set Permite_Salvar_XML_Danfe = 1;");
            // Dropped only after the copy-back succeeds, so the old data stays in the copy until
            // then.
            lScripts.Add("drop table configuracoes_tmp;");
        }

        /// <summary>
        /// Adds the MFE timeout column with a default of 0, then sets it for existing rows.
        /// </summary>
        private void Scripts_1_0_32_11(List<string> lScripts)
        {
            lScripts.Add($"ALTER TABLE configuracoes {reservedWord.AddColumn} tempoTimeOutMFE int DEFAULT 0 NOT NULL;");
            // Rows already present get 40, while rows inserted later without a value get the
            // column default 0. For example, a settings row that existed before this step reads
            // 40, and one inserted afterwards reads 0.
            lScripts.Add("update configuracoes set tempoTimeOutMFE = 40;");
        }

        /// <summary>
        /// DEFAULT 0 lets the NOT NULL counter be added to a table that already has rows, which
        /// then start at 0.
        /// </summary>
        private void Scripts_1_0_34_00(List<string> lScripts)
        {
            lScripts.Add($"ALTER TABLE configuracoes {reservedWord.AddColumn} QtdeAcessoM0053 int DEFAULT 0 NOT NULL;");
        }

        /// <summary>
        /// Adds one more model row and a nullable homologation CNPJ column on modeloSAT, filled in
        /// for one existing model only.
        /// </summary>
        private void Scripts_1_0_34_01(List<string> lScripts)
        {
            lScripts.Add("INSERT INTO modeloSAT ( Id_modeloSAT, Id_fabricante, Nome_Modelo ) VALUES ( 16, 2, 'SS-2000W' );");
            // Nullable, so every existing model keeps NULL here unless an UPDATE sets it.
            lScripts.Add($"ALTER TABLE modeloSAT {reservedWord.AddColumn} CNPJ_SH_Homol varchar(14) NULL;");
            // Matches on both Id_fabricante and Nome_Modelo, so it reaches only the row seeded
            // with id 8 in Scripts_1_0_32_00. If that name or manufacturer were changed, no row
            // would be updated and no error raised.
            lScripts.Add("UPDATE modeloSAT SET CNPJ_SH_Homol = '16716114000172' WHERE Id_fabricante = 5 AND Nome_Modelo = 'LinkerII';");
        }

        /// <summary>
        /// Creates the Lote table and adds a nullable text column to RetornoAutorizacoes.
        /// </summary>
        private void Scripts_1_0_36_05(List<string> lScripts)
        {
            // The key is generated through reservedWord.AutoIncrement. CancelamentoPendente starts
            // at 0 on every row inserted without it.
            lScripts.Add($"CREATE TABLE Lote(" +
                $"id_lote INTEGER PRIMARY KEY {reservedWord.AutoIncrement} NOT NULL, " +
                "id_nota INTEGER NOT NULL, " +
                "data_inicio DATETIME NOT NULL, " +
                "data_fim DATETIME NULL, " +
                $"xmlEnvio {reservedWord.NtextType} NOT NULL, " +
                $"xmlRetorno {reservedWord.NtextType} NULL, " +
                $"CancelamentoPendente bit DEFAULT 0 NOT NULL" +
            ")");
            // Uses a literal ADD, not reservedWord.AddColumn, so this text is the same in every
            // dialect.
            lScripts.Add($"ALTER TABLE RetornoAutorizacoes ADD XmlEventoDistribuicao {reservedWord.NtextType} NULL;");
        }

        /// <summary>
        /// Single nullable column, so existing RetornoAutorizacoes rows are unaffected apart from
        /// getting NULL.
        /// </summary>
        private void Scripts_1_0_38_05(List<string> lScripts)
        {
            lScripts.Add($"ALTER TABLE RetornoAutorizacoes ADD retorno {reservedWord.NtextType} NULL;");
        }

        /// <summary>
        /// Rebuilds historicoJson with the column set below, keeping each row's ID_historicoJson.
        /// The order is: create the temporary table, optionally allow explicit identity values,
        /// copy, disallow them again, drop the old table, then rename.
        /// </summary>
        private void Scripts_1_0_39_00(List<string> lScripts)
        {
            lScripts.Add($"CREATE TABLE historicoJsontmp (" +
                $"ID_historicoJson INTEGER PRIMARY KEY {reservedWord.AutoIncrement} NOT NULL, " +
                "Id_json INTEGER NOT NULL, " +
                $"jsonRecebido {reservedWord.NtextType} NOT NULL, " +
                "data datetime NOT NULL, " +
                "API nvarchar(50) NOT NULL, " +
                "numeroNota nvarchar(50) NULL, " +
                "serie nvarchar(10) NULL, " +
                "Session int NULL, " +
                $"retornoSAT {reservedWord.NtextType}, " +
                "status char(1), " +
                $"xmlSAT {reservedWord.NtextType}, " +
                "protocolo varchar(50), " +
                "nCFe_SAT varchar(10), " +
                $"URL_Autorizacao {reservedWord.NtextType}, " +
                "chave_Autorizacao varchar(44)" +
            ");");
            // IdentityInsertOn is a format string that takes the table name. It is added only when
            // the dialect supplies one; where it is blank, the copy relies on the database
            // accepting explicit key values without it.
            if (!string.IsNullOrWhiteSpace(reservedWord.IdentityInsertOn))
            {
                lScripts.Add(string.Format(reservedWord.IdentityInsertOn, "historicoJsontmp"));
            }
            // Both sides name their columns, so column order may differ between the old and new
            // tables. Every listed column must exist on historicoJson, or the statement fails
            // before anything is dropped.
            lScripts.Add("insert into historicoJsontmp (ID_historicoJson, Id_json, jsonRecebido, data, API, " +
                "numeroNota, serie, Session, retornoSAT, status, xmlSAT, protocolo, nCFe_SAT, URL_Autorizacao, " +
                "chave_Autorizacao) select ID_historicoJson, Id_json, jsonRecebido, data, API, numeroNota, serie, " +
                "Session, retornoSAT, status, xmlSAT, protocolo, nCFe_SAT, URL_Autorizacao, chave_Autorizacao " +
                "from historicoJson;");
            // Identity insert is switched off again right after the copy, before the table is
            // renamed, so later inserts go back to generated keys.
            if (!string.IsNullOrWhiteSpace(reservedWord.IdentityInsertOff))
            {
                lScripts.Add(string.Format(reservedWord.IdentityInsertOff, "historicoJsontmp"));
            }
            // Drop comes after the copy so the rows exist in historicoJsontmp before the original
            // disappears. The rename then needs the name to be free.
            lScripts.Add("drop table historicoJson;");
            // RenameTo takes the old and new names in that order, giving the rebuilt table the
            // original name that other statements use.
            lScripts.Add(string.Format(reservedWord.RenameTo, "historicoJsontmp", "historicoJson"));
        }

        /// <summary>
        /// Adds integration settings and tracking columns, and the IntegracaoSAP table.
        /// </summary>
        private void Scripts_1_0_41_00(List<string> lScripts)
        {
            // DEFAULT 1 gives every existing configuracoes row TipoIntegracao 1 and lets the
            // column be NOT NULL.
            lScripts.Add("ALTER TABLE configuracoes ADD TipoIntegracao " +
                                      "int DEFAULT 1 NOT NULL;");
            // NumeroNota uses reservedWord.Int64Type, unlike the integer Serie. Cod_Status_Sefaz
            // is NOT NULL with no default, so every insert must supply it.
            lScripts.Add($"CREATE TABLE IntegracaoSAP(id_SAP INTEGER PRIMARY KEY {reservedWord.AutoIncrement} NOT NULL, " +
                                "CNPJ varchar(14) NOT NULL, Id_produto INTEGER NOT NULL, " +
                                $"NumeroNota {reservedWord.Int64Type} NOT NULL, Serie INTEGER NOT NULL, Tipo_Processamento " +
                                "INTEGER NOT NULL, data_inicio DATETIME NOT NULL, data_fim DATETIME NULL, " +
                                $"xml {reservedWord.NtextType} NOT NULL, Retorno {reservedWord.NtextType} NULL, " +
                                $"StatusSincronizacaoSAP bit DEFAULT 0 NOT NULL, xmlEvento {reservedWord.NtextType} NULL, RetornoEvento {reservedWord.NtextType} NULL, " +
                                $"StatusSincronizacaoSAPEv bit DEFAULT 0 NOT NULL, Cod_Status_Sefaz varchar(10) NOT NULL)");
            // Added here as bit. Scripts_1_0_47_04 later rebuilds notaProcessoIncompleto with this
            // column as INT and copies the values across.
            lScripts.Add("ALTER TABLE notaProcessoIncompleto ADD StatusSincronizacaoSAP bit DEFAULT 0 NOT NULL;");
            lScripts.Add("ALTER TABLE notaProcessoIncompleto ADD DataProximaConsulta DATETIME NULL;");
            lScripts.Add("ALTER TABLE comunicacoes ADD DataUltimaAutenticacao DATETIME NULL;");
        }

        /// <summary>
        /// Adds three nullable columns to notaProcessoIncompleto. Scripts_1_0_47_04 copies them by
        /// name, so it needs this step to have run first.
        /// </summary>
        private void Scripts_1_0_44_01(List<string> lScripts)
        {
            lScripts.Add($"ALTER TABLE notaProcessoIncompleto ADD xmlEnviado {reservedWord.NtextType} NULL;");
            lScripts.Add("ALTER TABLE notaProcessoIncompleto ADD serieSubs " +
                            "varchar(10) NULL;");
            lScripts.Add("ALTER TABLE notaProcessoIncompleto ADD numeroNotaSubs " +
                            "varchar(50) NULL;");
        }

        /// <summary>
        /// Creates the Excesso table and gives it one starting row, inserted differently per
        /// dialect.
        /// </summary>
        private void Scripts_1_0_45_01(List<string> lScripts)
        {
            // Every column except the generated id_Excesso is nullable, so a row can be inserted
            // with a single value.
            lScripts.Add($"CREATE TABLE Excesso(id_Excesso INTEGER PRIMARY KEY {reservedWord.AutoIncrement} NOT NULL, " +
                                "Contingecia INTEGER NULL, DataContingencia DateTime NULL, Guarda " +
                                "INTEGER NULL, DataGuarda DateTime NULL, ProcessoIncompleto INTEGER NULL, " +
                                "DataProcessoIncompleto DateTime NULL, IntegracaoSAP INTEGER NULL, " +
                                "DataIntegracaoSAP DateTime NULL)");

            // Runtime type check on the concrete subclass: only an instance whose exact type is
            // DatabaseSqlServer takes the first branch, and a subclass of it would take the else
            // branch.
            if (GetType() == typeof(DatabaseSqlServer))
            {
                // SQL Server rejects an explicit value for an identity column unless identity
                // insert is on, so this branch supplies a different column and lets the database
                // assign id_Excesso.
                lScripts.Add("INSERT INTO Excesso(Contingecia) VALUES(0)");
            }
            else
            {
                // Other dialects accept an explicit key, so the row is created with id_Excesso 1
                // and all other columns NULL. In the SQL Server branch, by contrast, Contingecia
                // is 0.
                lScripts.Add("INSERT INTO Excesso(id_Excesso) VALUES(1)");
            }
        }

        /// <summary>
        /// Adds two date columns to configuracoes, stamps them with today's date and moves the
        /// layout version of models still on the old value.
        /// </summary>
        private void Scripts_1_0_46_01(List<string> lScripts)
        {
            lScripts.Add("ALTER TABLE configuracoes ADD UltimaAutenticacao DATETIME NULL;");
            lScripts.Add("ALTER TABLE configuracoes ADD DataCompactacao DATETIME NULL;");
            // dateTodayFormat is concatenated without quotes, so it must already be a complete SQL
            // literal or expression in the current dialect. Both UPDATEs apply to every row.
            lScripts.Add("UPDATE configuracoes SET UltimaAutenticacao=" + dateTodayFormat + ";");
            lScripts.Add("UPDATE configuracoes SET DataCompactacao=" + dateTodayFormat + ";");
            // Changes only rows still holding '0.06', such as those that kept the modeloSAT
            // default from Scripts_1_0_32_00. Rows with any other value are left as they are.
            lScripts.Add("UPDATE modeloSAT SET versao_layout='0.07' WHERE versao_layout='0.06';");
        }

        private void Scripts_1_0_46_02(List<string> lScripts)
        {
            lScripts.Add($"CREATE TABLE RetornoConsulta (" +
                $"id_nota integer PRIMARY KEY {reservedWord.AutoIncrement} NOT NULL, " +
                "id_produto int NOT NULL, data_solicitacao datetime NOT NULL, " +
                "data_alteracao datetime NOT NULL, CNPJ varchar(14) NOT NULL, " +
                $"numeroNota {reservedWord.Int64Type} NOT NULL, serie int NOT NULL, " +
                $" jsonretornoConsulta {reservedWord.NtextType} NULL)");
        }

        /// <summary>
        /// Rebuilds autorizacoesPendentes with the column set below, keeping each row's
        /// Id_autorizacao. The steps follow the same order as the historicoJson rebuild in
        /// Scripts_1_0_39_00.
        /// </summary>
        private void Scripts_1_0_47_01(List<string> lScripts)
        {
            // StatusSincronizacaoSAP and StatusOcorrenciaClient get NOT NULL defaults here, so
            // rows inserted after the rebuild without those columns get 0.
            lScripts.Add($"CREATE TABLE autorizacoesPendentestmp (" +
                            $"Id_autorizacao INTEGER NOT NULL PRIMARY KEY " +
                            $"{reservedWord.AutoIncrement}, Id_produto INTEGER NOT NULL, " +
                            $"xml {reservedWord.NtextType}, data datetime NOT NULL, " +
                            "dataLimite datetime NOT NULL, numeroNota nvarchar(50), " +
                            $"serie nvarchar(10), retorno {reservedWord.NtextType}, Lx_status INTEGER NOT NULL, Id_emit " +
                            $"INTEGER, json_canc_inut {reservedWord.NtextType}, Evento_XML CHAR, Consulta_Status tinyint, retorno_SAT " +
                            $"{reservedWord.NtextType}, email_SAT varchar(100) NULL, Permite_Inutilizar_Contingencia {reservedWord.ByteType}, " +
                            "URL_Autorizacao varchar(100), DataProximaConsulta DATETIME NULL, StatusSincronizacaoSAP int DEFAULT 0 NOT NULL, " +
                            "StatusOcorrenciaClient bit DEFAULT 0 NOT NULL);");
            // Lets the copy below write explicit Id_autorizacao values into the auto-increment key
            // in dialects that need a switch for that. It is skipped where the dialect gives a
            // blank string.
            if (!string.IsNullOrWhiteSpace(reservedWord.IdentityInsertOn))
            {
                lScripts.Add(string.Format(reservedWord.IdentityInsertOn, "autorizacoesPendentestmp"));
            }
            // Named columns on both sides. Every column in the select must already exist on
            // autorizacoesPendentes, including DataProximaConsulta, StatusSincronizacaoSAP and
            // StatusOcorrenciaClient.
            lScripts.Add("insert into autorizacoesPendentestmp (Id_autorizacao, Id_produto, " +
                            "xml, data, dataLimite, numeroNota, serie, retorno, " +
                            "Lx_status, Id_emit, json_canc_inut, Evento_XML, " +
                            "Consulta_Status, retorno_SAT, email_SAT, Permite_Inutilizar_Contingencia, URL_Autorizacao, " +
                            "DataProximaConsulta, StatusSincronizacaoSAP, StatusOcorrenciaClient) " +
                            "select Id_autorizacao, Id_produto, xml, data, dataLimite, " +
                            "numeroNota, serie, retorno, " +
                            "Lx_status, Id_emit, json_canc_inut, Evento_XML, " +
                            "Consulta_Status, retorno_SAT, email_SAT, Permite_Inutilizar_Contingencia, URL_Autorizacao, " +
                            "DataProximaConsulta, StatusSincronizacaoSAP, StatusOcorrenciaClient " +
                            "from autorizacoesPendentes;");
            if (!string.IsNullOrWhiteSpace(reservedWord.IdentityInsertOff))
            {
                lScripts.Add(string.Format(reservedWord.IdentityInsertOff, "autorizacoesPendentestmp"));
            }
            // The original is dropped only after its rows are in the temporary table, and before
            // the rename needs its name.
            lScripts.Add("drop table autorizacoesPendentes;");
            // RenameTo receives the temporary name first and the final name second.
            lScripts.Add(string.Format(reservedWord.RenameTo, "autorizacoesPendentestmp", "autorizacoesPendentes"));
        }

        /// <summary>
        /// Rebuilds notaProcessoIncompleto so that StatusSincronizacaoSAP, a bit since
        /// Scripts_1_0_41_00, becomes INT DEFAULT 0 NOT NULL. Ids are kept through the
        /// identity-insert switches, as in the other rebuilds.
        /// </summary>
        private void Scripts_1_0_47_04(List<string> lScripts)
        {
            // This column list has to cover every column that later steps expect on
            // notaProcessoIncompleto, because only the listed columns survive the drop below.
            lScripts.Add($"CREATE TABLE notaProcessoIncompletotmp (" +
                                $"id_nota INTEGER PRIMARY KEY {reservedWord.AutoIncrement} NOT NULL, " +
                                "id_produto INTEGER NOT NULL, " +
                                "data datetime NOT NULL, numeroNota varchar(50) NULL, " +
                                "serie varchar(10) NULL, lx_status_nota INTEGER NOT NULL," +
                                " id_emit INTEGER NULL, tpAmb INTEGER NULL, Controle_Retorno_PDV int," +
                                " URL_Autorizacao varchar(100), " +
                                "StatusSincronizacaoSAP INT DEFAULT 0 NOT NULL, " +
                                "DataProximaConsulta DATETIME NULL, " +
                                "StatusOcorrenciaClient BIT DEFAULT 0 NOT NULL, " +
                                $"xmlEnviado {reservedWord.NtextType} NULL, serieSubs varchar(10) NULL, numeroNotaSubs varchar(50) NULL);");
            if (!string.IsNullOrWhiteSpace(reservedWord.IdentityInsertOn))
            {
                lScripts.Add(string.Format(reservedWord.IdentityInsertOn, "notaProcessoIncompletotmp"));
            }
            // Copies by name, including xmlEnviado, serieSubs and numeroNotaSubs from
            // Scripts_1_0_44_01. Each bit value of StatusSincronizacaoSAP is stored as its integer
            // 0 or 1.
            lScripts.Add("insert into notaProcessoIncompletotmp (id_nota, id_produto, data, numeroNota, serie, lx_status_nota, id_emit, tpAmb, " +
                "Controle_Retorno_PDV, URL_Autorizacao, StatusSincronizacaoSAP, DataProximaConsulta, StatusOcorrenciaClient, xmlEnviado, " +
                "serieSubs, numeroNotaSubs) select id_nota, id_produto, data, numeroNota, serie, lx_status_nota, id_emit, tpAmb, " +
                "Controle_Retorno_PDV, URL_Autorizacao, StatusSincronizacaoSAP, DataProximaConsulta, StatusOcorrenciaClient, xmlEnviado, " +
                "serieSubs, numeroNotaSubs from notaProcessoIncompleto;");
            if (!string.IsNullOrWhiteSpace(reservedWord.IdentityInsertOff))
            {
                lScripts.Add(string.Format(reservedWord.IdentityInsertOff, "notaProcessoIncompletotmp"));
            }
            lScripts.Add("drop table notaProcessoIncompleto;");
            // After the rename the table is back under its usual name, so Scripts_1_0_50_01 can
            // add DataInclusao to it.
            lScripts.Add(string.Format(reservedWord.RenameTo, "notaProcessoIncompletotmp", "notaProcessoIncompleto"));
        }

        /// <summary>
        /// Adds two models and an IE homologation column, then fills the homologation fields for
        /// just those two rows.
        /// </summary>
        private void Scripts_1_0_49_00(List<string> lScripts)
        {
            lScripts.Add("INSERT INTO modeloSAT ( Id_modeloSAT, Id_fabricante, Nome_Modelo ) VALUES (18, 3, 'SAT GO' );");
            lScripts.Add("INSERT INTO modeloSAT ( Id_modeloSAT, Id_fabricante, Nome_Modelo ) VALUES (19, 5, 'Smart' );");
            // The UPDATEs below set IE_Homol, so the column has to be added first.
            lScripts.Add($"ALTER TABLE modeloSAT {reservedWord.AddColumn} IE_Homol varchar(12) NULL;");
            // Matches both manufacturer and name, so only the row inserted above is changed. It
            // sets the layout to '0.07' directly, because these rows were inserted with the '0.06'
            // default after Scripts_1_0_46_01 had already run.
            lScripts.Add("UPDATE modeloSAT SET CNPJ_SH_Homol = '16716114000172', IE_Homol='111111111111', versao_layout='0.07' WHERE Id_fabricante = 3 AND Nome_Modelo = 'SAT GO';");
            lScripts.Add("UPDATE modeloSAT SET CNPJ_SH_Homol = '14200166000166', IE_Homol='111111111111', versao_layout='0.07' WHERE Id_fabricante = 5 AND Nome_Modelo = 'Smart';");
        }

        /// <summary>
        /// Adds a manufacturer CNPJ column to modeloSAT, fills it by Id_fabricante and merges
        /// manufacturer 12 into 3.
        /// </summary>
        private void Scripts_1_0_49_06(List<string> lScripts)
        {
            // Nullable column. Models whose Id_fabricante matches none of the UPDATEs below, such
            // as 98, keep NULL.
            lScripts.Add($"ALTER TABLE modeloSAT {reservedWord.AddColumn} CNPJ_Fabricante_Homol varchar(14) NULL;");
            lScripts.Add("UPDATE modeloSAT SET CNPJ_Fabricante_Homol='61099008000141' WHERE Id_fabricante=0;");
            lScripts.Add("UPDATE modeloSAT SET CNPJ_Fabricante_Homol='88979042000167' WHERE Id_fabricante=1;");
            lScripts.Add("UPDATE modeloSAT SET CNPJ_Fabricante_Homol='53485215000106' WHERE Id_fabricante=2;");
            lScripts.Add("UPDATE modeloSAT SET CNPJ_Fabricante_Homol='82373077000171' WHERE Id_fabricante=3;");
            lScripts.Add("UPDATE modeloSAT SET CNPJ_Fabricante_Homol='03654119000176' WHERE Id_fabricante=4;");
            lScripts.Add("UPDATE modeloSAT SET CNPJ_Fabricante_Homol='14200166000166' WHERE Id_fabricante=5;");
            lScripts.Add("UPDATE modeloSAT SET CNPJ_Fabricante_Homol='05761098000113' WHERE Id_fabricante=6;");
            lScripts.Add("UPDATE modeloSAT SET CNPJ_Fabricante_Homol='08723218000186' WHERE Id_fabricante=7;");
            lScripts.Add("UPDATE modeloSAT SET CNPJ_Fabricante_Homol='10261693000120' WHERE Id_fabricante=8;");
            lScripts.Add("UPDATE modeloSAT SET CNPJ_Fabricante_Homol='45170289000125' WHERE Id_fabricante=9;");
            lScripts.Add("UPDATE modeloSAT SET CNPJ_Fabricante_Homol='03654119000176' WHERE Id_fabricante=10;");
            lScripts.Add("UPDATE modeloSAT SET CNPJ_Fabricante_Homol='08238299000129' WHERE Id_fabricante=11;");
            lScripts.Add("UPDATE modeloSAT SET CNPJ_Fabricante_Homol='27101611000182' WHERE Id_fabricante=12;");
            lScripts.Add("UPDATE modeloSAT SET CNPJ_Fabricante_Homol='11111111111111' WHERE Id_fabricante=99;");
            // Runs after the per-manufacturer updates, so rows moved from 12 to 3 keep the
            // CNPJ_Fabricante_Homol value set for 12 above. They do not take the value set for 3.
            lScripts.Add("UPDATE modeloSAT SET Id_fabricante=3 WHERE Id_fabricante=12;");
            // Settings that pointed at manufacturer 12 are moved to 3 before the manufacturer row
            // is deleted, so no configuracoes row is left referring to 12.
            lScripts.Add("UPDATE configuracoes SET fabricante=3 WHERE fabricante=12;");
            // Deleted last, after modeloSAT and configuracoes no longer use Id_fabricante 12.
            lScripts.Add("DELETE FROM fabricantes_autorizados WHERE Id_fabricante=12;");
        }

        /// <summary>
        /// Adds DataInclusao to notaProcessoIncompleto and back-fills it for existing rows.
        /// </summary>
        private void Scripts_1_0_50_01(List<string> lScripts)
        {
            lScripts.Add($"ALTER TABLE notaProcessoIncompleto {reservedWord.AddColumn} " +
                $"DataInclusao datetime NULL;");
            // Every existing row copies its own Data, so for example a row with Data set to some
            // day gets that same DataInclusao. Rows inserted later stay NULL unless the inserting
            // code sets the column.
            lScripts.Add("UPDATE notaProcessoIncompleto SET DataInclusao=Data;");
        }

        /// <summary>
        /// Adds a nullable ProximaConsulta column and sets both homologation fields for models with
        /// Id_fabricante 99.
        /// </summary>
        private void Scripts_1_0_53_00(List<string> lScripts)
        {
            lScripts.Add($"ALTER TABLE RetornoAutorizacoes {reservedWord.AddColumn} ProximaConsulta datetime NULL;");
            // Needs both CNPJ_SH_Homol from Scripts_1_0_34_01 and IE_Homol from Scripts_1_0_49_00
            // to exist already.
            lScripts.Add("UPDATE modeloSAT SET CNPJ_SH_Homol='11111111111111', IE_Homol='111111111111' WHERE Id_fabricante=99;");
        }

        /// <summary>
        /// Nullable date column, so existing configuracoes rows get NULL and nothing else changes.
        /// </summary>
        private void Scripts_1_0_54_01(List<string> lScripts)
        {
            lScripts.Add($"ALTER TABLE configuracoes {reservedWord.AddColumn} BloqueioConsumoIndevido datetime NULL;");
        }
    }
}
