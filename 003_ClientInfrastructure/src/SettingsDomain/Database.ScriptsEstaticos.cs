/*
 * Builds schema-migration SQL for the settings database: each Scripts_* method appends statements
 * to a list the caller passes in, in the order they are meant to run, and executes nothing itself.
 * The static methods emit fixed SQL text (ALTER TABLE ... ADD with bit columns, seed inserts and
 * updates on fabricantes_autorizados, modeloSAT and erros_SAT). The instance methods splice
 * dialect fragments from this.reservedWord (add-column keyword, auto-increment, long-text type,
 * identity-insert and rename templates), so the same method yields SQL matching whichever dialect
 * reservedWord describes. Structural changes rebuild a table: create a *tmp copy, copy the rows,
 * drop the original, then rename the copy. FormatCurrentDateDatabaseType separately fills the
 * shared dateTodayFormat field with a literal for today's date in the current dialect.
 */
namespace Client.Infrastructure.SettingsDomain
{
    using Client.Infrastructure.Interfaces;
    using System;
    using System.Collections.Generic;

    public abstract partial class Database : IDatabaseClient
    {
        /// <summary>
        /// Adds three bit flags and one nullable date column. Pairing NOT NULL with DEFAULT 0 lets
        /// a bit column be added to a table that already has rows, because those rows take 0.
        /// DataProximaConsulta has no default, so existing rows read NULL.
        /// </summary>
        private static void Scripts_1_0_41_01(System.Collections.Generic.List<string> lScripts)
        {
            lScripts.Add("ALTER TABLE notaProcessoIncompleto ADD StatusOcorrenciaClient bit DEFAULT 0 NOT NULL;");
            lScripts.Add("ALTER TABLE autorizacoesPendentes ADD DataProximaConsulta DATETIME NULL;");
            lScripts.Add("ALTER TABLE autorizacoesPendentes ADD StatusSincronizacaoSAP bit DEFAULT 0 NOT NULL;");
            lScripts.Add("ALTER TABLE autorizacoesPendentes ADD StatusOcorrenciaClient bit DEFAULT 0 NOT NULL;");
        }

        private static void Scripts_1_0_41_02(System.Collections.Generic.List<string> lScripts)
        {
            // Both columns are NOT NULL with DEFAULT 0, so every existing fabricantes_autorizados
            // row starts with usa_persistencia_sessao 0 and Session 0.
            lScripts.Add("ALTER TABLE fabricantes_autorizados ADD usa_persistencia_sessao bit DEFAULT 0 NOT NULL;");
            lScripts.Add("ALTER TABLE fabricantes_autorizados ADD Session int DEFAULT 0 NOT NULL;");
        }

        private static void Scripts_1_0_43_03(System.Collections.Generic.List<string> lScripts)
        {
            // The fabricantes_autorizados row is inserted first so that the model row added next,
            // whose Id_fabricante is 11, refers to a manufacturer that already exists.
            lScripts.Add("INSERT INTO fabricantes_autorizados(Id_fabricante, Nome_Fabricante, Inativo, Ordem, usa_persistencia_sessao, Session) VALUES(11, 'S@t ID', 0, 13, 0, 0);");
            lScripts.Add("INSERT INTO modeloSAT ( Id_modeloSAT, Id_fabricante, Nome_Modelo) VALUES (17, 11, 'ControlID');");
        }
        /// <summary>
        /// Existing configuracoes rows take the default, so UtilizaDllMFe reads 1 immediately after
        /// the column is added.
        /// </summary>
        private static void Scripts_1_0_44_00(System.Collections.Generic.List<string> lScripts)
        {
            lScripts.Add("ALTER TABLE configuracoes ADD UtilizaDllMFe bit DEFAULT 1 NOT NULL;");
        }

        /// <summary>
        /// Has no WHERE clause, so it forces UtilizaDllMFe to 1 on every configuracoes row,
        /// overwriting any value set since the column was added.
        /// </summary>
        private static void Scripts_1_0_44_01_OR_HIGHER(System.Collections.Generic.List<string> lScripts)
        {
            lScripts.Add("UPDATE configuracoes SET UtilizaDllMFe = 1;");
        }

