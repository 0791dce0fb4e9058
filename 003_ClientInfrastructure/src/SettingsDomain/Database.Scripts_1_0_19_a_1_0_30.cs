using System.Collections.Generic;
using System.Threading.Tasks;
using Client.Infrastructure.Interfaces;

namespace Client.Infrastructure.SettingsDomain
{
    /// <summary>
    /// Classe abstrata para banco de dados
    /// </summary>
    public abstract partial class Database : IDatabaseClient
    {
        /// <summary>
        /// Script da versão 1.0.19
        /// </summary>
        /// <param name="lScripts">Scripts</param>
        private void Scripts_1_0_19(List<string> lScripts)
        {
            // Adds two NOT NULL flag columns to emit. The DEFAULT clause is what lets NOT NULL be
            // added to a table that already holds rows: existing rows take 1 and 0 respectively.
            lScripts.Add("ALTER TABLE emit " + reservedWord.AddColumn + " Permite_Contingencia tinyint DEFAULT 1 NOT NULL;");
            lScripts.Add("ALTER TABLE emit " + reservedWord.AddColumn + " Permite_CFe_SAT tinyint DEFAULT 0 NOT NULL;");
            lScripts.Add("ALTER TABLE json " + reservedWord.AddColumn + " protocolo varchar(50);");
            lScripts.Add("ALTER TABLE json " + reservedWord.AddColumn + " nCFe_SAT varchar(10);");
            // Every configuracoes row gets tempoBackup 20, overwriting any value already stored
            // there.
            lScripts.Add("UPDATE configuracoes SET tempoBackup=20;");
            // NtextType is concatenated bare, so the dialect value must be a complete type name by
            // itself, like the other reservedWord fragments.
            lScripts.Add("ALTER TABLE autorizacoesPendentes " + reservedWord.AddColumn + " retorno_SAT " + reservedWord.NtextType + ";");
            // The inserts that follow give no column list, so each VALUES tuple must keep the
            // order Id_Administradora, CNPJ, Nome declared here. The CNPJ values are quoted
            // strings, so leading zeros survive in the varchar(14) column.
            lScripts.Add("CREATE TABLE administradoras (Id_Administradora INTEGER PRIMARY KEY NOT NULL, CNPJ varchar(14) NULL, Nome varchar(60) NULL);");
            // Ids written as 001, 002 and so on are plain integer literals, so they are stored as
            // 1, 2 and so on up to 34. These inserts rely on the table having just been created
            // empty by the statement above.
            lScripts.Add("INSERT INTO Administradoras VALUES(001, '03106213000190', 'Administradora de Cartões Sicredi Ltda.');");
            lScripts.Add("INSERT INTO Administradoras VALUES(002, '03106213000271', 'Administradora de Cartões Sicredi Ltda.(filial RS)');");
            lScripts.Add("INSERT INTO Administradoras VALUES(003, '60419645000195', 'Banco American Express S/A - AMEX');");
            lScripts.Add("INSERT INTO Administradoras VALUES(004, '62421979000129', 'BANCO GE - CAPITAL');");
            lScripts.Add("INSERT INTO Administradoras VALUES(005, '58160789000128', 'BANCO SAFRA S/A');");
            lScripts.Add("INSERT INTO Administradoras VALUES(006, '07679404000100', 'BANCO TOPÁZIO S/A');");
            lScripts.Add("INSERT INTO Administradoras VALUES(007, '17351180000159', 'BANCO TRIANGULO S/A');");
            lScripts.Add("INSERT INTO Administradoras VALUES(008, '04627085000193', 'BIGCARD Adm. de Convenios e Serv.');");
            lScripts.Add("INSERT INTO Administradoras VALUES(009, '01418852000166', 'BOURBON Adm. de Cartões de Crédito');");
            lScripts.Add("INSERT INTO Administradoras VALUES(010, '03766873000106', 'CABAL Brasil Ltda.');");
            lScripts.Add("INSERT INTO Administradoras VALUES(011, '03722919000187', 'CETELEM Brasil S/A - CFI');");
            lScripts.Add("INSERT INTO Administradoras VALUES(012, '01027058000191', 'CIELO S/A');");
            lScripts.Add("INSERT INTO Administradoras VALUES(013, '03529067000106', 'CREDI 21 Participações Ltda.');");
            lScripts.Add("INSERT INTO Administradoras VALUES(014, '71225700000122', 'ECX CARD Adm. e Processadora de Cartões S/A');");
            lScripts.Add("INSERT INTO Administradoras VALUES(015, '03506307000157', 'Empresa Bras. Tec. Adm. Conv. Hom. Ltda. - EMBRATEC');");
            lScripts.Add("INSERT INTO Administradoras VALUES(016, '04432048000120', 'EMPÓRIO CARD LTDA');");
            lScripts.Add("INSERT INTO Administradoras VALUES(017, '07953674000150', 'FREEDDOM e Tecnologia e Serviços S/A');");
            lScripts.Add("INSERT INTO Administradoras VALUES(018, '03322366000175', 'FUNCIONAL CARD LTDA.');");
            lScripts.Add("INSERT INTO Administradoras VALUES(019, '03012230000169', 'HIPERCARD Banco Multiplo S/A');");
            lScripts.Add("INSERT INTO Administradoras VALUES(020, '03966317000175', 'MAPA Admin. Conv. e Cartões Ltda.');");
            lScripts.Add("INSERT INTO Administradoras VALUES(021, '00163051000134', 'Novo Pag Adm. e Proc. de Meios Eletrônicos de Pagto. Ltda.');");
            lScripts.Add("INSERT INTO Administradoras VALUES(022, '43180355000112', 'PERNAMBUCANAS Financiadora S/A Crédito, Fin. e Invest.');");
            lScripts.Add("INSERT INTO Administradoras VALUES(023, '00904951000195', 'POLICARD Systems e Serviços Ltda.');");
            lScripts.Add("INSERT INTO Administradoras VALUES(024, '33098658000137', 'PROVAR Negócios de Varejo Ltda.');");
            lScripts.Add("INSERT INTO Administradoras VALUES(025, '01425787000101', 'REDECARD S/A');");
            lScripts.Add("INSERT INTO Administradoras VALUES(026, '90055609000150', 'RENNER Adm. Cartões de Crédito Ltda.');");
            lScripts.Add("INSERT INTO Administradoras VALUES(027, '03007699000100', 'RP Administração de Convênios Ltda.');");
            lScripts.Add("INSERT INTO Administradoras VALUES(028, '00122327000136', 'SANTINVEST S/A Crédito, Financiamento e Investimentos');");
            lScripts.Add("INSERT INTO Administradoras VALUES(029, '69034668000156', 'SODEXHO Pass do Brasil Serviços e Comércio S/A');");
            lScripts.Add("INSERT INTO Administradoras VALUES(030, '60114865000100', 'SOROCRED Meios de Pagamentos Ltda.');");
            lScripts.Add("INSERT INTO Administradoras VALUES(031, '51427102000471', 'Tecnologia Bancária S/A - TECBAN');");
            lScripts.Add("INSERT INTO Administradoras VALUES(032, '47866934000174', 'TICKET Serviços S/A');");
            lScripts.Add("INSERT INTO Administradoras VALUES(033, '00604122000197', 'TRIVALE Administração Ltda.');");
            lScripts.Add("INSERT INTO Administradoras VALUES(034, '61071387000161', 'Unicard Banco Múltiplo S/A - TRICARD');");
        }
        /// <summary>
        /// Script da versão 1.0.20
        /// </summary>
        /// <param name="lScripts">Scripts</param>
        private void Scripts_1_0_20(List<string> lScripts)
        {
            lScripts.Add("ALTER TABLE configuracoes " + reservedWord.AddColumn + " tempoTimeOut int DEFAULT 0 NOT NULL;");
            // URL_Autorizacao and chave_Autorizacao are added to json. The same names reappear as
            // columns of historicoJson in version 1.0.21.08.
            lScripts.Add("ALTER TABLE json " + reservedWord.AddColumn + " URL_Autorizacao " + reservedWord.NtextType + ";");
            lScripts.Add("ALTER TABLE json " + reservedWord.AddColumn + " chave_Autorizacao varchar(44);");
        }

