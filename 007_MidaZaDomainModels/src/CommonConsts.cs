/*
 * Gathers the constants shared across the domain: configuration key names and their defaults,
 * status codes with their description texts, length and format limits, and HTTP header and token
 * claim names. It also holds document model codes, date format strings and XML element names.
 * Everything is a compile-time const except the XML namespace, which is a property. Because consts
 * are inlined into each calling assembly at build time, changing a value means rebuilding those
 * callers too. The nested classes group error codes, fixed response messages, numeric parameter
 * identifiers and XML element names.
 */
using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;

namespace MidaZa.Domain.Models
{
    [ExcludeFromCodeCoverage]
    public static class CommonConsts
    {
        /// <summary>
        /// Evaluated on each access, but XNamespace.Get returns the same atomized instance for a
        /// given URI, so results compare equal by reference and combine with a local name through
        /// the + operator to form an XName.
        /// </summary>
        public static XNamespace NameSpaceSchemaNFCe => XNamespace.Get("http://www.portalfiscal.inf.br/nfe");
        /// <summary>
        /// Ends with ':' like RunTimeConfigSeparator, so it is a key prefix to which a dynamic part
        /// is appended, not a complete key; CodigoClassificacaoTributariaRtKey follows the same
        /// pattern.
        /// </summary>
        public const string AliquotaIbsCbsSuspensao = "codigo-classificacao-tributaria-rt-suspensao:";
        public const string AliquotaReferenciaKey = "aliquota-referencia";

        /// <summary>
        /// Constante que é utilizada para separar chave:valor em declarações de variáveis com valores e chaves dinâmicos durante a execução do programa.
        /// </summary>
        public const string RunTimeConfigSeparator = ":";
        /// <summary>
        /// Configuration key names for the EVO login, each paired with a matching ...DefaultValue
        /// constant.
        /// </summary>
        public const string UsernameToLoginEvo = "username-authentication-evo";
        public const string UsernameToLoginEvoDefaultValue = "";
        public const string PasswordToLoginEvo = "password-authentication-evo";
        public const string PasswordToLoginEvoDefaultValue = "";
        public const string EvoBaseUrl = "evo-base-url";
        public const string EvoBaseUrlDefaultValue = "";
        /// <summary>
        /// Held as text rather than as a number, so whatever reads it has to parse it before use.
        /// </summary>
        public const string EvoTokenCacheTimeout = "1200";
        public const string EvoNfeAutorizacaoRowKey = "url-autorizacao-nfe";
        /// <summary>
        /// Its 21 characters fall between MinimumSizeToJustificativa (15) and
        /// MaximumSizeToJustificativa (255), so this default satisfies both length limits.
        /// </summary>
        public const string JustificativaCancelamentoDefault = "Cancelamento de NFC-e";
        /// <summary>
        /// Each rate comes as a ...Key constant naming a configuration entry plus a ...Field text;
        /// AliquotaIsKey has no matching Field constant.
        /// </summary>
        public const string AliquotaIbsUfKey = "aliquota-ibs-uf";
        public const string AliquotaIbsUfField = "IBS UF";
        public const string AliquotaIbsMunicipalKey = "aliquota-ibs-municipal";

        public const string AliquotaIbsMunicipalField = "IBS Mun";

        public const string AliquotaCbsKey = "aliquota-cbs";

        public const string AliquotaCbsField = "CBS";

        public const string AliquotaIsKey = "aliquota-is";

        public const string CodigoClassificacaoTributariaRtKey = "codigo-classificacao-tributaria-rt:";

        public const string ObrigatoriedadeGIbsCbsKey = "obrigatoriedade-gIBSCBS";

        public const string UnknowErrorDescrStatus = "Erro não catalogado";

        /// <summary>
        /// Same value as UnexpectedErrorStatusCode, so a status of "999" alone cannot tell which of
        /// the two descriptions applies.
        /// </summary>
        public const string UnknowErrorStatusCode = "999";

        public const string EventoRegistradoVinculadoNFeDescrStatus = "Evento registrado e vinculado a NF-e";