        private static void Scripts_1_0_45_00(System.Collections.Generic.List<string> lScripts)
        {
            // DEFAULT 0 keeps the flag cleared on every existing configuracoes row.
            lScripts.Add("ALTER TABLE configuracoes ADD UsuarioSenhaInvalidos bit DEFAULT 0 NOT NULL;");
        }
        private static void Scripts_1_0_49_05(System.Collections.Generic.List<string> lScripts)
        {
            // Shifts Ordem up by one for manufacturers with Ids 4 through 89, opening a slot for
            // the insert that follows. For example, Id 5 with Ordem 6 moves to Ordem 7, so the new
            // row can take Ordem 6 without tying with it. Ids 1 to 3 and 90 or above keep their
            // Ordem.
            lScripts.Add("update fabricantes_autorizados set ordem=ordem+1 where Id_fabricante>3 and id_fabricante<90;");
            lScripts.Add("INSERT INTO fabricantes_autorizados(Id_fabricante, Nome_Fabricante, Inativo, Ordem, usa_persistencia_sessao, Session) VALUES(12, 'Bematech GO', 0, 6, 0, 0);");
            // The model row is matched by its Nome_Modelo text rather than by Id, and is moved to
            // the manufacturer inserted just above. If no row has that name, nothing changes.
            lScripts.Add("UPDATE modeloSAT SET Id_fabricante=12 WHERE Nome_Modelo = 'SAT GO';");
        }

        private static void Scripts_2_0_00_00(System.Collections.Generic.List<string> lScripts)
        {
            // Sets Inativo to 1 for the listed manufacturers instead of deleting them, so
            // modeloSAT rows that still point at them keep a matching row. Later scripts set
            // Inativo back to 0 for some of these Ids.
            lScripts.Add("UPDATE fabricantes_autorizados set Inativo = 1 WHERE Id_fabricante in (1, 4, 6, 7, 8, 9, 10, 11)");
            // Removes the model rows by primary key. Ids that are not present are simply not
            // matched.
            lScripts.Add("DELETE FROM modeloSAT WHERE Id_modeloSAT in (2, 7, 8, 9)");
        }

        private static void Scripts_2_1_00_00(System.Collections.Generic.List<string> lScripts)
        {
            // Inserts a manufacturer and then a model that refers to it by Id_fabricante 12.
            // Unlike the earlier model inserts, this one also fills Versao_Layout and
            // CNPJ_Fabricante_Homol.
            lScripts.Add("INSERT INTO fabricantes_autorizados(Id_fabricante, Nome_Fabricante, Inativo, Ordem, usa_persistencia_sessao, Session) VALUES(12, 'CS Devices', 0, 14, 0, 0);");
            lScripts.Add("INSERT INTO modeloSAT ( Id_modeloSAT, Id_fabricante, Nome_Modelo, Versao_Layout, CNPJ_Fabricante_Homol) VALUES (20, 12, 'SAT-CARE', '0.07', 30832338000170);");
        }

        private static void Scripts_2_2_00_00(System.Collections.Generic.List<string> lScripts)
        {
            // Changes only the model row with Id_modeloSAT 20, which is the row inserted by
            // Scripts_2_1_00_00, by setting its two homologation columns.
            lScripts.Add("UPDATE modeloSAT set CNPJ_SH_Homol = 16716114000172, IE_Homol = 111111111111 WHERE Id_modeloSAT = 20");
        }

        private static void Scripts_2_3_01_00(System.Collections.Generic.List<string> lScripts)
        {
            // Sets the homologation columns on model row 3 only.
            lScripts.Add("UPDATE modeloSAT set CNPJ_SH_Homol = 16716114000172, IE_Homol = 149626224113 WHERE Id_modeloSAT = 3");
            // Id 7 is one of the manufacturers Scripts_2_0_00_00 marked inactive. This sets it
            // active again.
            lScripts.Add("UPDATE fabricantes_autorizados set Inativo = 0 WHERE Id_fabricante = 7");
        }

        private static void Scripts_2_6_03_00(System.Collections.Generic.List<string> lScripts)
        {
            // Sets the homologation columns on model row 15 only.
            lScripts.Add("UPDATE modeloSAT set CNPJ_SH_Homol = 16716114000172, IE_Homol = 000052619494 WHERE Id_modeloSAT = 15");
            // Id 10 was also marked inactive by Scripts_2_0_00_00. This sets it active again.
            lScripts.Add("UPDATE fabricantes_autorizados set Inativo = 0 WHERE Id_fabricante = 10");
        }