        /// <summary>
        /// Script da versão 1.0.21.00
        /// </summary>
        /// <param name="lScripts">Scripts</param>
        private void Scripts_1_0_21_00(List<string> lScripts)
        {
            lScripts.Add("CREATE TABLE requisicaoSAT (ID_requisicaoSAT INTEGER PRIMARY KEY " + reservedWord.AutoIncrement + " NOT NULL, chaveNFe varchar(150) NOT NULL, nroSerieSAT varchar(50) NULL, dataHoraRequisicao datetime NOT NULL, valorTotalCFe varchar(30), nroSessao varchar(30));");
            lScripts.Add("CREATE TABLE hostComunicacaoSAT (ID_hostComunicacaoSAT INTEGER PRIMARY KEY " + reservedWord.AutoIncrement + " NOT NULL, prioridade INTEGER NOT NULL, nroSerieSAT varchar(50) NULL, url varchar(50), tempoEstabilizacao INTEGER);");
            // The configuracoes columns added here are all nullable or defaulted, so existing rows
            // stay valid. tamanhopacote is the only one declared NOT NULL, and its default of
            // 50000 fills existing rows.
            lScripts.Add("ALTER TABLE configuracoes " + reservedWord.AddColumn + " ultimaAlteracaoHostSAT datetime NULL;");
            lScripts.Add("ALTER TABLE configuracoes " + reservedWord.AddColumn + " tempoTimeOutSAT INTEGER NULL;");
            lScripts.Add("ALTER TABLE configuracoes " + reservedWord.AddColumn + " maximoFilaSAT INTEGER NULL;");
            lScripts.Add("ALTER TABLE configuracoes " + reservedWord.AddColumn + " PathDanfe varchar(150);");
            lScripts.Add("ALTER TABLE configuracoes " + reservedWord.AddColumn + " PathXML varchar(150);");
            lScripts.Add("ALTER TABLE configuracoes " + reservedWord.AddColumn + " tamanhopacote int default 50000 NOT NULL;");
            lScripts.Add("ALTER TABLE erros_SAT " + reservedWord.AddColumn + " erro_permite_contingencia " + reservedWord.BooleanType + " NULL;");
            // Must follow the ALTER just above, which creates erro_permite_contingencia. It gives
            // every existing erros_SAT row the literal 'false' instead of NULL.
            lScripts.Add("UPDATE erros_SAT SET erro_permite_contingencia='false';");
        }

