/*
 * Builds, as plain SQL text, the schema and seed rows of a lookup table that maps numeric SAT
 * return and rejection codes to an optional XML tag reference and a Portuguese description. The
 * single static method only appends strings to the list it is given. It opens no connection and
 * runs nothing, so whatever receives the list decides when and how the statements execute. The
 * CREATE TABLE statement goes in first and every later statement inserts into that table, so the
 * list must be run in the order it was filled. No state is shared with the rest of the partial
 * class beyond that caller-supplied list.
 */
namespace Client.Infrastructure.SettingsDomain
{
    using System.Collections.Generic;
    using Client.Infrastructure.Interfaces;

    public abstract partial class Database : IDatabaseClient
    {
        #region SEPARACAO DE SCRIPTS

        /// <summary>
        /// Appends one CREATE TABLE statement and then one INSERT per code to lScripts, in source
        /// order, and returns nothing. The list must not be null, or the first Add throws a
        /// NullReferenceException. Strings already in the list are kept and the new ones follow
        /// them, so the caller controls what runs before this batch. The CREATE TABLE has no IF NOT
        /// EXISTS clause, so the batch is meant to run once against a database that does not yet
        /// have erros_SAT. A second run would fail at this first statement.
        /// </summary>
        private static void Scripts_1_0_4(List<string> lScripts)
        {
            // codigo_erro is the primary key, so every code inserted below must be distinct; a
            // repeated code makes that INSERT fail. tag_xml and descricao are NOT NULL, which is
            // why rows with no tag store an empty string '' rather than NULL. The declared widths
            // are 10 characters for tag_xml and 300 for descricao, and new rows should stay within
            // them.
            lScripts.Add("CREATE TABLE erros_SAT(codigo_erro INTEGER PRIMARY KEY NOT NULL, tag_xml VARCHAR(10) NOT NULL, descricao VARCHAR(300) NOT NULL)");

            // Codes are written as SQL integer literals, so leading zeros carry no meaning: 001 is
            // stored as 1, and 04000 further down is stored as 4000. A lookup must therefore use
            // the plain integer, for example 4000, never the zero-padded text "04000". These first
            // three rows hold the long update-notice texts, which differ only in the grace period
            // they state.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(001, '', 'Existem atualizações para o SAT. O procedimento poderá ser acionado pelo próprio contribuinte conforme sua conveniência em até 30 dias. Expirado este prazo e não realizada a atualização, o SAT será atualizado automaticamente através do Comando_004, podendo ocorrer interrupção temporária nas vendas.')");
            // Stored as code 2. The text is the same as code 1 except for the deadline it gives.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(002, '', 'Existem atualizações para o SAT. O procedimento poderá ser acionado pelo próprio contribuinte conforme sua conveniência em até 5 dias. Expirado este prazo e não realizada a atualização, o SAT será atualizado automaticamente através do Comando_004, podendo ocorrer interrupção temporária nas vendas.')");
            // Stored as code 3. This is the shortest of the three deadlines, and the last of the
            // one-digit codes.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(003, '', 'Existem atualizações para o SAT. O procedimento poderá ser acionado pelo próprio contribuinte conforme sua conveniência em até 24 horas. Expirado este prazo e não realizada a atualização, o SAT será atualizado automaticamente através do Comando_004, podendo ocorrer interrupção temporária nas vendas.')");
            // The command return codes start here. Each block shares its leading digits, and
            // within a block the row ending in 000 carries the success text. Here 04000 is stored
            // as 4000, and its block runs from 4000 through 4099.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(04000, '', 'Ativado corretamente')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(04001, '', 'Erro na criação do certificado')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(04002, '', 'SEFAZ não reconhece este SAT (CNPJ inválido)')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(04003, '', 'SAT já ativado')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(04004, '', 'SAT com uso cessado')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(04005, '', 'Erro de comunicação com a SEFAZ')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(04006, '', 'CSR ICP-BRASIL criado com sucesso')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(04007, '', 'Erro na criação do CSR ICP-BRASIL')");
            // In every block that follows, the code ending in 098 repeats the same busy text, "SAT
            // em processamento. Tente novamente.", so the same description appears under many
            // keys.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(04098, '', 'SAT em processamento. Tente novamente.')");
            // In every block, the code ending in 099 is the unknown-error entry, and it is the
            // last row of the block. Here it is stored as 4099.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(04099, '', 'Erro desconhecido na ativação')");
            // The next block starts here and is stored as 5000 through 5099. It follows the same
            // pattern of 000 for success, then numbered failures, then 098 and 099.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(05000, '', 'Certificado transmitido com Sucesso')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(05001, '', 'Código de ativação inválido.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(05002, '', 'Erro de comunicação com a SEFAZ.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(05003, '', 'Certificado Inválido')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(05098, '', 'SAT em processamento. Tente novamente.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(05099, '', 'Erro desconhecido')");
            // The block stored as 6000 through 6099 starts here. It has the most numbered failure
            // rows of any command block: 6001 through 6010.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(06000, '', 'Emitido com sucesso + conteúdo notas.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(06001, '', 'Código de ativação inválido.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(06002, '', 'SAT ainda não ativado.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(06003, '', 'SAT não vinculado ao AC')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(06004, '', 'Vinculação do AC não confere')");
            // The "1.500KB" is part of the description text inside the quoted literal, so its dot
            // and digits are never read as SQL numbers.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(06005, '', 'Tamanho do CF-e-SAT superior a 1.500KB')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(06006, '', 'SAT bloqueado pelo contribuinte')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(06007, '', 'SAT bloqueado pela SEFAZ')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(06008, '', 'SAT bloqueado por falta de comunicação')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(06009, '', 'SAT bloqueado, código de ativação incorreto')");
            // Stored as 6010. This is the highest numbered failure in this block before the 098
            // and 099 rows.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(06010, '', 'Erro de validação do conteúdo.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(06098, '', 'SAT em processamento. Tente novamente.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(06099, '', 'Erro desconhecido na emissão.')");
            // The block stored as 7000 through 7099 starts here. Several of its failure texts
            // match rows in the block above (6006 to 6008, for example), but each sits under its
            // own distinct code.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(07000, '', 'Cupom cancelado com sucesso + conteúdo CF-e-SAT cancelado.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(07001, '', 'Código ativação inválido')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(07002, '', 'Cupom inválido')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(07003, '', 'SAT bloqueado pelo contribuinte')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(07004, '', 'SAT bloqueado pela SEFAZ')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(07005, '', 'SAT bloqueado por falta de comunicação')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(07006, '', 'SAT bloqueado, código de ativação incorreto')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(07007, '', 'Erro de validação do conteúdo')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(07098, '', 'SAT em processamento. Tente novamente.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(07099, '', 'Erro desconhecido no cancelamento.')");
            // The block stored as 8000 through 8099 has no numbered failures. It holds only its
            // 000, 098 and 099 rows.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(08000, '', 'SAT em operação.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(08098, '', 'SAT em processamento. Tente novamente.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(08099, '', 'Erro desconhecido.')");
            // The block stored as 9000 through 9099 starts here. Its 001 and 002 texts match 6001
            // and 6002 in meaning but are separate rows.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(09000, '', 'Emitido com sucesso')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(09001, '', 'código ativação inválido')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(09002, '', 'SAT ainda não ativado.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(09098, '', 'SAT em processamento. Tente novamente.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(09099, '', 'Erro desconhecido')");
            // From here on, the block codes have five significant digits and no leading zero, for
            // example 10000. There is still no overlap with the four-digit rejection codes added
            // later, which stay between 1002 and 1999.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(10000, '', 'Resposta com Sucesso.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(10001, '', 'Código de ativação inválido')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(10098, '', 'SAT em processamento. Tente novamente.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(10099, '', 'Erro desconhecido')");
            // The block stored as 11000 through 11099 starts here. It is the only block with a
            // session-related failure, at 11003.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(11000, '', 'Retorno da sessão processada')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(11001, '', 'código ativação inválido')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(11002, '', 'SAT ainda não ativado.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(11003, '', 'Sessão não existe.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(11098, '', 'SAT em processamento. Tente novamente.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(11099, '', 'Erro desconhecido.')");
            // The block stored as 12000 through 12099 starts here. Its 002 row reports data
            // outside the expected format.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(12000, '', 'Rede Configurada com Sucesso')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(12001, '', 'código ativação inválido')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(12002, '', 'Dados fora do padrão a ser informado')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(12098, '', 'SAT em processamento. Tente novamente.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(12099, '', 'Erro desconhecido')");
            // The block stored as 13000 through 13099 starts here. Its 004 row, two lines below,
            // is the one description in the command blocks that contains embedded double quotes.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(13000, '', 'Assinatura do AC Registrada')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(13001, '', 'código ativação inválido')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(13002, '', 'Erro de comunicação com a SEFAZ')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(13003, '', 'Assinatura fora do padrão informado')");
            // The \" sequences are C# escapes, so the SQL text receives plain double quotes.
            // Inside a single-quoted SQL literal, double quotes need no further escaping. A single
            // quote (apostrophe) in new description text would end the literal, though, and would
            // have to be written as two single quotes.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(13004, '', 'CNPJ da Software House + CNPJ do emitente assinado no campo \"signAC\" difere do informado no campo \"CNPJvalue\"')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(13098, '', 'SAT em processamento. Tente novamente.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(13099, '', 'Erro desconhecido')");
            // The block stored as 14000 through 14099 starts here. It has four numbered failures,
            // 14001 through 14004.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(14000, '', 'Software Atualizado com Sucesso')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(14001, '', 'Código de ativação inválido.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(14002, '', 'Atualização em Andamento')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(14003, '', 'Erro na atualização')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(14004, '', 'Arquivo de atualização inválido')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(14098, '', 'SAT em processamento. Tente novamente.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(14099, '', 'Erro desconhecido')");
            // The block stored as 15000 through 15099 starts here. It has two numbered failures
            // before its 098 and 099 rows.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(15000, '', 'Transferência completa')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(15001, '', 'Código de ativação inválido.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(15002, '', 'Transferência em andamento')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(15098, '', 'SAT em processamento. Tente novamente.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(15099, '', 'Erro desconhecido')");
            // The block stored as 16000 through 16099 starts here. Its 004 row is one of the
            // longer command-block descriptions.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(16000, '', 'Equipamento SAT bloqueado com sucesso.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(16001, '', 'Código de ativação inválido.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(16002, '', 'Equipamento SAT já está bloqueado.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(16003, '', 'Erro de comunicação com a SEFAZ')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(16004, '', 'Não existe parametrização de bloqueio disponível. Verifique configurações na SEFAZ')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(16098, '', 'SAT em processamento. Tente novamente.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(16099, '', 'Erro desconhecido')");
            // The block stored as 17000 through 17099 starts here. Its failure texts repeat the
            // blocking and communication wording used in earlier blocks, under new codes.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(17000, '', 'Equipamento SAT desbloqueado com sucesso.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(17001, '', 'Código de ativação inválido.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(17002, '', 'SAT bloqueado pelo contribuinte. Verifique configurações na SEFAZ')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(17003, '', 'SAT bloqueado pela SEFAZ')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(17004, '', 'Erro de comunicação com a SEFAZ')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(17098, '', 'SAT em processamento. Tente novamente.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(17099, '', 'Erro desconhecido')");
            // The block stored as 18000 through 18099 starts here. It is the last command block
            // before the rejection codes.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(18000, '', 'Código de ativação alterado com sucesso.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(18001, '', 'Código de ativação inválido.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(18002, '', 'Código de ativação de emergência Incorreto.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(18098, '', 'SAT em processamento. Tente novamente.')");
            // Stored as 18099. This is the highest code in the table, and the last row of the
            // command-return blocks.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(18099, '', 'Erro desconhecido')");
            // The four-digit rejection codes start here, and they are not in numeric order. The
            // primary key fixes no insertion order, so a row can go anywhere in this run as long
            // as its code is new. The first two rows have an empty tag_xml, like the command codes
            // above.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1002, '', 'Código da UF não confere com a Tabela do IBGE')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1003, '', 'Código da UF diferente da UF registrada no SAT')");
            // From this row on, most entries fill tag_xml with a short tag reference. More than
            // one code can share a tag (1004 and 1005 both use 'A03'), because only codigo_erro
            // has to be unique.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1004, 'A03', 'Rejeição: Versão do leiaute do arquivo de entrada do SAT não é válida')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1005, 'A03', 'Alerta: Versão do leiaute do arquivo de entrada do SAT não é a mais atual')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1226, 'B02', 'Rejeição: Código da UF do Emitente diverge da UF receptora.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1450, 'B04', 'Rejeição: Código de modelo de documento fiscal diferente de 59')");
            // This tag value names two tags in one string: 'B07 e B08' is nine characters, within
            // the ten declared for tag_xml. Any longer combined tag added later has to fit that
            // width.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1258, 'B07 e B08', 'Rejeição: Data/hora inválida. Problemas com o relógio interno do SAT-CF-e')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1224, 'B11', 'Rejeição: CNPJ da Software House inválido')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1222, 'B12', 'Rejeição: Assinatura do Aplicativo Comercial não é válida')");
            // Codes 1207 and 1203 share the tag 'C02' and are inserted in descending order. A
            // lookup by tag can therefore return several rows, while a lookup by code returns at
            // most one.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1207, 'C02', 'Rejeição: CNPJ do emitente inválido')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1203, 'C02', 'Rejeição: Emitente não autorizado para uso do SAT.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1229, 'C12', 'Rejeição: IE do emitente não informada')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1230, 'C12', 'Rejeição: IE do emitente diferente da IE do contribuinte autorizado para uso do SAT')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1456, 'C14', 'Rejeição: Código de Regime Tributário inválido')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1457, 'C15', 'Rejeição: Código de Natureza da Operação para ISSQN inválido')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1507, 'C16', 'Rejeição: Indicador de rateio para ISSQN inválido')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1235, 'E02', 'Rejeição: CNPJ do destinatário inválido')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1237, 'E03', 'Rejeição: CPF do destinatário inválido')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1234, 'E04', 'Alerta: Razão Social/Nome do destinatário em branco')");
            // Code 1019 is much lower than its neighbours, which again shows the rows are grouped
            // by tag order, not by numeric code.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1019, 'H02', 'Rejeição: numeração dos itens não é sequencial crescente')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1459, 'I02', 'Rejeição: Código do produto ou serviço em branco')");
            // The "(N)" in this and later descriptions is literal text stored as written. This
            // script substitutes nothing into it.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1460, 'I03', 'Rejeição: GTIN do item (N) inválido')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1461, 'I04', 'Rejeição: Descrição do produto ou serviço em branco')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1462, 'I06', 'Rejeição: CFOP não é de Operação de saída prevista para CF-e-SAT')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1463, 'I07', 'Rejeição: Unidade Comercia do produto ou serviço em branco')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1464, 'I08', 'Rejeição: Quantidade Comercial do item (N) inválido.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1465, 'I09', 'Rejeição: Valor Unitário do item (N) inválido.')");
            // As in 13004 above, the escaped double quotes around A and T end up as plain double
            // quotes inside the single-quoted SQL string.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1467, 'I11', 'Rejeição: Regra de cálculo do Item (N) inválido (diferente de \"A\" e \"T\")')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1468, 'I12', 'Rejeição: Valor do Desconto do item (N) inválido.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1469, 'I13', 'Rejeição: Valor de outras despesas acessórias do item (N) inválido.')");
            // This row uses the four-character tag 'WA05' and sits between I-tag rows. The
            // position has no effect on the stored data, because rows are keyed only by code.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1535, 'WA05', 'Rejeição: código da credenciadora de cartão de débito ou crédito inválido')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1220, 'I15', 'Rejeição: Valor do rateio do desconto sobre subtotal do item (N) inválido.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1228, 'I16', 'Rejeição: Valor do rateio do acréscimo sobre subtotal do item (N) inválido.')");
            // Codes 1534 and 1533 are inserted in descending order under different tags. Both are
            // valid because each code is still unique.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1534, 'M02', 'Rejeição: Valor aproximado dos tributos do produto negativo.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1533, 'W22', 'Rejeição: Valor aproximado dos tributos do CF-e_SAT negativo.')");
            // The allowed values listed in the text are only part of the description. The table
            // stores them as text and enforces none of them.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1471, 'N06', 'Rejeição:Origem da mercadoria do Item (N) inválido (diferente de 0, 1 , 2, 3, 4, 5, 6, 7, 8)')");
            // Codes 1472 and 1475 both use tag 'N07' but carry different value lists in their
            // descriptions. Callers must pick the row by code, not by tag, to get the right text.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1472, 'N07', 'Rejeição:CST do Item (N) inválido (diferente de 00, 20, 90)')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1473, 'N08', 'Rejeição: Alíquota efetiva do ICMS do item (N) não é maior ou igual a zero.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1475, 'N07', 'Rejeição:CST do Item (N) inválido (diferente de 40 e 41 e 50 e 60)')");
            // Codes 1476 and 1477 share tag 'N10' the same way, each with its own value list.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1476, 'N10', 'Rejeição:Código de situação da operação - Simples Nacional - do Item (N) inválido (diferente de 102, 300 e 500)')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1477, 'N10', 'Rejeição:Código de situação da operação - Simples Nacional - do Item (N) inválido (diferente de 900)')");
            // The PIS rows from here through 1488 reuse tag 'Q07' for several codes. Only the
            // value list in each description tells them apart.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1478, 'Q07', 'Rejeição: Código de Situação Tributária do PIS Inválido (diferente de 01 e 02)')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1479, 'Q08', 'Rejeição: Base de cálculo do PIS do item (N) inválido')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1480, 'Q09', 'Rejeição: Alíquota do PIS do item (N) não é maior ou igual a zero.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1482, 'Q07', 'Rejeição: Código de Situação Tributária do PIS Inválido (diferente de 03)')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1483, 'Q11', 'Rejeição: Qtde Vendida do item (N) não é maior ou igual a zero.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1484, 'Q12', 'Rejeição: Alíquota do PIS em R$ do item (N) não é maior ou igual a zero.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1486, 'Q07', 'Rejeição: Código de Situação Tributária do PIS Inválido (diferente de 04, 06, 07, 08 e 09)')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1487, 'Q07', 'Rejeição: Código de Situação Tributária do PIS inválido (diferente de 49)')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1488, 'Q07', 'Rejeição: Código de Situação Tributária do PIS Inválido (diferente de 99)')");
            // The COFINS rows from here through 1500 repeat the same pattern as the PIS rows
            // above, with tag 'S07' shared by several codes.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1490, 'S07', 'Rejeição: Código de Situação Tributária da COFINS Inválido (diferente de 01 e 02)')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1491, 'S08', 'Rejeição: Base de cálculo do COFINS do item (N) inválido.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1492, 'S09', 'Rejeição: Alíquota da COFINS do item (N) não é maior ou igual a zero.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1494, 'S07', 'Rejeição: Código de Situação Tributária da COFINS Inválido (diferente de 03)')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1496, 'S12', 'Rejeição: Alíquota da COFINS em R$ do item (N) não é maior ou igual a zero.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1498, 'S07', 'Rejeição: Código de Situação Tributária da COFINS Inválido (diferente de 04, 06, 07, 08 e 09)')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1499, 'S07', 'Rejeição: Código de Situação Tributária da COFINS Inválido (diferente de 49)')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1500, 'S07', 'Rejeição: Código de Situação Tributária da COFINS Inválido (diferente de 99)')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1501, 'U01', 'Rejeição: Operação com tributação de ISSQN sem informar a Inscrição Municipal')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1503, 'U02', 'Rejeição: Valor das deduções para o ISSQN do item (N) não é maior ou igual a zero.')");
            // The commas and percent signs in "2,00 (2%)" and "5,00 (5%)" are inside the quoted
            // literal, so SQL does not read them as value separators or wildcards. The INSERT
            // still supplies exactly three values.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1505, 'U04', 'Rejeição: Alíquota efetiva do ISSQN do item (N) não é maior ou igual a 2,00 (2%) e menor ou igual a 5,00 (5%).')");
            // Code 1287 breaks the surrounding numeric run but is still unique. Its description is
            // one of the longest in the rejection group.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1287, 'U06', 'Rejeição: Código Município do FG - ISSQN: dígito inválido. Exceto os códigos descritos no Anexo 2 que apresentam dígito inválido.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1509, 'U08', 'Rejeição:Código municipal de Tributação do ISSQN do Item (N) em branco.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1510, 'U09', 'Rejeição: Código de Natureza da Operação para ISSQN inválido')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1511, 'U10', 'Rejeição: Indicador de Incentivo Fiscal do ISSQN do item (N) inválido (diferente de 1 e 2)')");
            // Codes 1527 and 1528 use the four-character tags 'WA03' and 'WA04', which are well
            // within the tag_xml width.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1527, 'WA03', 'Rejeição: Código do Meio de Pagamento inválido')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1528, 'WA04', 'Rejeição: Valor do Meio de Pagamento inválido.')");
            // Codes 1408 and 1409 share tag 'W11'. They differ only in which limit the total
            // exceeds.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1408, 'W11', 'Rejeição: Valor total do CF-e-SAT maior que o somatório dos valores de Meio de Pagamento empregados em seu pagamento.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1409, 'W11', 'Rejeição: Valor total do CF-e-SAT supera o máximo permitido no arquivo de Parametrização de Uso')");
            // Codes 1073 and 1074 are among the lowest rejection codes but appear near the end,
            // after 1408 and 1409. As before, insertion order does not matter.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1073, 'W20', 'Rejeição: Valor de Desconto sobre total não é maior ou igual a zero.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1074, 'W21', 'Rejeição: Valor de Acréscimo sobre total não é maior ou igual a zero.')");
            // From here, several rejection rows again store an empty tag_xml. A caller cannot use
            // an empty tag to tell a command return code from a rejection code; only the numeric
            // range does that.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1218, '', 'Chave de acesso do CF-e-SAT já consta como cancelado')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1084, '', 'Formatação do Certificado não é válido.')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1085, '', 'Assinatura do Aplicativo Comercial não confere com o registro do SAT')");
            // Code 1999 is the generic unidentified-error entry, and it is the highest code in the
            // four-digit range.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1999, '', 'Rejeição: Erro não identificado')");
            // The rows from here to the end concern cancellation requests. Tags such as 'A06'
            // appear only in this group.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1270, 'A06', 'Rejeição: Chave de acesso do CFe a ser cancelado inválido')");
            // Codes 1270 and 1412 share tag 'A06'. The 30-minute window is stated only in the
            // description text and is not checked anywhere in this script.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1412, 'A06', 'Rejeição: CFe de cancelamento não corresponde a um CFe emitido nos 30 minutos anteriores ao pedido de cancelamento')");
            // Code 1210 states the same 30-minute limit, spelled out in words as well as digits
            // inside the literal.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1210, 'A08', 'Rejeição: Intervalo de tempo entre a emissão do CF-e a ser cancelado e a emissão do respectivo CF-e de cancelamento é maior que 30 (trinta) minutos.')");
            // Codes 1454 and 1455 reuse the descriptions of 1224 and 1222 under different tags.
            // They remain separate rows because their codes differ.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1454, 'B10', 'Rejeição: CNPJ da Software House inválido')");
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1455, 'B11', 'Rejeição: Assinatura do Aplicativo Comercial não é válida')");
            // Codes 1232 and 1233 reuse tags 'E02' and 'E03' from 1235 and 1237 above. Their texts
            // describe a mismatch between a cancellation CF-e and the CF-e it cancels.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1232, 'E02', 'Rejeição: CNPJ do destinatário do CF-e de cancelamento diferente daquele do CF-e a ser cancelado.')");
            // This is the last statement appended. After the call returns, lScripts holds the
            // CREATE TABLE followed by every INSERT in the order written here, ready for the
            // caller to execute.
            lScripts.Add("INSERT INTO erros_SAT(codigo_erro, tag_xml, descricao) VALUES(1233, 'E03', 'Rejeição: CPF do destinatário do CF-e de cancelamento diferente daquele do CF-e a ser cancelado.')");
        }

        #endregion
    }
}