        /// <summary>
        /// Seeds erros_SAT with additional codes. In the table as rebuilt by Scripts_1_0_11,
        /// codigo_erro is the primary key, so each insert needs a code that is not already stored.
        /// </summary>
        private static void Scripts_2_9_04_02(System.Collections.Generic.List<string> lScripts)
        {
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1536, 'WA05', 'Rejeição: código da credenciadora de cartão de débito ou crédito não informado para meio de pagamento cartão de débito ou crédito')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1751, 'I19', 'Rejeição: não informado código do produto.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1752, 'I19', 'Rejeição: código de produto informado fora do padrão ANP.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1602, 'N03', 'Alerta: Código de regime tributário é incompatível com o grupo de ICMS40.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1603, 'N04', 'Alerta: Código de regime tributário é incompatível com o grupo de ICMSSN102.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1604, 'N05', 'Alerta: Código de regime tributário é incompatível com o grupo de ICMSSN900.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1998, '', 'Rejeição: Não é possível gerar o cupom com os dados de entrada informados, pois resultam valores negativos.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1451, '', 'Rejeição: Houve uma quebra de vínculo entre o CNPJ do contribuinte e o CNPJ do desenvolvedor do AC. Esta restrição impede a vinculação com esses dados.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1540, '', 'Rejeição: CNPJ da Software House + CNPJ do emitente assinado no campo signAC difere do informado no campo CNPJvalue')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1111, '', 'Rejeição: Dados informados no processo de assinatura não são válidos conforme controles da retaguarda')");
            // Has no WHERE clause, so erro_permite_contingencia becomes 'false' on every row, both
            // the ones inserted just above and any that already existed.
            lScripts.Add("UPDATE erros_SAT SET erro_permite_contingencia='false'");
        }

        /// <summary>
        /// Caches today's date as a ready-to-embed SQL literal in dateTodayFormat. The value is
        /// computed once per call, so it stays fixed until this method runs again.
        /// </summary>
        private void FormatCurrentDateDatabaseType()
        {
            // The check compares exact runtime types, so only an instance whose type is exactly
            // DatabaseSqlServer gets the convert(date, ..., 121) wrapper. Every other type,
            // including any subclass of DatabaseSqlServer, gets a plain quoted 'yyyy-MM-dd'
            // string.
            if (this.GetType() == typeof(DatabaseSqlServer))
                this.dateTodayFormat = $"convert(date, '{System.DateTime.Today.ToString("yyyy-MM-dd")}', 121)";
            else
                this.dateTodayFormat = $"'{System.DateTime.Today.ToString("yyyy-MM-dd")}'";
        }