        /// <summary>
        /// Script da versão 1.0.21.08
        /// </summary>
        /// <param name="lScripts">Scripts</param>
        private void Scripts_1_0_21_08(List<string> lScripts)
        {
            // historicoJson repeats, next to Id_json, the columns that json gains in versions
            // 1.0.19 and 1.0.20: protocolo, nCFe_SAT, URL_Autorizacao and chave_Autorizacao.
            lScripts.Add("CREATE TABLE historicoJson (ID_historicoJson INTEGER PRIMARY KEY " + reservedWord.AutoIncrement + " NOT NULL, Id_json INTEGER NOT NULL, jsonRecebido " + reservedWord.NtextType + " NOT NULL, data datetime NOT NULL, API nvarchar(50) NOT NULL, numeroNota nvarchar(50) NULL, serie nvarchar(10) NULL, Session int NULL, retornoSAT " + reservedWord.NtextType + ", status char(1), xmlSAT " + reservedWord.NtextType + ", protocolo varchar(50), nCFe_SAT varchar(10), URL_Autorizacao nvarchar(100), chave_Autorizacao varchar(44))");
            lScripts.Add("CREATE TABLE notaProcessoIncompleto (id_nota INTEGER PRIMARY KEY " + reservedWord.AutoIncrement + " NOT NULL, id_produto INTEGER NOT NULL, data datetime NOT NULL, numeroNota varchar(50) NULL, serie varchar(10) NULL, lx_status_nota INTEGER NOT NULL, id_emit INTEGER NULL, tpAmb INTEGER NULL)");
        }
        /// <summary>
        /// Script da versão 1.0.21.10
        /// </summary>
        /// <param name="lScripts">Scripts</param>
        private void Scripts_1_0_21_10(List<string> lScripts)
        {
            // Seeds one host row with prioridade 0, tempoEstabilizacao 10 and an empty
            // nroSerieSAT. The id is left out because the column was declared with AutoIncrement
            // in 1.0.21.00.
            lScripts.Add("INSERT INTO hostComunicacaoSAT (url, tempoEstabilizacao, prioridade, nroSerieSAT) VALUES('http://localhost:8089/', 10, 0, '');");
            lScripts.Add("ALTER TABLE configuracoes " + reservedWord.AddColumn + " Ciclo_Threads int default 10 NOT NULL;");
        }
        /// <summary>
        /// Script da versão 1.0.21.12
        /// </summary>
        /// <param name="lScripts">Scripts</param>
        private async Task Scripts_1_0_21_12Async(List<string> lScripts)
        {

            // Runs only when the stored database version is above 1.0.21.10. In that case the
            // three statements below are executed at once through ExecNonQueryAsync rather than
            // appended, so their effect exists before the returned list is run.
            if (VersionInfo.DatabaseVersionIsGreaterThan("1.0.21.10"))
            {
                // The temporary table vars holds a single name/value pair, so the emptiness check
                // on hostComunicacaoSAT can be carried from one statement to the next.
                await ExecNonQueryAsync("create temporary table vars (name " + reservedWord.NtextType + ", value something);", "");
                await ExecNonQueryAsync("insert into vars (name, value) values ('criar', 'false');", "");
                // Sets the criar entry of vars to 'true' when hostComunicacaoSAT has no rows and
                // to 'false' otherwise. For example, zero rows gives 'true' and three rows give
                // 'false'.
                await ExecNonQueryAsync(@"update vars set value =
                                            (
                                                select case when 0 =
                                                                 (select count()
                                                                    from hostComunicacaoSAT
                                                                 )
                                                            then 'true'
                                                            else 'false'
                                                        end
                                                as teste
                                            )
                                            where name = 'criar';", "");

                // The query returns SQL text rather than data, and that text is what gets
                // appended. With criar equal to 'true' it yields the INSERT that seeds the default
                // host row, with the doubled quotes collapsing to single quotes in the result.
                // Otherwise it yields SELECT 'VAZIO';, which changes nothing, so one entry is
                // appended either way and the seed row is added only to an empty table.
                lScripts.Add(await ExecGetQueryAsync(@"select case when 'true' =
                                                               (select value
                                                                  from vars
                                                                 where name = 'criar'
                                                                )
                                                          then 'INSERT INTO hostComunicacaoSAT (url, tempoEstabilizacao, prioridade, nroSerieSAT) VALUES(''http://localhost:8089/'', 10, 0, '''');'
                                                          else 'SELECT ''VAZIO'';'
                                                           end as query;", ""));
            }

            // Appended whatever the version check decided, so every run of this method sets
            // PRAZO_RETENCAO_LOGS to 180 on all configuracoes rows.
            lScripts.Add("UPDATE configuracoes SET PRAZO_RETENCAO_LOGS=180;");
        }
        /// <summary>
        /// Script da versão 1.0.21.20
        /// </summary>
        /// <param name="lScripts">Scripts</param>
        private void Scripts_1_0_21_20(List<string> lScripts)
        {
            // The default of 1 fills the new NOT NULL column on existing configuracoes rows.
            lScripts.Add("ALTER TABLE configuracoes " + reservedWord.AddColumn + " Permite_Salvar_XML_Danfe int default 1 not null;");
            lScripts.Add("CREATE TABLE fabricantes_autorizados (Id_fabricante " + reservedWord.ByteType + " NOT NULL PRIMARY KEY, Nome_Fabricante varchar(50), Inativo " + reservedWord.ByteType + ", Ordem " + reservedWord.ByteType + ");");
            // The ids seeded here are 0 to 3 plus 90. Their Ordem values 1 to 5 do not follow the
            // ids: the id 90 row takes Ordem 1.
            lScripts.Add("INSERT INTO fabricantes_autorizados(Id_fabricante, Nome_Fabricante, Inativo, Ordem) VALUES(0, 'Dimep', 0, 2);");
            lScripts.Add("INSERT INTO fabricantes_autorizados(Id_fabricante, Nome_Fabricante, Inativo, Ordem) VALUES(1, 'Urano', 0, 3);");
            lScripts.Add("INSERT INTO fabricantes_autorizados(Id_fabricante, Nome_Fabricante, Inativo, Ordem) VALUES(2, 'Sweda', 0, 4);");
            lScripts.Add("INSERT INTO fabricantes_autorizados(Id_fabricante, Nome_Fabricante, Inativo, Ordem) VALUES(3, 'Bematech', 0, 5);");
            lScripts.Add("INSERT INTO fabricantes_autorizados(Id_fabricante, Nome_Fabricante, Inativo, Ordem) VALUES(90, 'Desabilitado', 0, 1);");
        }
        /// <summary>
        /// Script 1.0.22.02
        /// </summary>
        /// <param name="lScripts">Scripts</param>
        private void Scripts_1_0_22_02(List<string> lScripts)
        {
            // UtilizaNovaRegraNT starts at 0 on every existing emit row through its default.
            lScripts.Add("ALTER TABLE emit " + reservedWord.AddColumn + " UtilizaNovaRegraNT tinyint DEFAULT 0 NOT NULL");
        }
        /// <summary>
        /// Script 1.0.22.03
        /// </summary>
        /// <param name="lScripts">Scripts</param>
        private void Scripts_1_0_22_03(List<string> lScripts)
        {
            lScripts.Add("ALTER TABLE configuracoes " + reservedWord.AddColumn + " Ciclo_Thread_Contingencia int default 10 NOT NULL;");
        }
        /// <summary>
        /// Script 1.0.22.04
        /// </summary>
        /// <param name="lScripts">Scripts</param>
        private void Scripts_1_0_22_04(List<string> lScripts)
        {
            // Configuracao_Rede and Retorno_Configuracao_SAT are nullable text columns, while
            // Executar_Configuracoes_SAT is a NOT NULL byte flag that starts at 0.
            lScripts.Add("ALTER TABLE configuracoes " + reservedWord.AddColumn + " Configuracao_Rede " + reservedWord.NtextType + " default NULL;");
            lScripts.Add("ALTER TABLE configuracoes " + reservedWord.AddColumn + " Executar_Configuracoes_SAT " + reservedWord.ByteType + " default 0 not null;");
            lScripts.Add("ALTER TABLE configuracoes " + reservedWord.AddColumn + " Retorno_Configuracao_SAT " + reservedWord.NtextType + " default NULL;");
            // The id 99 row is the only seeded row marked Inativo = 1, and its Ordem of 255 is the
            // largest seeded. The id 5 row is active with Ordem 7.
            lScripts.Add("INSERT INTO fabricantes_autorizados(Id_fabricante, Nome_Fabricante, Inativo, Ordem) VALUES(99, 'Emulador', 1, 255);");
            lScripts.Add("INSERT INTO fabricantes_autorizados(Id_fabricante, Nome_Fabricante, Inativo, Ordem) VALUES(5, 'Elgin', 0, 7);");
        }
        /// <summary>
        /// Script 1.0.22.11
        /// </summary>
        /// <param name="lScripts">Scripts</param>
        private void Scripts_1_0_22_11(List<string> lScripts)
        {
            // status_sefaz is keyed by a varchar code rather than an integer and is created empty.
            // The Data_Ultima_Carga_Status_Sefaz column added next starts as NULL on every
            // configuracoes row.
            lScripts.Add("CREATE TABLE status_sefaz (cod_status_sefaz varchar(10)PRIMARY KEY NOT NULL, descr_status_sefaz varchar(250) NOT NULL, autorizacao varchar(5) NOT NULL, canc_inut varchar(5) NOT NULL, consulta varchar(5) NOT NULL)");
            lScripts.Add("ALTER TABLE configuracoes " + reservedWord.AddColumn + " Data_Ultima_Carga_Status_Sefaz datetime default NULL;");
        }

        /// <summary>
        /// Script 1.0.22.13
        /// </summary>
        /// <param name="lScripts">Scripts</param>
        private void Scripts_1_0_22_13(List<string> lScripts)
        {
            lScripts.Add("ALTER TABLE configuracoes " + reservedWord.AddColumn + " Ciclo_Thread_Comunica_Central int default 720 NOT NULL;");
        }
        /// <summary>
        /// Scripts da versão 1.0.23.04
        /// </summary>
        /// <param name="lScripts">Scripts</param>
        private void Scripts_1_0_23_04(List<string> lScripts)
        {
            lScripts.Add(
              "ALTER TABLE autorizacoespendentes " +
              reservedWord.AddColumn + " email_SAT varchar(100) NULL;");
        }
        /// <summary>
        /// Scripts da versão 1.0.24.03
        /// </summary>
        /// <param name="lScripts">Scripts</param>
        private void Scripts_1_0_24_03(List<string> lScripts)
        {
            // All configuracoes columns added here are NOT NULL with defaults. Existing rows
            // therefore get Contingencia_apos_M0020 2, Qtde_Contingencia_Emitida 0,
            // Indica_Zalvirel 0, Iniciar_Contingencia 0 and Tentativas_Autenticacao 1.
            lScripts.Add("ALTER TABLE configuracoes " + reservedWord.AddColumn + " Contingencia_apos_M0020 int default 2 NOT NULL;");
            lScripts.Add("ALTER TABLE configuracoes " + reservedWord.AddColumn + " Qtde_Contingencia_Emitida int default 0 NOT NULL;");
            lScripts.Add("ALTER TABLE configuracoes " + reservedWord.AddColumn + " Indica_Zalvirel " + reservedWord.ByteType + " default 0 NOT NULL;");
            lScripts.Add("ALTER TABLE configuracoes " + reservedWord.AddColumn + " Iniciar_Contingencia " + reservedWord.ByteType + " default 0 NOT NULL;");
            lScripts.Add("ALTER TABLE configuracoes " + reservedWord.AddColumn + " Tentativas_Autenticacao " + reservedWord.ByteType + " default 1 NOT NULL;");
            lScripts.Add("CREATE TABLE notassolicitadas (id_nota integer PRIMARY KEY " + reservedWord.AutoIncrement + " NOT NULL, id_produto int NOT NULL, data_solicitacao datetime NOT NULL, data_finalizacao datetime NULL, erro varchar(200) NULL, cnpj varchar(14) NOT NULL, numeroNota " + reservedWord.Int64Type + " NOT NULL, serie int NOT NULL, chaveNFCe varchar(44) NULL)");
            lScripts.Add("ALTER TABLE autorizacoesPendentes " + reservedWord.AddColumn + " Permite_Inutilizar_Contingencia " + reservedWord.ByteType + " default 0 NOT NULL;");
            lScripts.Add("CREATE TABLE RetornoAutorizacoes (id_nota integer PRIMARY KEY " + reservedWord.AutoIncrement + " NOT NULL, id_produto int NOT NULL, data_solicitacao datetime NOT NULL, situacao INT NOT NULL, cnpj varchar(14) NOT NULL, numeroNota " + reservedWord.Int64Type + " NOT NULL, serie int NOT NULL, xml_enviado " + reservedWord.NtextType + " NULL, jsonretornoAutorizacao " + reservedWord.NtextType + " NULL, jsonretornoCancelamento " + reservedWord.NtextType + " NULL, jsonretornoInutilizacao " + reservedWord.NtextType + " NULL, jsonretornoConsulta " + reservedWord.NtextType + " NULL)");
        }
        /// <summary>
        /// Scripts da versão 1.0.24.04
        /// </summary>
        /// <param name="lScripts">Scripts</param>
        private void Scripts_1_0_24_04(List<string> lScripts)
        {
            lScripts.Add("ALTER TABLE emit " + reservedWord.AddColumn + " dataAlteracao datetime NULL;");
            // Deletes the comunicacoes rows whose Sistema is a non-null value other than 'MIDe'.
            // Rows with a NULL Sistema are not matched by <> and survive into the rebuilt table.
            lScripts.Add("delete from comunicacoes where Sistema <> 'MIDe';");
            // reservedWord.CreateTableBySelect is a format string. Here it receives the new table
            // name comunicacoestmp, the column list url, the source table comunicacoes and an
            // empty fourth argument, producing a dialect-specific statement that saves only the
            // url column.
            lScripts.Add(string.Format(reservedWord.CreateTableBySelect, "comunicacoestmp", "url", "comunicacoes", ""));
            // Dropping and recreating comunicacoes replaces its column set. Anything not saved in
            // comunicacoestmp, which holds only url, is gone after this statement.
            lScripts.Add("drop table comunicacoes;");
            lScripts.Add("CREATE TABLE comunicacoes ( Id_comunicacoes INTEGER PRIMARY KEY NOT NULL, URL varchar(100) NULL, inativo " + reservedWord.ByteType + " not null, ordem int NOT NULL, Em_Uso " + reservedWord.ByteType + " not null);");
            // Each saved url is reinserted with the constants 1, 0, 0, 1 for Id_comunicacoes,
            // inativo, ordem and Em_Uso. Id_comunicacoes has no AutoIncrement, so its value comes
            // only from this literal.
            lScripts.Add("insert into comunicacoes select 1, url, 0, 0, 1 from comunicacoestmp;");
            // The helper table is dropped only after the copy back, so the url values are held in
            // one of the two tables at every step.
            lScripts.Add("drop table comunicacoestmp;");
            // notassolicitadas is dropped without copying its rows, then recreated with
            // Tempo_Processamento. Its default of '' satisfies NOT NULL for inserts that omit it.
            lScripts.Add("drop table notassolicitadas;");
            lScripts.Add("CREATE TABLE notassolicitadas (id_nota integer PRIMARY KEY " + reservedWord.AutoIncrement + " NOT NULL, id_produto int NOT NULL, data_solicitacao datetime NOT NULL, data_finalizacao datetime NULL, erro varchar(200) NULL, cnpj varchar(14) NOT NULL, numeroNota " + reservedWord.Int64Type + " NOT NULL, serie int NOT NULL, chaveNFCe varchar(44) NULL, Tempo_Processamento varchar(20) NOT NULL default '')");
            lScripts.Add("ALTER TABLE configuracoes " + reservedWord.AddColumn + " Agendar_Cancelamento_M0020 int default 1 not null;");
        }
        /// <summary>
        /// Scripts da versão 1.0.25.00
        /// </summary>
        /// <param name="lScripts">Scripts</param>
        private void Scripts_1_0_25_00(List<string> lScripts)
        {
            // The new column is nullable, so the ALTER succeeds on existing rows before the UPDATE
            // below fills them.
            lScripts.Add("ALTER TABLE autenticacao " + reservedWord.AddColumn + " Identificacaodigital varchar(10) null;");
            // Common.Util.Util.Valor() is called once while the list is built, and its result is
            // pasted between quotes into the UPDATE. Every autenticacao row therefore receives the
            // same value.
            lScripts.Add("UPDATE autenticacao SET Identificacaodigital='" + Common.Util.Util.Valor() + "';");
        }
        /// <summary>
        /// Scripts da versão 1.0.25.03
        /// </summary>
        /// <param name="lScripts">Scripts</param>
        private void Scripts_1_0_25_03(List<string> lScripts)
        {
            // Versao_SAT is NOT NULL with default '', so existing rows get an empty string rather
            // than NULL.
            lScripts.Add("ALTER TABLE fabricantes_autorizados " + reservedWord.AddColumn + " Versao_SAT varchar(20) default '' not null;");
        }
        /// <summary>
        /// Scripts da versão 1.0.26.00
        /// </summary>
        /// <param name="lScripts">Scripts</param>
        private void Scripts_1_0_26_00(List<string> lScripts)
        {
            lScripts.Add("ALTER TABLE emit " + reservedWord.AddColumn + " Central_Contingencia tinyint DEFAULT 0 NOT NULL;");
        }
        /// <summary>
        /// Scripts da versão 1.0.26.05
        /// </summary>
        /// <param name="lScripts">Scripts</param>
        private void Scripts_1_0_26_05(List<string> lScripts)
        {
            // Both columns are added without NOT NULL or a default, so existing rows hold NULL in
            // them. VarbinaryType comes from the dialect.
            lScripts.Add("ALTER TABLE emit " + reservedWord.AddColumn + " Logo_Imagem " + reservedWord.VarbinaryType + ";");
            lScripts.Add("ALTER TABLE notaProcessoIncompleto " + reservedWord.AddColumn + " Controle_Retorno_PDV int;");
        }
        /// <summary>
        /// Scripts da versão 1.0.27.00
        /// </summary>
        /// <param name="lScripts">Scripts</param>
        private void Scripts_1_0_27_00(List<string> lScripts)
        {
            // CodStatus and Indica_PDE are the only NOT NULL columns added in this version, and
            // their defaults fill existing rows. URL_Autorizacao is added to three tables with the
            // same varchar(100) size.
            lScripts.Add("ALTER TABLE RetornoAutorizacoes " + reservedWord.AddColumn + " URL_Autorizacao varchar(100);");
            lScripts.Add("ALTER TABLE RetornoAutorizacoes " + reservedWord.AddColumn + " CodStatus varchar(5) DEFAULT '' not null;");
            lScripts.Add("ALTER TABLE comunicacoes " + reservedWord.AddColumn + " Indica_PDE int NOT NULL DEFAULT 0;");
            lScripts.Add("ALTER TABLE notaProcessoIncompleto " + reservedWord.AddColumn + " URL_Autorizacao varchar(100);");
            lScripts.Add("ALTER TABLE autorizacoesPendentes " + reservedWord.AddColumn + " URL_Autorizacao varchar(100);");
            // Like the earlier seed rows, the id is given explicitly because Id_fabricante has no
            // AutoIncrement.
            lScripts.Add("INSERT INTO fabricantes_autorizados(Id_fabricante, Nome_Fabricante, Inativo, Ordem) VALUES(7, 'Tanca', 0, 9);");
        }
        /// <summary>
        /// Scripts da versão 1.0.27.01
        /// </summary>
        /// <param name="lScripts">Scripts</param>
        private void Scripts_1_0_27_01(List<string> lScripts)
        {
            lScripts.Add("ALTER TABLE Configuracoes " + reservedWord.AddColumn + " CodigoAtivacao varchar(100);");
        }
        /// <summary>
        /// Scripts da versão 1.0.27.02
        /// </summary>
        /// <param name="lScripts">Scripts</param>
        private void Scripts_1_0_27_02(List<string> lScripts)
        {
            // The five emit columns are added nullable, then set together by the UPDATE at the end
            // of this method.
            lScripts.Add("ALTER TABLE emit " + reservedWord.AddColumn + " NFCe int;");
            lScripts.Add("ALTER TABLE emit " + reservedWord.AddColumn + " NFe int;");
            lScripts.Add("ALTER TABLE emit " + reservedWord.AddColumn + " CFe int;");
            lScripts.Add("ALTER TABLE emit " + reservedWord.AddColumn + " NFe_Entrada int;");
            lScripts.Add("ALTER TABLE emit " + reservedWord.AddColumn + " Estado_Utiliza_CFe_SAT int;");
            // Must come after all five ALTER statements because it names every new column.
            // Existing rows end with NFCe, NFe, CFe and NFe_Entrada at 1, while
            // Estado_Utiliza_CFe_SAT stays NULL.
            lScripts.Add("UPDATE emit SET NFCe=1, NFe=1, CFe=1, NFe_Entrada=1, Estado_Utiliza_CFe_SAT=NULL;");
        }
        /// <summary>
        /// Scripts da versão 1.0.27.03
        /// </summary>
        /// <param name="lScripts">Scripts</param>
        private void Scripts_1_0_27_03(List<string> lScripts)
        {
            lScripts.Add("ALTER TABLE Configuracoes " + reservedWord.AddColumn + " ChavePublica varchar(1024);");
        }
        /// <summary>
        /// Scripts da versão 1.0.28.00
        /// </summary>
        /// <param name="lScripts">Scripts</param>
        private void Scripts_1_0_28_00(List<string> lScripts)
        {
            lScripts.Add("ALTER TABLE fabricantes_autorizados " + reservedWord.AddColumn + " versao_layout varchar(6);");
            // Sets versao_layout to '0.07' on every fabricantes_autorizados row present when this
            // statement runs. It must follow the ALTER above.
            lScripts.Add("UPDATE fabricantes_autorizados SET versao_layout='0.07';");
        }
        /// <summary>
        /// Scripts da versão 1.0.29.02
        /// </summary>
        /// <param name="lScripts">Scripts</param>
        private void Scripts_1_0_29_02(List<string> lScripts)
        {
            // NOT NULL DEFAULT 0 lets the flag be added to an emissorPrincipal table that already
            // holds rows.
            lScripts.Add("ALTER TABLE emissorPrincipal " + reservedWord.AddColumn + " Indica_Acesso_Servidor tinyint NOT NULL DEFAULT 0;");

        }
        /// <summary>
        /// Scripts da versão 1.0.29.03
        /// </summary>
        /// <param name="lScripts">Scripts</param>
        private void Scripts_1_0_29_03(List<string> lScripts)
        {

            lScripts.Add("ALTER TABLE RetornoAutorizacoes " + reservedWord.AddColumn + " ConsultaExterna datetime NULL;");
            lScripts.Add("ALTER TABLE RetornoAutorizacoes " + reservedWord.AddColumn + " ConsultaExternaSincronizada " + reservedWord.ByteType + " default 0 not null;");
        }
        /// <summary>
        /// Scripts da versão 1.0.29.04
        /// </summary>
        /// <param name="lScripts">Scripts</param>
        private void Scripts_1_0_29_04(List<string> lScripts)
        {
            lScripts.Add("ALTER TABLE comunicacoes " + reservedWord.AddColumn + " dataoffline datetime NULL;");
        }
        /// <summary>
        /// Scripts da versão 1.0.30.01
        /// </summary>
        /// <param name="lScripts">Scripts</param>
        private void Scripts_1_0_30_01(List<string> lScripts)
        {
            // Overwrites dataLimite in every autorizacoespendentes row with the same fixed
            // literal, since there is no WHERE clause.
            lScripts.Add("UPDATE autorizacoespendentes SET dataLimite='20160101';");
            // The two comunicacoes columns are added nullable and then set to 0 on all rows
            // present when the UPDATE runs.
            lScripts.Add("ALTER TABLE comunicacoes " + reservedWord.AddColumn + " TipoServidor int NULL;");
            lScripts.Add("ALTER TABLE comunicacoes " + reservedWord.AddColumn + " TipoProcessamento int NULL;");
            lScripts.Add("UPDATE comunicacoes SET TipoServidor=0, TipoProcessamento=0;");
        }
        /// <summary>
        /// Scripts da versão 1.0.30.02
        /// </summary>
        /// <param name="lScripts">Scripts</param>
        private void Scripts_1_0_30_02(List<string> lScripts)
        {
            lScripts.Add("ALTER TABLE Configuracoes " + reservedWord.AddColumn + " Ciclo_Thread_Tempo_Medio_Autorizacao int null;");
            lScripts.Add("UPDATE configuracoes SET CodigoAtivacao = NULL, ChavePublica = NULL;");

            // NumericType comes from the dialect. Both columns here are nullable, so existing rows
            // need no default.
            lScripts.Add("ALTER TABLE Configuracoes " + reservedWord.AddColumn + " TempoMaximoAutorizacao " + reservedWord.NumericType + " null;");
            lScripts.Add("ALTER TABLE Configuracoes " + reservedWord.AddColumn + " ConsultarTempoMedio tinyint null;");
        }
        /// <summary>
        /// Scripts da versão 1.0.30.03
        /// </summary>
        /// <param name="lScripts">Scripts</param>
        private void Scripts_1_0_30_03(List<string> lScripts)
        {
            lScripts.Add("ALTER TABLE emit " + reservedWord.AddColumn + " AssCFe int;");
        }

        /// <summary>
        /// Scripts da versão 1.0.30.04
        /// </summary>
        /// <param name="lScripts">Scripts</param>
        private void Scripts_1_0_30_04(List<string> lScripts)
        {
            // RetornoTempoMedio is created empty. Its note column is spelled numero_nota, unlike
            // numeroNota in RetornoAutorizacoes.
            lScripts.Add("CREATE TABLE RetornoTempoMedio (id_nota integer PRIMARY KEY " + reservedWord.AutoIncrement + " NOT NULL, id_produto int NOT NULL, data datetime NOT NULL, situacao int NOT NULL, cnpj varchar(14) NOT NULL, numero_nota " + reservedWord.Int64Type + " NOT NULL, serie int NOT NULL, data_inicio datetime NULL, data_fim datetime NULL)");
            lScripts.Add("ALTER TABLE Configuracoes " + reservedWord.AddColumn + " Ciclo_Thread_Envio_Tempo_Medio int null;");
            lScripts.Add("ALTER TABLE Configuracoes " + reservedWord.AddColumn + " Qtde_Registros_Envio_Tempo_Medio int null;");
            // The column is added nullable because existing rows have no value for it. The UPDATE
            // below fills it so the later copy into the NOT NULL column of the new table can
            // succeed.
            lScripts.Add("ALTER TABLE RetornoAutorizacoes " + reservedWord.AddColumn + " data_alteracao datetime;");
            // dateTodayFormat is concatenated without quotes, so it must already be a complete SQL
            // expression or quoted literal for the current dialect.
            lScripts.Add("UPDATE RetornoAutorizacoes SET data_alteracao=" + dateTodayFormat + ";");
            lScripts.Add("CREATE TABLE RetornoAutorizacoestmp (id_nota integer PRIMARY KEY " + reservedWord.AutoIncrement + " NOT NULL, id_produto int NOT NULL, data_solicitacao datetime NOT NULL, situacao INT NOT NULL, cnpj varchar(14) NOT NULL, numeroNota " + reservedWord.Int64Type + " NOT NULL, serie int NOT NULL, xml_enviado " + reservedWord.NtextType + " NULL, jsonretornoAutorizacao " + reservedWord.NtextType + " NULL, jsonretornoCancelamento " + reservedWord.NtextType + " NULL, jsonretornoInutilizacao " + reservedWord.NtextType + " NULL, jsonretornoConsulta " + reservedWord.NtextType + " NULL, URL_Autorizacao varchar(100), CodStatus varchar(5) DEFAULT '' not null, ConsultaExterna datetime NULL, ConsultaExternaSincronizada " + reservedWord.ByteType + " default 0 not null, data_alteracao datetime NOT NULL);");
            // When the dialect defines an identity-insert toggle, it is switched on for the new
            // table so the copy can write existing id_nota values into the auto-increment column.
            // A null or blank value skips the statement.
            if (!string.IsNullOrWhiteSpace(reservedWord.IdentityInsertOn))
            {
                lScripts.Add(string.Format(reservedWord.IdentityInsertOn, "RetornoAutorizacoestmp"));
            }
            // Explicit column lists on both sides keep the copy independent of column order, and
            // copying id_nota keeps each row's key.
            lScripts.Add("insert into RetornoAutorizacoestmp (id_nota, id_produto, data_solicitacao, situacao, cnpj, numeroNota, serie, xml_enviado, jsonretornoAutorizacao, jsonretornoCancelamento, jsonretornoInutilizacao, jsonretornoConsulta, URL_Autorizacao, CodStatus, ConsultaExterna, ConsultaExternaSincronizada, data_alteracao) select id_nota, id_produto, data_solicitacao, situacao, cnpj, numeroNota, serie, xml_enviado, jsonretornoAutorizacao, jsonretornoCancelamento, jsonretornoInutilizacao, jsonretornoConsulta, URL_Autorizacao, CodStatus, ConsultaExterna, ConsultaExternaSincronizada, data_alteracao from RetornoAutorizacoes;");
            // The toggle is switched off again right after the copy, before the old table is
            // dropped and the new one renamed.
            if (!string.IsNullOrWhiteSpace(reservedWord.IdentityInsertOff))
            {
                lScripts.Add(string.Format(reservedWord.IdentityInsertOff, "RetornoAutorizacoestmp"));
            }
            // The old table is dropped only after its rows are copied. The rename through
            // reservedWord.RenameTo must come after the drop so the name RetornoAutorizacoes is
            // free.
            lScripts.Add("drop table RetornoAutorizacoes;");
            lScripts.Add(string.Format(reservedWord.RenameTo, "RetornoAutorizacoestmp", "RetornoAutorizacoes"));

        }
    }
}
