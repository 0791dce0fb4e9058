/*
 * Constants shared across the client: cache and header keys, content types, error and status
 * codes, timeouts, date formats and number ranges. Each const value is copied into every consuming
 * assembly at compile time, so changing one means rebuilding those assemblies. Each static
 * readonly field is read at run time instead. The arrays are readonly only as references, so any
 * caller can still overwrite their elements.
 */
using MidaZa.Domain.Models;
using System;

namespace Client.Common.Models
{
    public static class ConstsCommon
    {
        public const string KeyToXsdSchemaDict = "schema-xsd-dict";
        public const string KeyToToken = "AuthenticateToken";
        public const string KeyToDataBaseCorrompido = "DataBaseCorrompido";
        public const string KeyToAuthenticatePayload = "AuthenticatePayload";
        public const string KeyToPublicKey = "PublicKey";
        public const string ApplicationId = "00000000-0000-0000-0000-000000000000";
        /// <summary>
        /// These three cache keys are static readonly rather than const, so they can't be used in
        /// case labels, attribute arguments or other constant expressions.
        /// </summary>
        public static readonly string EmissorPrincipalCacheKey = "client-emissor-principal";
        public static readonly string ConfiguracaoClientCacheKey = "client-configuracao";
        public static readonly string ComunicacaoClientCachekEY = "client-comunicacao";
        public const string ContentTypeJsonUtf8 = "application/json; charset=utf-8";
        public const string ContentTypeApplicationFormUrlencoded = "application/x-www-form-urlencoded";
        public const string UseFilters = "UseFilters";
        public const string ValuesInCache = "ValuesInCache";
        public const string AmbienteInCache = "IndicaAmbiente";
        public const string AutorizacaoInCache = "NFCe";

        public static readonly char[] EmailSeparator = [',', ';'];

        public const string ErrorAut003Token = "ERRAUT003";
        public const string ErrorAut004Token = "ERRAUT004";
        public const string ErrorAut005Authentication = "ERRAUT005";
        public const string ErrorAut006Authentication = "ERRAUT006";
        public const string ErrorAut007Authentication = "ERRAUT007";
        public const string ErrorAut008Authentication = "ERRAUT008";
        public const string ErrorAut011Authentication = "ERRAUT011";

        public const string ConsumoIndevidoStatusCode = "656";
        public const string UnexpectedErrorStatusCode = "999";
        public const string CodStatusUnexpectedError = "999";

        public const int Staging = 1;
        /// <summary>
        /// 24 * 60 * 60 = 86,400 seconds, one day, the same value as UmDiaEmSegundos.
        /// </summary>
        public const int ExpirationTimeSecondsAuthenticatePayload = 24 * 60 * 60;
        /// <summary>
        /// 29 * 60 = 1,740 seconds, one minute short of half an hour.
        /// </summary>
        public const int ExpirationTimeSecondsAuthentication = 29 * 60;
        public const string CodStatusContingencia = "M0015";
        public const string JustificativaEmissaoEmContingencia = "NFC-e emitida em contingencia";
        public const string JustificativaEmissaoEmContingenciaFalhaTecnica = "NFC-e emitida em contingencia por falha tecnica";

        public static readonly string HeaderXPublicKey = "X-Public-Key";
        /// <summary>
        /// The integer product 60 * 60 * 1000 is stored as the double 3,600,000.0.
        /// </summary>
        public const double OneHourInMiliseconds = 60 * 60 * 1000;

        public const int IsOnRenrilix = 1;

        public const string KeyIsOnRenrilix = "OnRenrilix";
        public const string BeforeException = "BeforeException";
        public const string AfterException = "AfterException";
        public const string CrashException = "CrashException";

        /// <summary>
        /// dd is the day, MM the month and yyyy the year. In FormatDateTime, HH is the 24-hour
        /// clock and mm is minutes, so changing the letter case changes the meaning.
        /// </summary>
        public const string FormatDate = "dd/MM/yyyy";
        public const string FormatDateTime = "dd/MM/yyyy HH:mm:ss";

        /// <summary>
        /// Series numbers run from 0 to 999 (three digits) and invoice numbers from 1 to
        /// 999,999,999 (nine digits), which fits under int.MaxValue of 2,147,483,647.
        /// </summary>
        public const int MaximumSerieNumberValue = 999;
        public const int MinimumSerieNumberValue = 0;
        public const int MaximumNotaNumberValue = 999999999;
        public const int MinimumNotaNumberValue = 1;
        public const int TimeBlockingConsumoIndevido = 60;

        public const string StatusCfeCorreto = "C";
        public const string StatusCfeErrado = "E";

        /// <summary>
        /// Each array groups status codes by the final outcome in its name. Lookups compare
        /// strings, so "06000" and "6000" are different values.
        /// </summary>
        public static readonly string[] CodStatusFinalAutorizacao = ["100", "150", "06000"];
        public static readonly string[] CodStatusFinalCancelamento = ["135", "101", "151", "155", "07000"];
        public static readonly string[] CodStatusFinalInutilizacao = ["102"];
        public static readonly string[] CodStatusFinalDenegacao = ["110", "205", "301", "302", "302", "307"];
        public static readonly string[] CodStatusDataEventoInvalida = ["577", "578", "579"];

        public const string CodStatusNotaInProcess = "M0022";
        public const string CodStatusNotaAguardandoEnvioContingencia = "M0034";
        public const string CodStatusFailDataBase = "M9999";

        public static readonly string LibrarySATPath = "LIBSAT";
        public static readonly string DriverSATPath = "DLLSAT";

        public static readonly string LibraryMFEPath = "LIBMFE";
        public static readonly string DriverMFEPath = "DLLMFE";

        public static readonly string LIbraryMFEFile = "libmfe.so";
        public static readonly string DriverMFEFile = "mfe.dll";

        public const string TPagBoleto = "15";
        public const string TPagPixDinamico = "17";
        public const string TPagPixEStatico = "20";
        /// <summary>
        /// M0010, M0011 and M0015 hold message text, while CodStatusContingencia holds the code
        /// "M0015" itself, so a code and its text live in separate constants.
        /// </summary>
        public const string M0010 = "O produto não está vinculado para este CNPJ.";
        public const string M0011 = "O produto vinculado a este CNPJ está inativo.";
        public const string M0015 = "Nota Incluída para Contingência.";

        public const string SucessResponseApiGerarDanfe = "M0072";

        /// <summary>
        /// Timeouts are in seconds: 30 by default, 15 for conciliation and 10 for authentication.
        /// HttpClientData sets its own default of 10.
        /// </summary>
        public const int TimeoutInSecondDefault = 30;
        public const int TimeoutInSecondConciliacao = 15;
        public const int TimeoutInSecondForAuthentication = 10;

        public const int UmDiaEmSegundos = 86400;

        public const int NextDateConsultationProcessoIncompleto = 70;

        public const int QuinzeMinutos = 15;


        /// <summary>
        /// Emission-type codes are strings, so comparisons must match the exact text.
        /// </summary>
        public const string TpEmisNormal = "1";
        public const string TpEmisEpec = "4";
        public const string TpEmisContin = "9";

        public const string ModeloNFe = "55";

        public const string OCnpjEstaInativoParaEmissao = "M0002";
    }
}