        /// <summary>
        /// Rebuilds nine tables so their column definitions match the current dialect. Column types
        /// and auto-increment clauses come from reservedWord, and each table's data is carried over
        /// through a *tmp copy.
        /// </summary>
        private void Scripts_1_0_11(System.Collections.Generic.List<string> lScripts)
        {
            // These two columns are added to the old table first because the later copy into
            // autorizacoesPendentestmp selects json_canc_inut and Evento_XML. Without them, that
            // SELECT would fail.
            lScripts.Add("ALTER TABLE autorizacoesPendentes " + this.reservedWord.AddColumn + " json_canc_inut varchar(8000) NULL;");
            lScripts.Add("ALTER TABLE autorizacoesPendentes " + this.reservedWord.AddColumn + " Evento_XML char(1) NULL;");

            // Each *tmp table is created under a name that differs from the live table, so both
            // can exist side by side while rows are copied.
            lScripts.Add("CREATE TABLE autenticacaotmp (Id_autenticacao INTEGER PRIMARY KEY " + this.reservedWord.AutoIncrement + " NOT NULL, UserName nvarchar(60) NULL, Password nvarchar(200) NULL, applicationId nvarchar(60) NULL, Proxy_Utiliza tinyint NOT NULL default 0, Proxy_Servidor nvarchar(100) NULL, Proxy_Porta INTEGER NULL, Proxy_Dominio_Usuario nvarchar(100) NULL, Proxy_Senha_Usuario nvarchar(100) NULL, Proxy_Usuario nvarchar(100) NULL);");
            lScripts.Add("CREATE TABLE autorizacoesPendentestmp (Id_autorizacao INTEGER NOT NULL PRIMARY KEY " + this.reservedWord.AutoIncrement + ", Id_produto INTEGER NOT NULL, xml " + this.reservedWord.NtextType + ", data datetime NOT NULL, dataLimite datetime NOT NULL, numeroNota nvarchar(50), serie nvarchar(10), retorno " + this.reservedWord.NtextType + ", Lx_status INTEGER NOT NULL, Id_emit INTEGER, json_canc_inut " + this.reservedWord.NtextType + ", Evento_XML CHAR);");
            lScripts.Add("CREATE TABLE comunicacoestmp (Id_comunicacoes INTEGER PRIMARY KEY " + this.reservedWord.AutoIncrement + " NOT NULL, Sistema nvarchar(60) NULL, URL nvarchar(100) NULL);");
            lScripts.Add("CREATE TABLE comunicacoesHisttmp (Id_comunicacoesHist INTEGER PRIMARY KEY " + this.reservedWord.AutoIncrement + " NOT NULL, tipoComunicacao nvarchar(60) NULL, data datetime NOT NULL, dataRetorno datetime NULL, sucesso tinyint NOT NULL, qtdeNotas INTEGER NOT NULL, erro " + this.reservedWord.NtextType + " NULL);");
            // configuracoestmp declares Id_configuracoes without AutoIncrement, so its copy below
            // is not wrapped in identity-insert statements.
            lScripts.Add("CREATE TABLE configuracoestmp (Id_configuracoes INTEGER NOT NULL PRIMARY KEY, chaveSAT nvarchar(2), tipoCertificadoSAT varchar(3), cnpjContribuinteSAT nvarchar(14), codigoAtivacaoSAT nvarchar(32), cnpjSoftwareSAT nvarchar(14), assinaturaSAT nvarchar(344), ufSAT varchar(2), modoOfflineDesabilitado tinyint NOT NULL DEFAULT 0, modoOffline tinyint NOT NULL, versao nvarchar(10), inativo tinyint NOT NULL DEFAULT 0, pathBackup nvarchar(150) NOT NULL DEFAULT 'C:\\Temp\\', tempoBackup int NOT NULL DEFAULT 1, utilizaSAT tinyint NOT NULL DEFAULT 0, LogSAT tinyint NOT NULL DEFAULT 0);");
            lScripts.Add("CREATE TABLE contingenciaOffHistSettmp (Id_contingenciaOffHistSet INTEGER PRIMARY KEY " + this.reservedWord.AutoIncrement + " NOT NULL, xmlVenda " + this.reservedWord.NtextType + " NULL, dataContingencia datetime NOT NULL, dataEnvio datetime NOT NULL, dataLimite datetime NOT NULL, xmlRetorno " + this.reservedWord.NtextType + " NULL);");
            lScripts.Add("CREATE TABLE emittmp (Id_emit INTEGER PRIMARY KEY " + this.reservedWord.AutoIncrement + " NOT NULL, CNPJ nvarchar(14) NULL, xFant nvarchar(60) NULL, xNome nvarchar(60) NULL, dadosEmissor " + this.reservedWord.NtextType + " NULL, Indica_Usuario_Autenticacao tinyint NOT NULL, Lx_Tipo_Filial tinyint NOT NULL, Indica_Emissor tinyint NOT NULL, xLgr nvarchar(60) NULL, nro nvarchar(60) NULL, xCpl nvarchar(60) NULL, xBairro nvarchar(60) NULL, xMun nvarchar(60) NULL, CEP nvarchar(8) NULL, IE nvarchar(12) NULL, IM nvarchar(15) NULL, cRegTrib decimal(1,0) NULL, cRegTribISSQN decimal(1,0) NULL, indRatISSQN nvarchar(1) NULL, Id_emissorPrincipal INTEGER NULL);");
            // erros_SATtmp keys on codigo_erro with no auto-increment, so its copy is likewise not
            // wrapped in identity-insert statements.
            lScripts.Add("CREATE TABLE erros_SATtmp (codigo_erro INTEGER PRIMARY KEY NOT NULL, tag_xml nVARCHAR(10) NOT NULL, descricao nVARCHAR(300) NOT NULL);");
            lScripts.Add("CREATE TABLE jsontmp (Id_json INTEGER PRIMARY KEY " + this.reservedWord.AutoIncrement + " NOT NULL, jsonRecebido " + this.reservedWord.NtextType + " NOT NULL, data datetime NOT NULL, API nvarchar(50) NOT NULL, numeroNota nvarchar(50) NULL, serie nvarchar(10) NULL, Session int NULL, retornoSAT " + this.reservedWord.NtextType + ", status char(1), xmlSAT " + this.reservedWord.NtextType + ");");

            // When the dialect supplies an identity-insert template, it is formatted with the
            // table name and added before the copy, so the original Id values can be written into
            // the auto-increment column. When the template is blank, nothing is added.
            if (!string.IsNullOrWhiteSpace(this.reservedWord.IdentityInsertOn))
            {
                lScripts.Add(string.Format(this.reservedWord.IdentityInsertOn, "autenticacaotmp"));
            }
            // The copy lists the source columns explicitly, so it works only while the old table
            // still has every one of them. Rows keep their original Id_autenticacao.
            lScripts.Add("insert into autenticacaotmp (Id_autenticacao, UserName, Password, applicationId, Proxy_Utiliza, Proxy_Servidor, Proxy_Porta, Proxy_Dominio_Usuario, Proxy_Senha_Usuario, Proxy_Usuario) select Id_autenticacao, UserName, Password, applicationId, Proxy_Utiliza, Proxy_Servidor, Proxy_Porta, Proxy_Dominio_Usuario, Proxy_Senha_Usuario, Proxy_Usuario from autenticacao;");
            // The matching off statement is added right after each copy, so at most one table has
            // explicit-identity inserts switched on at a time.
            if (!string.IsNullOrWhiteSpace(this.reservedWord.IdentityInsertOff))
            {
                lScripts.Add(string.Format(this.reservedWord.IdentityInsertOff, "autenticacaotmp"));
            }
            if (!string.IsNullOrWhiteSpace(this.reservedWord.IdentityInsertOn))
            {
                lScripts.Add(string.Format(this.reservedWord.IdentityInsertOn, "autorizacoesPendentestmp"));
            }
            lScripts.Add("insert into autorizacoesPendentestmp (Id_autorizacao, Id_produto, xml, data, dataLimite, numeroNota, serie, retorno, Lx_status, Id_emit, json_canc_inut, Evento_XML) select Id_autorizacao, Id_produto, xml, data, dataLimite, numeroNota, serie, retorno, Lx_status, Id_emit, json_canc_inut, Evento_XML from autorizacoesPendentes;");
            if (!string.IsNullOrWhiteSpace(this.reservedWord.IdentityInsertOff))
            {
                lScripts.Add(string.Format(this.reservedWord.IdentityInsertOff, "autorizacoesPendentestmp"));
            }
            if (!string.IsNullOrWhiteSpace(this.reservedWord.IdentityInsertOn))
            {
                lScripts.Add(string.Format(this.reservedWord.IdentityInsertOn, "comunicacoestmp"));
            }
            lScripts.Add("insert into comunicacoestmp (Id_comunicacoes, Sistema, URL) select Id_comunicacoes, Sistema, URL from comunicacoes;");
            if (!string.IsNullOrWhiteSpace(this.reservedWord.IdentityInsertOff))
            {
                lScripts.Add(string.Format(this.reservedWord.IdentityInsertOff, "comunicacoestmp"));
            }
            if (!string.IsNullOrWhiteSpace(this.reservedWord.IdentityInsertOn))
            {
                lScripts.Add(string.Format(this.reservedWord.IdentityInsertOn, "comunicacoesHisttmp"));
            }
            lScripts.Add("insert into comunicacoesHisttmp (Id_comunicacoesHist, tipoComunicacao, data, dataRetorno, sucesso, qtdeNotas, erro) select Id_comunicacoesHist, tipoComunicacao, data, dataRetorno, sucesso, qtdeNotas, erro from comunicacoesHist;");
            if (!string.IsNullOrWhiteSpace(this.reservedWord.IdentityInsertOff))
            {
                lScripts.Add(string.Format(this.reservedWord.IdentityInsertOff, "comunicacoesHisttmp"));
            }
            // This copy has no identity-insert wrapper because configuracoestmp has no
            // auto-increment column.
            lScripts.Add("insert into configuracoestmp (Id_configuracoes, chaveSAT, tipoCertificadoSAT, cnpjContribuinteSAT, codigoAtivacaoSAT, cnpjSoftwareSAT, assinaturaSAT, ufSAT, modoOfflineDesabilitado, modoOffline, versao, inativo, pathBackup, tempoBackup, utilizaSAT, LogSAT) select Id_configuracoes, chaveSAT, tipoCertificadoSAT, cnpjContribuinteSAT, codigoAtivacaoSAT, cnpjSoftwareSAT, assinaturaSAT, ufSAT, modoOfflineDesabilitado, modoOffline, versao, inativo, pathBackup, tempoBackup, utilizaSAT, LogSAT from configuracoes;");
            if (!string.IsNullOrWhiteSpace(this.reservedWord.IdentityInsertOn))
            {
                lScripts.Add(string.Format(this.reservedWord.IdentityInsertOn, "contingenciaOffHistSettmp"));
            }
            lScripts.Add("insert into contingenciaOffHistSettmp (Id_contingenciaOffHistSet, xmlVenda, dataContingencia, dataEnvio, dataLimite, xmlRetorno) select Id_contingenciaOffHistSet, xmlVenda, dataContingencia, dataEnvio, dataLimite, xmlRetorno from contingenciaOffHistSet;");
            if (!string.IsNullOrWhiteSpace(this.reservedWord.IdentityInsertOff))
            {
                lScripts.Add(string.Format(this.reservedWord.IdentityInsertOff, "contingenciaOffHistSettmp"));
            }
            if (!string.IsNullOrWhiteSpace(this.reservedWord.IdentityInsertOn))
            {
                lScripts.Add(string.Format(this.reservedWord.IdentityInsertOn, "emittmp"));
            }
            lScripts.Add("insert into emittmp (Id_emit, CNPJ, xFant, xNome, dadosEmissor, Indica_Usuario_Autenticacao, Lx_Tipo_Filial, Indica_Emissor, xLgr, nro, xCpl, xBairro, xMun, CEP, IE, IM, cRegTrib, cRegTribISSQN, indRatISSQN, Id_emissorPrincipal) select Id_emit, CNPJ, xFant, xNome, dadosEmissor, Indica_Usuario_Autenticacao, Lx_Tipo_Filial, Indica_Emissor, xLgr, nro, xCpl, xBairro, xMun, CEP, IE, IM, cRegTrib, cRegTribISSQN, indRatISSQN, Id_emissorPrincipal from emit;");
            if (!string.IsNullOrWhiteSpace(this.reservedWord.IdentityInsertOff))
            {
                lScripts.Add(string.Format(this.reservedWord.IdentityInsertOff, "emittmp"));
            }
            // This copy has no identity-insert wrapper because erros_SATtmp has no auto-increment
            // column.
            lScripts.Add("insert into erros_SATtmp (codigo_erro, tag_xml, descricao) select codigo_erro, tag_xml, descricao from erros_SAT;");
            if (!string.IsNullOrWhiteSpace(this.reservedWord.IdentityInsertOn))
            {
                lScripts.Add(string.Format(this.reservedWord.IdentityInsertOn, "jsontmp"));
            }
            lScripts.Add("insert into jsontmp (Id_json, jsonRecebido, data, API, numeroNota, serie, Session, retornoSAT, status, xmlSAT) select Id_json, jsonRecebido, data, API, numeroNota, serie, Session, retornoSAT, status, xmlSAT from json;");
            if (!string.IsNullOrWhiteSpace(this.reservedWord.IdentityInsertOff))
            {
                lScripts.Add(string.Format(this.reservedWord.IdentityInsertOff, "jsontmp"));
            }
            // The originals are dropped only after every copy has been queued, so no table loses
            // its rows before they are copied. Dropping them also frees the names for the renames
            // below.
            lScripts.Add("drop table autenticacao;");
            lScripts.Add("drop table autorizacoesPendentes;");
            lScripts.Add("drop table comunicacoes;");
            lScripts.Add("drop table comunicacoesHist;");
            lScripts.Add("drop table configuracoes;");
            lScripts.Add("drop table contingenciaOffHistSet;");
            lScripts.Add("drop table emit;");
            lScripts.Add("drop table erros_SAT;");
            lScripts.Add("drop table json;");

            // RenameTo is formatted with the temporary name as argument 0 and the final name as
            // argument 1. The renames have to come after the drops, or the target names would
            // still be taken.
            lScripts.Add(string.Format(this.reservedWord.RenameTo, "autenticacaotmp", "autenticacao"));
            lScripts.Add(string.Format(this.reservedWord.RenameTo, "autorizacoesPendentestmp", "autorizacoesPendentes"));
            lScripts.Add(string.Format(this.reservedWord.RenameTo, "comunicacoestmp", "comunicacoes"));
            lScripts.Add(string.Format(this.reservedWord.RenameTo, "comunicacoesHisttmp", "comunicacoesHist"));
            lScripts.Add(string.Format(this.reservedWord.RenameTo, "configuracoestmp", "configuracoes"));
            lScripts.Add(string.Format(this.reservedWord.RenameTo, "contingenciaOffHistSettmp", "contingenciaOffHistSet"));
            lScripts.Add(string.Format(this.reservedWord.RenameTo, "emittmp", "emit"));
            lScripts.Add(string.Format(this.reservedWord.RenameTo, "erros_SATtmp", "erros_SAT"));
            lScripts.Add(string.Format(this.reservedWord.RenameTo, "jsontmp", "json"));
        }