        public const string EventoRegistradoVinculadoNFeStatusCode = "135";

        public const string AutorizadoUsoDaNFeDescrStatus = "Autorizado o uso da NF-e";

        public const string AutorizadoUsoDaNFeStatusCode = "100";

        public const string UnexpectedErrorDescrStatus = "Ocorreu um erro inesperado.";

        public const string UnexpectedErrorStatusCode = "999";

        public const string InutilizacaoNumeroHomologadoStatusCode = "102";

        public const string InutilizacaoNumeroHomologadoDescrStatus = "Inutilização de número homologado";

        public const string UsoDenegadoIrregularidadeFiscalEmitenteStatusCode = "301";

        public const string UsoDenegadoIrregularidadeFiscalEmitenteDescrStatus = "Uso Denegado: Irregularidade fiscal do emitente";

        public const int DescrStatusMaxSize = 250;

        public const char CharZero = '0';

        public const int LengthChaveAutorizacao = 44;

        /// <summary>
        /// Lower and upper character limits for a justification text; for example, a 14-character
        /// text falls short of the 15 minimum.
        /// </summary>
        public const int MinimumSizeToJustificativa = 15;

        public const int MaximumSizeToJustificativa = 255;

        /// <summary>
        /// Accepts exactly 14 characters: twelve uppercase letters or digits, then two digits.
        /// "AB1234567890" followed by "12" matches; lowercase letters, a letter in either of the
        /// last two places, or 13 or 15 characters do not.
        /// </summary>
        public const string CnpjFormatRegexPattern = "^[A-Z0-9]{12}[0-9]{2}$";

        public const string MasterToken = "master-token";

        public const string EmitToken = "emit-token";

        /// <summary>
        /// Concatenated at compile time into "master-token, emit-token", so it follows any change
        /// to either part.
        /// </summary>
        public const string FullToken = MasterToken + ", " + EmitToken;

        public const string AuthenticationConfigName = "configuracao-autenticacao";

        public const string ModeloNFCe = "65";
        public const string ModeloNFe = "55";

        public const string ModeloCfe = "59";

        /// <summary>
        /// Produces 14 digits with no separators and the year first, so keys built this way sort as
        /// text in chronological order. The value format gives 19 characters, and the SQL format
        /// adds milliseconds for 23.
        /// </summary>
        public const string ExpectedDateTimeFormatToStorageKey = "yyyyMMddHHmmss";

        public const string ExpectedDateTimeFormatToStorageValue = "yyyy-MM-dd HH:mm:ss";

        public const string ExpectedDateTimeFormatToSQL = "yyyy-MM-dd HH:mm:ss.fff";

        public const string AuthorizationClaimCnpj = "cnpj";

        public const string AuthorizationClaimRole = "role";

        public const string AuthorizationClaimSolutionId = "solutionid";

        /// <summary>
        /// The standard header in which proxies list the chain of client addresses a request passed
        /// through.
        /// </summary>
        public const string XForwardedForHeaderName = "X-Forwarded-For";

        /// <summary>
        /// AuthHeaderName and AutHeaderName hold the same text, so either name refers to the same
        /// header.
        /// </summary>
        public const string AuthHeaderName = "AuthorizationToken";

        public const string AutHeaderName = "AuthorizationToken";

        public const string MideAutorizationHandlerConfigId = "mide-authorization-handler";

        /// <summary>
        /// Together with AuthorizationJwtBearer this forms the standard "Authorization: Bearer
        /// &lt;token&gt;" header layout.
        /// </summary>
        public const string AuthorizationJwtHeader = "Authorization";

        public const string AuthorizationJwtBearer = "Bearer";

        public const string JsonWebTokenExpirationHours = "JsonWebToken--ExpirationHours";

        public const string JsonWebTokenValidIn = "JsonWebToken--ValidIn";

        public const string JsonWebTokenEmitter = "JsonWebToken--Emitter";

        public const string JsonWebTokenSecret = "JsonWebToken--Secret";

        public const string CnpjAuthorization = "CnpjAuthorization";

        public const string MideKeyConfigName = "mide-key";

