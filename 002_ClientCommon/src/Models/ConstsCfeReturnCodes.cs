/*
 * Five-digit SAT return codes, kept as strings so the leading zero survives; parsing "06000" to
 * int would give 6000, which no longer equals the text. The first two digits name the operation
 * and the last three the outcome. 000 is the group's base code, 099 ends every unknown-error and
 * rejection member here, and 098 ends both in-processing members. For example, "07098" splits into
 * 07, the Cancelamento group, and 098, still in processing.
 */
namespace Client.Common.Models
{
    public static class ConstsCfeReturnCodes
    {
        public const string Ativacao = "04000";
        /// <summary>
        /// 04006, not the group base 04000, is the created-with-success outcome of activation.
        /// </summary>
        public const string AtivacaoCriadoComSucesso = "04006";
        public const string AtivacaoJaAtivado = "04003";
        public const string AtivacaoErroDesconhecido = "04099";
        public const string ComunicarCertificadoErroDesconhecido = "05099";
        public const string Autorizacao = "06000";
        public const string AutorizacaoVinculacaoACNaoConfere = "06004";
        public const string AutorizacaoNaoVinculadoAoAC = "06003";
        public const string AutorizacaoXmlGrande = "06005";
        public const string AutorizacaoRejeitada = "06099";
        public const string AutorizacaoEmProcessamento = "06098";
        public const string AutorizacaoErroValidacaoConteudo = "06010";
        public const string Cancelamento = "07000";
        public const string CancelamentoErroValidacaoConteudo = "07007";
        public const string CancelamentoDuplicado = "07010";
        public const string CancelamentoRejeitado = "07099";
        public const string CancelamentoEmProcessamento = "07098";
        public const string TesteFimAFim = "09000";
        public const string TesteFimAFimErroDesconhecido = "09099";
        public const string Consultar = "08000";
        public const string ConsultarNaoHouveRetorno = "08001";
        public const string ConsultarErroDesconhecido = "08099";
        /// <summary>
        /// The session-number codes use group 11.
        /// </summary>
        public const string ConsultarNumeroSessaoErroDesconhecido = "11099";
        public const string ConsultaNumeroSessao = "11000";
        public const string ConsultarStatus = "10000";
        public const string ConsultarStatusErroDesconhecido = "10099";
        public const string ConfigurarRedeErroDesconhecido = "12099";
        public const string AtualizarErroDesconhecido = "14099";
        public const string ExtrairLogErroDesconhecido = "15099";
        public const string BloquearErroDesconhecido = "16099";
        public const string DesbloquearErroDesconhecido = "17099";
        public const string TrocarCodigoDeAtivacaoErroDesconhecido = "18099";
        public const string AssociacarAssinatura = "13000";
        public const string AssociacarAssinaturaErroDesconhecido = "13099";
    }
}