        /// <summary>
        /// Adds the fabricante column to configuracoes and rebuilds autorizacoesPendentes using the
        /// same create, copy, drop, rename sequence as Scripts_1_0_11.
        /// </summary>
        private void Scripts_1_0_12(System.Collections.Generic.List<string> lScripts)
        {
            // default 0 with NOT NULL gives every existing configuracoes row fabricante 0.
            lScripts.Add("ALTER TABLE configuracoes " + this.reservedWord.AddColumn + " fabricante tinyint default 0 NOT NULL;");

            lScripts.Add("CREATE TABLE autorizacoesPendentestmp (Id_autorizacao INTEGER NOT NULL PRIMARY KEY " + this.reservedWord.AutoIncrement + ", Id_produto INTEGER NOT NULL, xml " + this.reservedWord.NtextType + ", data datetime NOT NULL, dataLimite datetime NOT NULL, numeroNota nvarchar(50), serie nvarchar(10), retorno " + this.reservedWord.NtextType + ", Lx_status INTEGER NOT NULL, Id_emit INTEGER, json_canc_inut " + this.reservedWord.NtextType + ", Evento_XML CHAR);");
            if (!string.IsNullOrWhiteSpace(this.reservedWord.IdentityInsertOn))
            {
                lScripts.Add(string.Format(this.reservedWord.IdentityInsertOn, "autorizacoesPendentestmp"));
            }
            lScripts.Add("insert into autorizacoesPendentestmp (Id_autorizacao, Id_produto, xml, data, dataLimite, numeroNota, serie, retorno, Lx_status, Id_emit, json_canc_inut, Evento_XML) select Id_autorizacao, Id_produto, xml, data, dataLimite, numeroNota, serie, retorno, Lx_status, Id_emit, json_canc_inut, Evento_XML from autorizacoesPendentes;");
            if (!string.IsNullOrWhiteSpace(this.reservedWord.IdentityInsertOff))
            {
                lScripts.Add(string.Format(this.reservedWord.IdentityInsertOff, "autorizacoesPendentestmp"));
            }
            // The drop happens after the copy, and the rename after the drop, so the rows survive
            // and the name autorizacoesPendentes is free when the copy takes it.
            lScripts.Add("drop table autorizacoesPendentes;");
            lScripts.Add(string.Format(this.reservedWord.RenameTo, "autorizacoesPendentestmp", "autorizacoesPendentes"));
        }