        public const string TimeoutMemoryCacheInSeconds = "timeout-memorycache-seconds";

        public const string DanfeApiConfig = "danfe-api-config";

        public const string DanfeUrl = "danfe-url";

        public const string DanfeCode = "danfe-token";

        public const string EvoApiConfig = "evo-api-config";

        public const string Jwt = "JWT";

        public const string Jws = "JWS";

        /// <summary>
        /// Already contains the ':' of RunTimeConfigSeparator, so it is a complete key:value style
        /// key rather than a prefix.
        /// </summary>
        public const string FormulasDefaultKey = "formulas:default";

        /// <summary>
        /// FluentValidation's message placeholder, which is replaced with the value being validated
        /// when the message is formatted.
        /// </summary>
        public const string FluentValidationPropertyValueTag = "{PropertyValue}";

        public const string ReceiverNameTestEnviroment = "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";

        /// <summary>
        /// Codes are strings of digits, matching the string type of RetornoPadrao.cStat, so they
        /// compare as text: "101" is not the same as the number 101.
        /// </summary>
        public static class ErrorCodes
        {
            public const string CancelamentoInutilizacaoIrregularidadeFiscalEmitente = "240";

            public const string CancelamentoNFeHomologado = "101";

            public const string DuplicidadeEvento = "573";

            public const string DuplicidadeNFe = "204";

            public const string LoteEventoProcessado = "128";

            public const string LoteProcessado = "104";

            public const string TipoAutorizadorReciboDivergeOrgaoAutorizador = "452";

            public const string JaExistePedidoDeInutilizacaoComAMesmaFaixa = "563";

            public const string NFeJaEstaInutilizadaNaBaseDadosSefaz = "206";

            public const string UmaNFeDaFaixaJaEstaInutilizadaNaBaseDadosSefaz = "256";

            public const string UmNumeroDaFaixaJaFoiUtilizado = "241";

            public const string ConsultaExceedSixMonths = "526";

            public const string CertificadoTransmissorRevogado = "284";

            public const string CertificadoTransmissorErroAcessoLcr = "286";

            public const string CertificadoTransmissorErroCadeiaCertificacao = "283";

            public const string CertificadoTransmissorDataValidade = "281";

            public const string CertificadoTransmissorSemCnpj = "282";

            public const string CertificadoTransmissorInvalido = "280";

            public const string CertificadoTransmissorDifereIcpBrasil = "285";

            public const string CertificadoAssinaturaErroCadeiaCertificacao = "293";

            public const string CertificadoAssinaturaDataValidade = "291";

            public const string CertificadoAssinaturaSemCnpj = "292";

            public const string CertificadoAssinaturaInvalido = "290";

            public const string CertificadoAssinaturaDifereIcpBrasil = "295";

            public const string CertificadoAssinaturaErroAcessoLcr = "296";

            public const string CertificadoAssinaturaRevogado = "294";

            public const string EventoExigeNfceAutorizada = "580";

            public const string XmlAreaCabecalhoCodificaçãoDiferenteUTF8 = "299";

            public const string AssinaturaDifereCalculado = "297";

            public const string AssinaturaDiferePadraoProjeto = "298";

            public const string CodigoIdentificadorCSCQRCodeNaoCadastradoSefaz = "462";
            public const string CodigoIdentificadorCSCQRCodeFoiRevogadoPelaEmpresa = "463";

            public const string CodigoHashQRCodeDifereCalculado = "464";

            public const string EmissorNaoHabilitadoEmissaoNfe = "203";
            public const string EmissorNaoHabilitadoEmissaoNfce = "781";

            /// <summary>
            /// The only entry here with an M prefix, like the M-coded cStat values set by
            /// RetornoPadrao factories.
            /// </summary>
            public const string CodeFailsInSefaz = "M9999";

            public const string ConsumoIndevidoStatusCode = "656";
        }

        /// <summary>
        /// Fixed response texts keyed by code. M0001, M0003 and the ERRAUT texts are repeated
        /// inline in AuthorizationResponse, so edits must be applied in both places.
        /// </summary>
        public static class CodeResult
        {
            public const string AuthTokenNotFound_ERRAUT003 = "ERRAUT003 - Token de autorização não encontrado !";

