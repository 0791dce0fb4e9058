/*
 * Declares the database operations that derived classes must supply (create, existence check,
 * queries, backup, vacuum, upgrade) and collects versioned upgrade scripts. Each static Scripts_
 * method runs nothing: it appends SQL text for one version step to a list owned by the caller,
 * which decides when and how the statements execute. Statements are plain strings with values
 * spliced in, and several date cutoffs come from DateTime.Today at the moment the list is built,
 * so the same method produces different SQL on different days.
 */
using Client.Infrastructure.Interfaces;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Tools.Extensions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MidaZa.Common;
using System.Runtime.InteropServices;

namespace Client.Infrastructure.SettingsDomain
{
    /// <summary>
    /// CLASSE RESPONSÁVEL PELOS SCRIPTS DE CRIAÇÃO, UPGRADE E ATUALIZAÇÃO DE DATA BASE!
    /// </summary>
    public abstract partial class Database : IDatabaseClient
    {
        private readonly IReservedWord reservedWord;
        /// <summary>
        /// Protected so derived classes that implement the abstract operations can use the same
        /// unit of work.
        /// </summary>
        protected readonly IUnitOfWork _unitOfWork;

        public abstract Task<bool> AtualizaDataBaseAsync();
        public abstract Task BackupAntesAtualizacaoAsync(bool GeraArquivoNome = false);
        public abstract Task<string> ExecGetQueryAsync(string query, string sThread = "");
        public abstract Task<string> ExecGetQueryBDCorrompidoAsync(string sTabela, string sThread);
        public abstract Task<int> ExecNonQueryAsync(string sql, string sThread = "");
        public abstract Task ExecutaVacumAsync();
        public abstract Task GerarDataBaseAsync();
        public abstract Task<bool> VerificaSeExisteBancoDeDadosAsync();