        /// <summary>
        /// Rebuilds emit with IE widened from nvarchar(12), as declared in Scripts_1_0_11, to
        /// nvarchar(14). Because of the widening, existing values fit unchanged when they are
        /// copied across.
        /// </summary>
        private void Scripts_1_0_13(System.Collections.Generic.List<string> lScripts)
        {
            lScripts.Add("CREATE TABLE emittmp (Id_emit INTEGER PRIMARY KEY " + this.reservedWord.AutoIncrement + " NOT NULL, CNPJ nvarchar(14) NULL, xFant nvarchar(60) NULL, xNome nvarchar(60) NULL, dadosEmissor " + this.reservedWord.NtextType + " NULL, Indica_Usuario_Autenticacao tinyint NOT NULL, Lx_Tipo_Filial tinyint NOT NULL, Indica_Emissor tinyint NOT NULL, xLgr nvarchar(60) NULL, nro nvarchar(60) NULL, xCpl nvarchar(60) NULL, xBairro nvarchar(60) NULL, xMun nvarchar(60) NULL, CEP nvarchar(8) NULL, IE nvarchar(14) NULL, IM nvarchar(15) NULL, cRegTrib decimal(1,0) NULL, cRegTribISSQN decimal(1,0) NULL, indRatISSQN nvarchar(1) NULL, Id_emissorPrincipal INTEGER NULL);");
            if (!string.IsNullOrWhiteSpace(this.reservedWord.IdentityInsertOn))
            {
                lScripts.Add(string.Format(this.reservedWord.IdentityInsertOn, "emittmp"));
            }
            lScripts.Add("insert into emittmp (Id_emit, CNPJ, xFant, xNome, dadosEmissor, Indica_Usuario_Autenticacao, Lx_Tipo_Filial, Indica_Emissor, xLgr, nro, xCpl, xBairro, xMun, CEP, IE, IM, cRegTrib, cRegTribISSQN, indRatISSQN, Id_emissorPrincipal) select Id_emit, CNPJ, xFant, xNome, dadosEmissor, Indica_Usuario_Autenticacao, Lx_Tipo_Filial, Indica_Emissor, xLgr, nro, xCpl, xBairro, xMun, CEP, IE, IM, cRegTrib, cRegTribISSQN, indRatISSQN, Id_emissorPrincipal from emit;");
            if (!string.IsNullOrWhiteSpace(this.reservedWord.IdentityInsertOff))
            {
                lScripts.Add(string.Format(this.reservedWord.IdentityInsertOff, "emittmp"));
            }
            lScripts.Add("drop table emit;");
            lScripts.Add(string.Format(this.reservedWord.RenameTo, "emittmp", "emit"));
        }