            public const string ExpiredAuthTokenExpireDate_ERRAUT004 = "ERRAUT004 - Token de autorização expirado - Tempo esgotado!";

            public const string ExpiredAuthTokenIpDifferent_ERRAUT004 = "ERRAUT004 - Token de autorização expirado - IP diferente!";

            public const string M0001 = "O CNPJ não está cadastrado para emissão.";

            public const string M0002 = "O CNPJ está inativo para emissão.";

            public const string M0003 = "Sem acesso ao CNPJ informado.";

            public const string M0015 = "Nota Incluída para Contingência.";

            public const string M0018 = "Nota não encontrada.";

            public const string M0020 = "O processo de autorização não conseguiu obter retorno. Faça uma consulta da nota para decidir a ação a ser tomada.";

            public const string M0052 = "";

            public const string M0072 = "Agendamento de cancelamento realizado com sucesso";

            public const string M0073 = "Não utiliza Agendamento de Cancelamento no EVO";

            public const string M0086 = "M0086";
        }

        /// <summary>
        /// Integer identifiers of parameters, not quantities; all values in this class are
        /// distinct, and any new entry must keep them so.
        /// </summary>
        public static class ParameterCode
        {
            public const int UtilizaNT2021_004 = 121;

            public const int RemoveAssinaturaXmlRespostaSefaz = 111;

            public const int ImprimeDescontosDanfe = 112;

            public const int SerieContingencia = 102;

            public const int EstadoVersaoSchema = 56;

            public const int EstadoPermiteNotaServico = 5;

            public const int UtilizaIntegradoFiscal = 55;

            public const int StatusSefazParaAdicionarEstadoEmContingencia = 2;

            public const int ContingenciaPosInutilizacao = 143;

            public const int SolucaoMultiCnpj = 81;

            public const int DiasEmissaoNota = 10;

            public const int NaoGerarNovoLote = 26;

            public const int ServidorEmail = 135;

            public const int OcultarCodigoDeBarrasCfeSat = 134;

            public const int ImprimeInformacoesAdicionaisProduto = 117;

            public const int NaoPermiteRodapeDanfe = 127;

            public const int MensagemRodapeDanfe = 125;

            public const int LogoBeltaroRodapeDanfe = 126;

            public const int UtilizaNT2019_001 = 136;

            public const int UtilizaNT2022_002_v1_30 = 150;

            public const int UtilizaDanfeEcologica = 74;

            public const int GrupoEconomicoMultiCnpj = 75;

            public const int NomeAppMobile = 33;

            public const int UtilizaNT2023_004 = 137;

            public const int UtilizaNT2024_003 = 142;

            public const int CodigosDuplicidadeAutorizacao = 23;

            public const int EstadoMinimaVersaoSchema = 68;

            public const int CaracteresInvalidos = 12;

            public const int CodigosPermiteInutilizarNotaContingencia = 151;

            public const int UtilizaNT2025_002 = 146;

            public const int UtilizaNT2025_001 = 147;

            public const int UtilizaNT2025_002_v1_20 = 148;

            public const int UtilizaNT2025_002_v1_30 = 149;
        }

        /// <summary>
        /// Local element names only. When the XML uses the schema namespace, LINQ to XML needs them
        /// combined with NameSpaceSchemaNFCe to match.
        /// </summary>
        public static class TagXmlSefaz
        {
            public const string Evento = "evento";

            public const string InutNFe = "inutNFe";

            public const string CodStatus = "cStat";

            public const string Motivo = "xMotivo";

            public const string Nfe = "NFe";

            /// <summary>
            /// Same value as SefazResponseCancelamento, so both names find the same element.
            /// </summary>
            public const string SefazReponseCancelamento = "retEvento";

            public const string SefazResponseAutorizacao = "retEnviNFe";

            public const string SefazResponseCancelamento = "retEvento";

            public const string SefazResponseInutilizacao = "retInutNFe";

            public const string RespostaSefazAutorizacaoProtocolo = "protNFe";
        }
    }
}
