/*
 * Builds the string keys under which cached entries are stored, each by joining a fixed prefix,
 * the caller's values and sometimes a fixed suffix. Most builders lower-case the result, so "SP"
 * and "sp" map to one key. The notaKey-based builders and GenerateDadosEmissorKey keep the
 * caller's case. Every method is static and keeps no state, so the same inputs always give the
 * same key, and writers and readers of an entry must call the same builder with the same values or
 * lookups miss.
 */
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Models.Config;
using System;
using System.Text.RegularExpressions;

namespace MidaZa.Domain.Helpers
{
    public static class CacheKeyNameBuilder
    {
        private const string _prefixAgendamentoProcessing = "agendamento-processing-";
        private const string _prefixConsultaProtocolo = "consulta-protocolo-";
        private const string _prefixContingencia = "contingencia-";
        private const string _prefixContingenciaProcessing = "contingencia-processing-";
        private const string _prefixDadosEmissor = "client-";
        private const string _prefixDataConsolidationUploadCancelamento = "dataconsolidation-upload-cancelamento-s3-";
        private const string _prefixDesfazProcessing = "desfaz-processing-";
        private const string _prefixEmissor = "emissor-";
        private const string _prefixExpression = "formulas";
        private const string _prefixMotivoInativacao = "motivo-inativacao-";
        private const string _prefixParametro = "parametro-";
        private const string _prefixProcessoIncompletoProcessing = "processo-incompleto-processing-";
        private const string _prefixSolucao = "solucao-";
        private const string _prefixSolutionCode = "S-";
        private const string _prefixUsuario = "usuario-";
        private const string _prefixWssefaz = "wssefaz-";
        private const string _sufixDefaultExpressionKey = "default";
        private const string _sufixEmissorCertificado = "-certificado";
        private const string _sufixEmissorDados = "-dados";
        private const string _sufixEmissorToken = "-token";
        private static readonly string _sufixSubstituicao = "substituicao";
        /// <summary>
        /// Case-insensitive pattern that matches every character that is not a digit, an a–z
        /// letter, one of the listed accented vowels or ç, an underscore or whitespace. Hyphens and
        /// punctuation are therefore removed, while spaces stay inside the key. A match running
        /// longer than two seconds throws RegexMatchTimeoutException.
        /// </summary>
        private static readonly Regex NotAllowedCharsRegex = new Regex(@"(?i)[^0-9a-záéíóúàèìòùâêîôûãõç_\s]", RegexOptions.None, TimeSpan.FromMilliseconds(2000));

        #region GenerateKeys

        /// <summary>
        /// The suffix is added only when isSubstituicao is true: notaKey "ABC" gives
        /// "agendamento-processing-ABC", or "agendamento-processing-ABC-substituicao".
        /// </summary>
        public static string GenerateAgendamentoProcessingKey(string notaKey, bool isSubstituicao = false)
        {
            var substitucao = isSubstituicao ? $"-{_sufixSubstituicao}" : "";

            return _prefixAgendamentoProcessing + notaKey + substitucao;
        }

        /// <summary>
        /// Keys by the first 8 characters of the CNPJ, so every CNPJ sharing that root shares one
        /// entry: "12345678000199" gives "emissor-12345678-certificado". A cnpj shorter than 8
        /// characters throws ArgumentOutOfRangeException, and a null one throws
        /// NullReferenceException.
        /// </summary>
        public static string GenerateCertificadoKey(string cnpj)
        {
            var cnpjRaiz = cnpj.Substring(0, 8);

            return (_prefixEmissor + cnpjRaiz + _sufixEmissorCertificado).ToLower();
        }

        /// <summary>
        /// The key text after the prefix comes from consumoIndevido's ToString(), so that type's
        /// string form decides the key.
        /// </summary>
        public static string GenerateConsultaProtocoloKey(ConsumoIndevidoKey consumoIndevido)
        {
            return $"{_prefixConsultaProtocolo}{consumoIndevido}";
        }

        public static string GenerateContingenciaKey(string uf)
        {
            return (_prefixContingencia + uf).ToLower();
        }

        public static string GenerateContingenciaProcessingKey(string notaKey)
        {
            return _prefixContingenciaProcessing + notaKey;
        }

        public static string GenerateDadosEmissorKey(string cnpj)
        {
            return _prefixDadosEmissor + cnpj;
        }

        public static string GenerateDataConsolidationUploadCancelamentoKey(string notaKey)
        {
            return _prefixDataConsolidationUploadCancelamento + notaKey;
        }