        private void Scripts_1_0_14(System.Collections.Generic.List<string> lScripts)
        {
            // Adds UF to emit without a default, so existing emit rows have no value in it.
            lScripts.Add("ALTER TABLE emit " + this.reservedWord.AddColumn + " UF VARCHAR(2);");
        }

        private void Scripts_1_0_16(System.Collections.Generic.List<string> lScripts)
        {
            lScripts.Add("ALTER TABLE autorizacoesPendentes " + this.reservedWord.AddColumn + " Consulta_Status tinyint;");
            // Consulta_Status is added as nullable, and this update sets it to 0 on all existing
            // rows so they do not start with NULL.
            lScripts.Add("UPDATE autorizacoesPendentes SET Consulta_Status=0;");
        }

        private void Scripts_1_0_17(System.Collections.Generic.List<string> lScripts)
        {
            // The column is nullable, so existing emit rows hold NULL until a value is written.
            lScripts.Add("ALTER TABLE emit " + this.reservedWord.AddColumn + " ValidadeCertificado datetime NULL;");
        }

        private void Scripts_1_0_18(System.Collections.Generic.List<string> lScripts)
        {
            lScripts.Add("ALTER TABLE configuracoes " + this.reservedWord.AddColumn + " Prazo_Retencao_Logs int NULL;");
            // Sets the retention value to 180 on every existing row, since the column was added as
            // nullable with no default.
            lScripts.Add("UPDATE configuracoes SET Prazo_Retencao_Logs=180;");
            lScripts.Add("ALTER TABLE configuracoes " + this.reservedWord.AddColumn + " URL_Autenticacao varchar(200);");
            // Sets every configuracoes row to the same fixed authentication path, replacing the
            // NULL the new column started with.
            lScripts.Add("UPDATE configuracoes SET URL_Autenticacao='Beltaro-TCS0101-BO-TcsAutorizacao-TcsAutorizacaoDomainService.svc/json/AuthenticateJson';");
        }
    }
}