        /// <summary>
        /// Each cutoff is midnight of a day counted back from today, formatted as zero-padded
        /// yyyy-MM-dd plus " 00:00:00". The comparison with data is textual, so it follows time
        /// order only for values stored in that same form.
        /// </summary>
        private static void Scripts_1_0_21_03(List<string> lScripts)
        {
            // Keeps only history rows dated today; anything before today's midnight is removed.
            lScripts.Add(" DELETE FROM comunicacoesHist WHERE data<'" + DateTime.Today.ToString("yyyy-MM-dd") + " 00:00:00'");
            lScripts.Add(" DELETE FROM autorizacoesPendentes WHERE data<'" + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd") + " 00:00:00' AND lx_status IN(3, 4, 13, 14, 23, 24)");
            // Removes every json row older than four days, whatever its status; the next two
            // statements narrow the window to one day for null and 'E' statuses.
            lScripts.Add(" DELETE FROM json WHERE data<'" + DateTime.Today.AddDays(-4).ToString("yyyy-MM-dd") + " 00:00:00'");
            lScripts.Add(" DELETE FROM json WHERE status IS NULL AND data<'" + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd") + " 00:00:00'");
            lScripts.Add(" DELETE FROM json WHERE status='E' AND data<'" + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd") + " 00:00:00'");
            // SUBSTR is 1-based, so SERIE becomes 'S' plus characters 30 to 34 of the URL; a URL
            // with "12345" at those positions yields "S12345".
            lScripts.Add(" UPDATE json SET SERIE='S' || SUBSTR(URL_Autorizacao, 30, 5) WHERE URL_Autorizacao IS NOT NULL");
            // Rows with status 'C' older than yesterday are kept, but their payload and URL
            // columns are blanked.
            lScripts.Add(" UPDATE json SET retornoSAT='', xmlSAT='', URL_Autorizacao='', chave_autorizacao='' WHERE data<'" + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd") + " 00:00:00' AND status='C'");
        }
        private static void Scripts_1_0_22_00(List<string> lScripts)
        {
            lScripts.Add("INSERT INTO fabricantes_autorizados(Id_fabricante, Nome_Fabricante, Inativo, Ordem) VALUES(4, 'Gertec', 0, 6);");
        }
        private static void Scripts_1_0_23_07(List<string> lScripts)
        {
            lScripts.Add("INSERT INTO fabricantes_autorizados(Id_fabricante, Nome_Fabricante, Inativo, Ordem) VALUES(6, 'Kryptus', 0, 8);");
        }
        private static void Scripts_1_0_28_02(List<string> lScripts)
        {
            lScripts.Add("UPDATE configuracoes SET Contingencia_apos_M0020=1;");
        }
        private static void Scripts_1_0_29_06(List<string> lScripts)
        {
            lScripts.Add("UPDATE configuracoes SET CodigoAtivacao = NULL, ChavePublica = NULL;");
        }
        private static void Scripts_1_0_29_08(List<string> lScripts)
        {
            lScripts.Add("update RetornoAutorizacoes set situacao=6 where CodStatus IN('M0014', 'M0015', 'M0019', 'M0034') AND situacao=1;");
        }
        private static void Scripts_1_0_29_10(List<string> lScripts)
        {
            lScripts.Add("update RetornoAutorizacoes set situacao=6 where CodStatus IN('M0014', 'M0015', 'M0019', 'M0034') AND situacao=1;");
        }
        private static void Scripts_1_0_31_01(List<string> lScripts)
        {
            lScripts.Add("INSERT INTO fabricantes_autorizados(Id_fabricante, Nome_Fabricante, Inativo, Ordem) VALUES(8, 'Nitere', 0, 10);");
            lScripts.Add("UPDATE configuracoes SET tamanhopacote = 500000;");
        }
        private static void Scripts_1_0_32_04(List<string> lScripts)
        {
            // Picks the lowest model id among models whose manufacturer matches a configured
            // Fabricante; if none match, MIN returns NULL and ModeloSAT is set to NULL.
            lScripts.Add("update configuracoes set ModeloSAT = (SELECT MIN(Id_ModeloSAT) AS Id_ModeloSAT FROM ModeloSAT WHERE Id_Fabricante IN(SELECT Fabricante FROM configuracoes));");
        }
        private static void Scripts_1_0_33_00(List<string> lScripts)
        {
            lScripts.Add("update json set retornoSAT='1|06098||Cupom Rejeidado.||', status='E' WHERE (status IS NULL OR retornoSAT IS NULL) AND API IN('Autoriza_NFCe', 'Cancela_NFCe');");
            lScripts.Add("update historicojson set retornoSAT='1|06098||Cupom Rejeitado.||', status='E' WHERE (status IS NULL OR retornoSAT IS NULL) AND API IN('Autoriza_NFCe', 'Cancela_NFCe');");
        }
        private static void Scripts_1_0_33_02(List<string> lScripts)
        {
            // Id 10 is inserted inactive (Inativo 1); Scripts_1_0_34_03 later sets it active.
            lScripts.Add("INSERT INTO fabricantes_autorizados(Id_fabricante, Nome_Fabricante, Inativo, Ordem) VALUES(10, 'Epson', 1, 12);");
            // This model row refers to manufacturer id 10 from the statement just above.
            lScripts.Add("INSERT INTO modeloSAT ( Id_modeloSAT, Id_fabricante, Nome_Modelo ) VALUES ( 15, 10, 'SAT-A10' );");
        }
        private static void Scripts_1_0_34_03(List<string> lScripts)
        {
            lScripts.Add("UPDATE fabricantes_autorizados SET Inativo = 0 WHERE Id_fabricante = 10;");
            lScripts.Add("ALTER TABLE comunicacoes ADD token_autenticacao varchar(1000) NULL;");
        }
        private static void Scripts_1_0_36_00(List<string> lScripts)
        {
            // The column must exist before the next UPDATE can set it, and the flag is copied from
            // utilizaSAT = 2 before that value is collapsed to 1. Swapping the two updates would
            // lose which rows had 2.
            lScripts.Add("ALTER TABLE configuracoes ADD UtilizaIntegradorHomol bit DEFAULT 0 NOT NULL;");
            lScripts.Add("UPDATE configuracoes SET UtilizaIntegradorHomol = 1 WHERE utilizaSAT = 2;");
            lScripts.Add("UPDATE configuracoes SET utilizaSAT = 1 WHERE utilizaSAT = 2;");
            lScripts.Add("ALTER TABLE RetornoAutorizacoes ADD AutorizadaIntegrador bit DEFAULT 0 NOT NULL;");
        }

        private static void Scripts_1_0_36_01(List<string> lScripts)
        {
            // In C#, "\\" is one backslash, and the single quotes let each path be spliced
            // directly as an SQL literal.
            string sInput = "'c:\\integrador\\input'";
            string sOutput = "'c:\\integrador\\output'";

            // On Linux the drive letter is dropped and the path goes through NormalizeToOSPlatform
            // before use.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                sInput = "'\\integrador\\input'".NormalizeToOSPlatform();
                sOutput = "'\\integrador\\output'".NormalizeToOSPlatform();
            }

            lScripts.Add("ALTER TABLE requisicaoIntegrador ADD Id_nota int NULL;");
            // Only null or empty settings are filled, so paths already configured are left as they
            // are.
            lScripts.Add("UPDATE configuracoes SET IntegradorInput = " + sInput + " WHERE IntegradorInput IS NULL OR IntegradorInput = '';");
            lScripts.Add("UPDATE configuracoes SET IntegradorOutput = " + sOutput + " WHERE IntegradorOutput IS NULL OR IntegradorOutput = '';");
        }

        private static void Scripts_1_0_36_02(List<string> lScripts)
        {
            // Lowercases stored URLs across every table that holds one, so the same address is
            // stored in one case everywhere.
            lScripts.Add("UPDATE autorizacoesPendentes SET URL_Autorizacao = LOWER(URL_Autorizacao);");
            lScripts.Add("UPDATE historicoJson SET URL_Autorizacao = LOWER(URL_Autorizacao);");
            lScripts.Add("UPDATE json SET URL_Autorizacao = LOWER(URL_Autorizacao);");
            lScripts.Add("UPDATE notaProcessoIncompleto SET URL_Autorizacao = LOWER(URL_Autorizacao);");
            lScripts.Add("UPDATE RetornoAutorizacoes SET URL_Autorizacao = LOWER(URL_Autorizacao);");
            lScripts.Add("UPDATE hostComunicacaoSAT SET url = LOWER(url);");
            lScripts.Add("UPDATE comunicacoes SET URL = LOWER(URL);");

            // NOT NULL with DEFAULT 0 gives every existing row the value 0.
            lScripts.Add("ALTER TABLE RetornoAutorizacoes ADD StatusSincronizacaoMID int DEFAULT 0 NOT NULL;");
        }

        private static void Scripts_1_0_38_04(List<string> lScripts)
        {
            // Existing rows get 1 here, unlike the 0 defaults used by the other added bit columns.
            lScripts.Add("ALTER TABLE configuracoes ADD UtilizaRepostaFiscal bit DEFAULT 1 NOT NULL;");
        }

        private static void Scripts_1_0_39_01(List<string> lScripts)
        {
            // Nullable with no default, so existing rows start with NULL.
            lScripts.Add("ALTER TABLE comunicacoes ADD DataSaidaBloqueio datetime NULL;");
        }

    }
}