        public static string GenerateDataEmissorKey(string cnpj)
        {
            return (_prefixEmissor + cnpj + _sufixEmissorDados).ToLower();
        }

        public static string GenerateDesfazProcessingKey(string notaKey)
        {
            return _prefixDesfazProcessing + notaKey;
        }

        /// <summary>
        /// Only codes starting with "S-" get a key per solution: "S-10" with solucaoId 7 gives
        /// "formulas:7", while any other code, such as "X-1", shares "formulas:default". The
        /// separator here is a colon, not the hyphen used elsewhere, and a null expressionCode
        /// throws.
        /// </summary>
        public static string GenerateExpressionTaxesKey(string expressionCode, int solucaoId)
        {
            return expressionCode.StartsWith(_prefixSolutionCode)
                ? $"{_prefixExpression}:{solucaoId}"
                : $"{_prefixExpression}:{_sufixDefaultExpressionKey}";
        }

        public static string GenerateMotivoInativacaoKey(int idMotivoInativacao)
        {
            return $"{_prefixMotivoInativacao}{idMotivoInativacao}";
        }

        public static string GenerateParametroKey(ParametroConfig parametro)
        {
            // A blank CNPJ or UF is written as the literal "null", so the segment positions stay
            // fixed. For example, code 5, no CNPJ, UF "SP", product 1, group 2 and solution 3 give
            // "parametro-5-null-sp-1-2-3".
            var cnpj = string.IsNullOrWhiteSpace(parametro.CNPJ) ? "null" : parametro.CNPJ;
            var uf = string.IsNullOrWhiteSpace(parametro.UF) ? "null" : parametro.UF;

            return $"{_prefixParametro}{parametro.CodigoParametro}-{cnpj}-{uf}-{parametro.IdProduto}-{parametro.GrupoEconomico}-{parametro.IdSolucao}"
                .ToLower();
        }

        public static string GenerateParametroKey(ParametroConfigBase parametro)
        {
            // This overload keys by title instead of by fields, and returns null for a null or
            // blank title, so callers must handle a null key.
            if (string.IsNullOrWhiteSpace(parametro.Titulo)) return null;

            var titulo = parametro.Titulo.Trim().RemoveAccents();
            // For example, the title "ICMS-ST (SP)" loses the hyphen and the parentheses and
            // becomes "ICMSST SP", and the method returns "parametro-icmsst sp".
            var tituloNormalizado = NotAllowedCharsRegex.Replace(titulo, string.Empty);

            return (_prefixParametro + tituloNormalizado).ToLower();
        }

        public static string GenerateProcessoIncompletoProcessingKey(string notaKey)
        {
            return _prefixProcessoIncompletoProcessing + notaKey;
        }

        public static string GenerateSolucaoKey(int idSolucao)
        {
            return $"{_prefixSolucao}{idSolucao}";
        }

        /// <summary>
        /// Uses the same 8-character CNPJ root as the certificate key, plus the UF:
        /// ("12345678000199", "SP") gives "emissor-12345678-sp-token".
        /// </summary>
        public static string GenerateTokenKey(string cnpj, string uf)
        {
            var cnpjRaiz = cnpj.Substring(0, 8);

            return (_prefixEmissor + cnpjRaiz + "-" + uf + _sufixEmissorToken).ToLower();
        }

        public static string GenerateUsuarioKey(string userName)
        {
            // A null or blank user collapses to the single key "usuario-unidentified". Other names
            // are trimmed and lower-cased, so " User1 " gives "usuario-user1".
            if (string.IsNullOrWhiteSpace(userName))
                userName = "unidentified";

            return (_prefixUsuario + userName.Trim()).ToLower();
        }

        public static string GenerateWsSefazKey(WsSefazConfig wsSefaz)
        {
            // Writes the stripped version back into the caller's WsSefazConfig, so "4.00" becomes
            // "400" on the object itself. A second call finds no dots and leaves it unchanged. A
            // null Version throws.
            wsSefaz.Version = wsSefaz.Version.Replace(".", "");

            // The segment order is produto, action type, UF, version, Enviroment: for example
            // "wssefaz-nfe-autorizacao-sp-400-producao" when those values print that way.
            return $"{_prefixWssefaz}{wsSefaz.Produto}-{wsSefaz.SefazActionType}-{wsSefaz.UF}-{wsSefaz.Version}-{wsSefaz.Enviroment}".ToLower();
        }

        #endregion GenerateKeys
    }
}
