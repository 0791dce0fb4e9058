/*
 * Gathers the shared steps that the product services call around an authorization. Static helpers
 * cut fields out of access keys, convert JSON rows and pack SAT answers. The instance methods add
 * status flags to a RetornoPadrao, build and save the DANFE and XML, store the answer in
 * RetornoAutorizacoes, and send e-Conf events. The sign-in helpers share the in-memory cache of
 * IHttpClientEvo. The usual order is to set the mode with SetIsOnRenrilixAsync, then get the key
 * with VerifyExistenceOfPublicKeyAsync, then build the payload with
 * GenereateAuthenticationPayloadAsync; SearchAuthenticationDataAsync chains these before signing
 * in.
 */
using Client.Common;
using Client.Common.External;
using Client.Common.External.Model;
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Common.Models.IntegradorFiscal;
using Client.Common.Util;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Tools.ApplicationSettings;
using Client.Tools.Extensions;
using Client.Tools.IO;
using Client.VALNENEX;
using Client.VALNENEX.Domains;
using Client.VALNENEX.Model;
using DanfeGenerator.Interfaces;
using DanfeGenerator.Models;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Xml;
using System.Xml.Serialization;

namespace Client.Infrastructure.Services
{
    /// <summary>
    /// Shared helpers of the products: return complements, DANFE and XML saving, authentication
    /// data and the parsing of access keys.
    /// </summary>
    public class UtilCommon
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILoggerAdapter _logger;
        /// <summary>
        /// Stays null unless a factory is passed to the first constructor, and then GeraDanfeAsync
        /// returns without producing a DANFE.
        /// </summary>
        private readonly IDanfeFactory _danfeFactory;
        /// <summary>
        /// Set only by the second constructor, so every cache and sign-in method needs an instance
        /// built with IHttpClientEvo; otherwise it hits a null reference.
        /// </summary>
        private readonly IHttpClientEvo _httpClientEvo;

        public UtilCommon(IUnitOfWork unitOfWork, ILoggerAdapter loggerDelegate, IDanfeFactory danfeFactory = null)
        {
            _unitOfWork = unitOfWork;
            _logger = loggerDelegate;
            _danfeFactory = danfeFactory;
        }

        /// <summary>
        /// Chains to the first constructor without a factory, so DANFE generation does nothing
        /// through an instance built this way.
        /// </summary>
        public UtilCommon(IUnitOfWork unitOfWork, ILoggerAdapter loggerDelegate, IHttpClientEvo httpClientEvo) : this(unitOfWork, loggerDelegate)
        {
            _httpClientEvo = httpClientEvo;
        }

        /// <summary>
        /// Start of the authorization in progress; the recurrent services wait a minute after it.
        /// </summary>
        public static DateTime DtInicioAutorizacao { get; set; }

        public static string DecriptyPassword(string password) => CryptographyHelper.Decrypt(password);

        /// <summary>
        /// Drops every non-digit, such as a leading "NFe" or "CFe" prefix, so the fixed offsets
        /// below count from the first digit of the key.
        /// </summary>
        private static string Digitos(string chave) => new(chave.Where(char.IsDigit).ToArray());

        /// <summary>
        /// In the 44-digit key layout, digits 0-1 are the state, 2-5 the year and month, and 6-19
        /// the issuer CNPJ. A key with fewer than 20 digits makes Substring throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static string GetCNPJByChave(string chave) => Digitos(chave).Substring(6, 14);

        /// <summary>
        /// Digits 20-21 hold the model, so the series is digits 22-24 and arrives zero-padded, for
        /// example "001".
        /// </summary>
        public static string GetSerieByChave(string chave) => Digitos(chave).Substring(22, 3);

        /// <summary>
        /// The nine digits 25-33, zero-padded; callers parse them to a number, so "000001234"
        /// becomes 1234.
        /// </summary>
        public static string GetnfNumeroByChave(string chave) => Digitos(chave).Substring(25, 9);

        /// <summary>
        /// A CF-e key holds the SAT serial in positions 22-30 and the receipt number in 31-36.
        /// </summary>
        public static string GetnfNumeroSATByChave(string chave) => Digitos(chave).Substring(31, 6);

        /// <summary>
        /// Serializes with the default XmlSerializer settings into a UTF-16 StringWriter, so the
        /// XML declaration names utf-16.
        /// </summary>
        public static string ObjectToStringXML(IntegradorFiscal integradorFiscal)
        {
            using var writer = new StringWriter();
            new XmlSerializer(typeof(IntegradorFiscal)).Serialize(writer, integradorFiscal);
            return writer.ToString();
        }

        /// <summary>
        /// Wraps any exception as a database-failure status with the exception message and the
        /// local time with its offset, for example "-03:00".
        /// </summary>
        public static RetornoPadrao RetornoPadraoM9999(Exception ex) => new()
        {
            cStat = ConstsCommon.CodStatusFailDataBase,
            xMotivo = ex.Message,
            dhRetorno = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz")
        };

        /// <summary>
        /// The mirror of GerenciadorSat's DescompactaCamposRetornoPadraoConcentradorSAT.
        /// </summary>
        public static RetornoPadraoConcentradorSat CompactaCamposRetornoPadraoConcentradorSAT(RetornoPadraoConcentradorSat oRetorno)
        {
            // Changes the given object in place and returns the same instance. Null text fields
            // stay null, and a null oRetorno throws.
            if (oRetorno.oJSON is not null)
            {
                oRetorno.oJSON.retornoSAT = oRetorno.oJSON.retornoSAT?.EncodeToZIP();
                oRetorno.oJSON.xmlSAT = oRetorno.oJSON.xmlSAT?.EncodeToZIP();
            }
            if (oRetorno.ret_padrao is not null)
                oRetorno.ret_padrao.Arquivo_XML = oRetorno.ret_padrao.Arquivo_XML?.EncodeToZIP();

            return oRetorno;
        }

        /// <summary>
        /// Maps the service model onto the table row one field at a time; Id_json is narrowed to
        /// int by an explicit cast.
        /// </summary>
        public static JsonTable ConvertObjectDSjson2BMDjson(Json json) => json is null ? null : new JsonTable
        {
            API = json.API,
            chave_Autorizacao = json.chave_autorizacao,
            data = json.data,
            Id_json = (int)json.Id_json,
            jsonRecebido = json.jsonRecebido,
            nCFe_SAT = json.nCFe_SAT,
            numeroNota = json.numeroNota,
            protocolo = json.protocolo,
            retornoSAT = json.retornoSAT,
            serie = json.serie,
            Session = json.Session,
            status = json.status,
            URL_Autorizacao = json.URL_Autorizacao,
            xmlSAT = json.xmlSAT
        };

        /// <summary>
        /// Nullable columns of the row become default values here: a missing date turns into
        /// DateTime's default value and a missing Session into 0.
        /// </summary>
        public static Json ConvertObjectBMDjson2DSjson(JsonTable json) => json is null ? null : new Json
        {
            API = json.API,
            chave_autorizacao = json.chave_Autorizacao,
            data = json.data ?? default,
            Id_json = json.Id_json,
            jsonRecebido = json.jsonRecebido,
            nCFe_SAT = json.nCFe_SAT,
            numeroNota = json.numeroNota,
            protocolo = json.protocolo,
            retornoSAT = json.retornoSAT,
            serie = json.serie,
            Session = json.Session ?? 0,
            status = json.status,
            URL_Autorizacao = json.URL_Autorizacao,
            xmlSAT = json.xmlSAT
        };

        /// <summary>
        /// Checks the CF-e the SAT returned (as the SAT reply parse leaves it, decoded; the caller holds it parsed in xmlDocument) and returns
        /// the issuer CNPJ of the XML when it or the key differs from the request; an empty string means it matches.
        /// </summary>
        public static string CheckXmlIsValid(System.Xml.Linq.XDocument xmlDocument, string arquivoCFeBase64, string cnpjCpf, string chaveConsulta)
        {
            // The text is searched as it is passed in; the XDocument parameter is not read.
            var xml = arquivoCFeBase64;

            // Reads the CNPJ inside the emit tag, which is the issuer, and not a CNPJ that may
            // appear elsewhere in the XML.
            var cnpjXml = UtilTransformadores.GetConteudoTag(UtilTransformadores.GetConteudoTag(xml, "emit"), "CNPJ");
            var chaveXml = UtilTransformadores.GetConteudoAtributo(UtilTransformadores.GetConteudoTag(xml, "infCFe"), "Id");

            // The key is compared only when the caller gives one, so an empty chaveConsulta checks
            // the CNPJ alone.
            if (cnpjXml == cnpjCpf && (string.IsNullOrEmpty(chaveConsulta) || chaveXml == chaveConsulta))
                return string.Empty;

            // When the XML has no issuer CNPJ, the key from the XML is returned instead, so an
            // empty result really means a match.
            return string.IsNullOrEmpty(cnpjXml) ? chaveXml : cnpjXml;
        }

        /// <summary>
        /// True when the folder could not be created.
        /// </summary>
        public static bool CreateSettingsDirectory(string path)
        {
            // CreateDirectory does nothing for a folder that already exists, so this returns false
            // then. Any exception, such as a denied path or a bad name, gives true.
            try
            {
                Directory.CreateDirectory(path);
                return false;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Takes the distribution and event XMLs from the result; false when there is no
        /// distribution XML.
        /// </summary>
        public static bool DefineXML(RetornoPadrao retorno, ref string xmlDistribuicao, ref string xmlEvento)
        {
            // The event XML is taken even when there is no distribution XML. Neither ref argument
            // is changed when its field is empty.
            if (!string.IsNullOrEmpty(retorno?.XmlEventoCompactado))
                xmlEvento = retorno.XmlEventoCompactado;

            if (string.IsNullOrEmpty(retorno?.XmlCompactado))
                return false;

            xmlDistribuicao = retorno.XmlCompactado;
            return true;
        }

        /// <summary>
        /// The recurrent services run only when no authorization started in the last minute.
        /// </summary>
        public bool Executar_Servicos(DateTime dtAtual) => DtInicioAutorizacao < dtAtual.AddMinutes(-1);

        /// <summary>
        /// True when BancoCorrompidoWorker left today's marker in the log folder.
        /// </summary>
        public bool ValidaPastaBDCorrompido()
        {
            // The name carries today's date, so a marker left on an earlier day no longer counts.
            var fileName = $"BD_CORROMPIDO{DateTime.Today:yyyyMMdd}.TXT";
            return File.Exists(PathExtensions.CombineOSPlatform(AppDirectories.Log, Environment.MachineName, $"\\{fileName}"));
        }

        public async Task Complementa_Informacoes_RetornoAsync(RetornoPadrao retorno, Configuracoes config, DadosEmissor emissor)
        {
            if (retorno is null)
                return;

            retorno.BdCorrompido = ValidaPastaBDCorrompido();
            // The compound OR keeps a true that is already set on the result; the configuration
            // can only add the flag, never clear it.
            retorno.Usuario_Senha_Invalido |= config?.UsuarioSenhaInvalidos == true;

            var comunicacao = await _unitOfWork.ComunicacaoRepository.GetLastComunicacaoAsync();
            // A null communication row makes the lifted comparison false, so the flag is true only
            // while a stored block end lies in the future.
            retorno.DesvioConsumoIndevido = comunicacao?.DataSaidaBloqueio > DateTime.Now;
        }

        public async Task Gera_DanfeAsync(RetornoPadrao retorno, bool? geraDanfe, bool? geraDanfe56mm, int tpDanfe, string impDestConsumidor, int extensaoDanfe)
        {
            // Nothing is generated unless geraDanfe is explicitly true and there is a compressed
            // XML; a null retorno also returns here.
            if (geraDanfe != true || string.IsNullOrEmpty(retorno?.XmlCompactado))
                return;

            var xml = retorno.XmlCompactado.DecodeToZIP();
            // Any "<CFe" text selects a CF-e layout. Otherwise the mod tag decides: "55" gives the
            // NF-e DANFE and any other value gives NFC-e. For example, mod 65 with geraDanfe56mm
            // true gives NFCeDanfe56mm.
            var tipo = xml.Contains("<CFe")
                ? geraDanfe56mm == true ? DanfeType.CFeDanfe56mm : DanfeType.CFeDanfe
                : UtilTransformadores.GetConteudoTag(xml, "mod") == "55"
                    ? DanfeType.NFeDanfe
                    : geraDanfe56mm == true ? DanfeType.NFCeDanfe56mm : DanfeType.NFCeDanfe;

            await GeraDanfeAsync(retorno, tipo, new DadosDanfe { Xml = xml, Tipo = tpDanfe, ImpDestConsumidor = impDestConsumidor });
        }

        public async Task Gera_Danfe_CancelamentoAsync(RetornoPadrao retorno, bool? geraDanfe, bool? geraDanfe56mm, int extensaoDanfe)
        {
            if (geraDanfe != true || string.IsNullOrEmpty(retorno?.XmlCompactado))
                return;

            // Only the CF-e cancellation layouts exist here, so any cancellation XML is printed as
            // a CF-e.
            var tipo = geraDanfe56mm == true ? DanfeType.CFeDanfeCanc56mm : DanfeType.CFeDanfeCanc;
            await GeraDanfeAsync(retorno, tipo, new DadosDanfe { Xml = retorno.XmlCompactado.DecodeToZIP() });
        }

        private async Task GeraDanfeAsync(RetornoPadrao retorno, DanfeType tipo, DadosDanfe dadosDanfe)
        {
            if (_danfeFactory is null)
                return;

            var dtInicio = DateTime.Now;
            try
            {
                // Report generation is synchronous, so it runs on the thread pool. On failure,
                // Danfe keeps whatever value it had.
                retorno.Danfe = await Task.Run(() => _danfeFactory.Create(tipo).GetReportBytes(dadosDanfe));
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Erro ao gerar o DANFE");
            }
            // Set after the catch, so the elapsed time is recorded even when generation failed,
            // but not when there is no factory.
            retorno.TimeDanfe = InfrastructureUtil.Tempo_Processamento(dtInicio);
        }

        /// <summary>
        /// Writes the DANFE and the XML as &lt;key&gt;.pdf and &lt;key&gt;.xml into the folders given,
        /// creating them as the workers do; an empty folder skips its file.
        /// </summary>
        public void Salva_Danfe_XML(RetornoPadrao retorno, bool? devolveXml, string pathDanfe, string pathXml, int extensaoDanfe)
        {
            // The access key is the file name, so without it nothing is written and the Arquivo_
            // fields stay untouched.
            if (string.IsNullOrEmpty(retorno?.chNFe))
                return;

            try
            {
                if (!string.IsNullOrWhiteSpace(pathDanfe) && retorno.Danfe is not null)
                {
                    retorno.Arquivo_Danfe = PathExtensions.PathCombineOSPlatform(pathDanfe, retorno.chNFe + ".pdf");
                    // Creates the folder of the final path, which also covers subfolders that the
                    // combined path may add.
                    Directory.CreateDirectory(Path.GetDirectoryName(retorno.Arquivo_Danfe));
                    File.WriteAllBytes(retorno.Arquivo_Danfe, retorno.Danfe);
                }

                if (!string.IsNullOrWhiteSpace(pathXml) && !string.IsNullOrEmpty(retorno.XmlCompactado))
                {
                    retorno.Arquivo_XML = PathExtensions.PathCombineOSPlatform(pathXml, retorno.chNFe + ".xml");
                    Directory.CreateDirectory(Path.GetDirectoryName(retorno.Arquivo_XML));
                    // Written decompressed, as plain XML text, while the result keeps the
                    // compressed form.
                    File.WriteAllText(retorno.Arquivo_XML, retorno.XmlCompactado.DecodeToZIP());
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so a PDF already written stays on disk when
                // the XML write then fails.
                _logger.LogAsError(ex, "Erro ao salvar DANFE/XML");
            }
        }

        /// <summary>
        /// Stores the cloud's answer for the note in RetornoAutorizacoes, one row per product,
        /// CNPJ, series and number; the answers are zipped JSON, as ConsultaNfceWorker reads them.
        /// </summary>
        public async Task Salva_Retorno_AutorizacaoAsync(TipoProduto produto, TipoProcessamento tipoProcessamento, long nNF, int serie, string cnpj, string xml, RetornoPadrao retorno, string urlAutorizacao, string chave = "", DateTime? proximaConsulta = null)
        {
            if (retorno is null)
                return;

            // The newest row with the same product, CNPJ, series and number is reused. Only when
            // none exists is a new row built, with id_nota 0, which sends it to the insert below.
            var nota = _unitOfWork.RetornoAutorizacoesRepository.GetRetornoAutorizacoes()
                .Where(f => f.id_produto == (int)produto && f.cnpj == cnpj && f.serie == serie && f.numeroNota == nNF)
                .OrderByDescending(f => f.id_nota).FirstOrDefault()
                ?? new RetornoAutorizacoes { id_produto = (int)produto, cnpj = cnpj, serie = serie, numeroNota = nNF, data_solicitacao = DateTime.Now, xml_enviado = "" };

            var json = JsonSerializerHelper.Serialize(retorno).EncodeToZIP();
            // Each kind of processing has its own column, so a cancellation or query answer does
            // not overwrite the stored authorization answer.
            if (tipoProcessamento == TipoProcessamento.Cancelamento)
                nota.jsonretornoCancelamento = json;
            else if (tipoProcessamento == TipoProcessamento.Inutilizacao)
                nota.jsonretornoInutilizacao = json;
            else if (tipoProcessamento == TipoProcessamento.Consulta)
                nota.jsonretornoConsulta = json;
            else
                nota.jsonretornoAutorizacao = json;

            // An empty xml keeps the envelope already stored on the row.
            if (!string.IsNullOrEmpty(xml))
                nota.xml_enviado = xml.EncodeToZIP();
            if (!string.IsNullOrEmpty(retorno.XmlEventoCompactado))
                nota.XmlEventoDistribuicao = retorno.XmlEventoCompactado;

            nota.CodStatus = retorno.cStat;
            nota.retorno = retorno.xMotivo;
            // The sets are tested in this order, so a code found in more than one set takes the
            // first match. A code in none of them leaves the note Pendente.
            nota.situacao = (int)(ConstsCommon.CodStatusFinalAutorizacao.Contains(retorno.cStat) ? SituacaoNota.Autorizada
                : ConstsCommon.CodStatusFinalCancelamento.Contains(retorno.cStat) ? SituacaoNota.Cancelada
                : ConstsCommon.CodStatusFinalInutilizacao.Contains(retorno.cStat) ? SituacaoNota.Inutilizada
                : ConstsCommon.CodStatusFinalDenegacao.Contains(retorno.cStat) ? SituacaoNota.Denegado
                : SituacaoNota.Pendente);
            nota.URL_Autorizacao = urlAutorizacao;
            // Always assigned, so passing null clears a query time stored earlier.
            nota.ProximaConsulta = proximaConsulta;
            nota.data_alteracao = DateTime.Now;

            if (nota.id_nota == 0)
                await _unitOfWork.RetornoAutorizacoesRepository.SalvarAsync(nota);
            else
                await _unitOfWork.RetornoAutorizacoesRepository.AtualizarRetornoAutorizacoesAsync(nota);
        }

        /// <summary>
        /// Sends an e-Conf (financial reconciliation) event to the cloud and marks its pending row
        /// as synchronised; a failure throws and leaves the row pending.
        /// </summary>
        public async Task<RetornoPadrao> AutorizaECONFAsync(DadosConciliacaoFinanceira dadosConciliacao, TipoConciliacaoFinanceira tipoConciliacao, string url, DadosAutorizacao dadosAutorizacao)
        {
            // With no authorization data, a new object is built from the url alone and then filled
            // by RetornaDadosComunicacao.
            dadosAutorizacao ??= new DadosAutorizacao { UrlAutorizacao = url };
            var comunicacao = new Comunicacao(_unitOfWork, dadosAutorizacao, _logger);
            var (erro, _) = await comunicacao.RetornaDadosComunicacao(dadosAutorizacao);
            if (erro is not null)
                throw new InvalidOperationException(erro.xMotivo);
            // A null url keeps the address that the communication data already hold.
            dadosAutorizacao.UrlAutorizacao = url ?? dadosAutorizacao.UrlAutorizacao;

            var api = tipoConciliacao == TipoConciliacaoFinanceira.Cancelamento ? "api/NFCWebApi/CancelaConciliacaoFinanceira" : "api/NFCWebApi/ConciliacaoFinanceira";
            var retorno = JsonSerializerHelper.Deserialize<RetornoPadrao>(await comunicacao.ExecutaHttpAsync(TipoHttp.POST, api, JsonSerializerHelper.Serialize(dadosConciliacao)));

            // The pending row is found by protocol and by the issuer CNPJ, which is cut from
            // digits 6-19 of the note key.
            var pendente = await _unitOfWork.ConciliacaoPendenteRepository.GetConciliacaoPendenteByProtocoloECnpjAsync(dadosConciliacao.Protocolo, GetCNPJByChave(dadosConciliacao.ChNFe));
            if (pendente is not null)
            {
                // Marked synchronised whenever the call returned without throwing, whatever cStat
                // the answer carries.
                pendente.LxStatus = (int)StatusSincronizacaoMid.Sincronizado;
                pendente.Retorno = JsonSerializerHelper.Serialize(retorno);
                pendente.Data = DateTime.Now;
                await _unitOfWork.ConciliacaoPendenteRepository.AtualizaConciliacaoAsync(pendente);
            }

            return retorno;
        }

        /// <summary>
        /// The concentrator's stored history of a protocol: the first JSON row of either API.
        /// </summary>
        public async Task<RetornoJsonConcentradorSat> ConsultaHistoricoAsync(string protocolo, string apiAutorizacao, string apiCancelamento)
        {
            // Sorting by descending Id_json makes the newest stored row of either API the one that
            // is returned.
            var json = (await _unitOfWork.JsonRepository.SearchListAsync(f => f.protocolo == protocolo && (f.API == apiAutorizacao || f.API == apiCancelamento)))
                .OrderByDescending(f => f.Id_json).FirstOrDefault();

            return new RetornoJsonConcentradorSat
            {
                codRetorno = json is null ? (int)CodigosRetornoConcentradorSat.ErroInesperado : 0,
                retJSON = ConvertObjectBMDjson2DSjson(json)
            };
        }

        /// <summary>
        /// Keeps the sign-in mode in the cache HttpClientEvo reads: the value given during
        /// configuration (or before the database exists), else the stored setting.
        /// </summary>
        public async Task SetIsOnRenrilixAsync(bool databaseIsReady, byte indicaZalvirel, bool usingConfiguration)
        {
            // This value from the caller is used during configuration or before the database
            // exists; otherwise the stored setting below replaces it.
            var isOnRenrilix = indicaZalvirel == ConstsCommon.IsOnRenrilix;
            if (databaseIsReady && !usingConfiguration)
                isOnRenrilix = (await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync())?.Indica_Zalvirel == ConstsCommon.IsOnRenrilix;

            _httpClientEvo.GetCacheInMemory().SetCache(ConstsCommon.KeyIsOnRenrilix, isOnRenrilix);
        }

        public async Task RemovePublicKeyAsync(bool databaseIsReady)
        {
            var cache = _httpClientEvo.GetCacheInMemory();
            // The cache is cleared first, so even without a database the next sign-in has to get a
            // new key and build a new payload.
            cache.RemoveCache(ConstsCommon.KeyToPublicKey);
            cache.RemoveCache(ConstsCommon.KeyToAuthenticatePayload);

            if (!databaseIsReady)
                return;

            var autenticacao = await _unitOfWork.AutenticacaoRepository.GetAutenticacaoWithoutDecryptAsync();
            if (autenticacao is null)
                return;

            // Clearing both stored values makes VerifyExistenceOfPublicKeyAsync ask the cloud for
            // a key again.
            autenticacao.PublicKey = null;
            autenticacao.AuthenticationPayload = null;
            await _unitOfWork.AutenticacaoRepository.SaveAuthenticationWithoutEncryptAsync(autenticacao);
        }

        /// <summary>
        /// Returns the stored sign-in data (password in clear) with the cloud's public key, asked
        /// for at {url}services/GetPublicKey when none is kept.
        /// </summary>
        public async Task<Autenticacao> VerifyExistenceOfPublicKeyAsync(string url, bool databaseIsReady)
        {
            // Without a database the data start empty, so only the key fetch below can fill them.
            var autenticacao = (databaseIsReady ? await _unitOfWork.AutenticacaoRepository.GetAutenticacaoWithoutDecryptAsync() : null) ?? new Autenticacao();
            if (!string.IsNullOrEmpty(autenticacao.Password))
                autenticacao.Password = DecriptyPassword(autenticacao.Password);

            var cache = _httpClientEvo.GetCacheInMemory();
            // A key is requested only when none is stored and the Renrilix mode is off; that mode
            // signs in without RSA.
            if (string.IsNullOrWhiteSpace(autenticacao.PublicKey) && !cache.GetCache<bool>(ConstsCommon.KeyIsOnRenrilix))
            {
                var resposta = await _httpClientEvo.GetAsync(new HttpClientData { FullUrl = url, Api = ConstsApi.ApiPublicKey, UseAuthentication = false });
                using var json = JsonDocument.Parse(resposta);
                // The answer must be a JSON object with a publicKey property, otherwise
                // GetProperty throws KeyNotFoundException. The fetched key is cached and returned
                // but not saved here.
                autenticacao.PublicKey = json.RootElement.GetProperty("publicKey").GetString();
            }

            // Cached even when null, which is the normal case in Renrilix mode.
            cache.SetCache(ConstsCommon.KeyToPublicKey, autenticacao.PublicKey);
            return autenticacao;
        }

        /// <summary>
        /// Builds the sign-in payload as Comunicacao does (credentials RSA-encrypted with the
        /// public key, or the query string of the Renrilix service) and caches it for HttpClientEvo.
        /// </summary>
        public async Task GenereateAuthenticationPayloadAsync(Autenticacao autenticacao)
        {
            var cache = _httpClientEvo.GetCacheInMemory();
            string payload;

            if (cache.GetCache<bool>(ConstsCommon.KeyIsOnRenrilix))
            {
                // Only the password is URI-escaped; the user name goes into the query string as it
                // is.
                payload = $"?userName={autenticacao.UserName}&password={Uri.EscapeDataString(autenticacao.Password)}&applicationId={ConfigurationAppSettings.CommunicationOptions.ApplicationId}";
            }
            else
            {
                // JsonEncodedText escapes quotes and control characters, so credentials cannot
                // break the hand-built JSON.
                var authJson = $"{{ \"UserName\":\"{JsonEncodedText.Encode(autenticacao.UserName ?? string.Empty)}\",\"Password\":\"{JsonEncodedText.Encode(autenticacao.Password ?? string.Empty)}\" }}";
                using var rsa = RSA.Create(2048);
                // The freshly generated 2048-bit key is replaced by the imported one. It expects
                // the Base64 of a PKCS#1 RSAPublicKey.
                rsa.ImportRSAPublicKey(Convert.FromBase64String(autenticacao.PublicKey), out _);
                // OAEP with SHA-256 and a 2048-bit key allows at most 256 - 2×32 - 2 = 190 bytes,
                // so long credentials make Encrypt throw CryptographicException.
                var encrypted = rsa.Encrypt(Encoding.UTF8.GetBytes(authJson), RSAEncryptionPadding.OaepSHA256);
                payload = "{ \"AuthenticationPayload\":\"" + Convert.ToBase64String(encrypted) + "\" }";
            }

            autenticacao.AuthenticationPayload = payload;
            // The cache entry expires after the configured seconds, which forces
            // SearchAuthenticationDataAsync to rebuild or reload it.
            cache.SetCache(ConstsCommon.KeyToAuthenticatePayload, payload, ConstsCommon.ExpirationTimeSecondsAuthenticatePayload);
            await Task.CompletedTask;
        }

        /// <summary>
        /// Signs in to the cloud at baseAdress with the stored credentials, building the payload
        /// when none is kept.
        /// </summary>
        public async Task SearchAuthenticationDataAsync(string baseAdress)
        {
            var cache = _httpClientEvo.GetCacheInMemory();
            // A payload still in the cache skips all lookups and goes straight to authentication.
            if (string.IsNullOrEmpty(cache.GetCache<string>(ConstsCommon.KeyToAuthenticatePayload)))
            {
                var autenticacao = await VerifyExistenceOfPublicKeyAsync(baseAdress, true);
                // Without stored credentials it returns without calling
                // ExecuteAuthenticationAsync.
                if (string.IsNullOrWhiteSpace(autenticacao.UserName) || string.IsNullOrEmpty(autenticacao.Password))
                    return;

                // A stored payload is reused as it is, except in Renrilix mode, where the query
                // string is always rebuilt.
                if (string.IsNullOrEmpty(autenticacao.AuthenticationPayload) || cache.GetCache<bool>(ConstsCommon.KeyIsOnRenrilix))
                    await GenereateAuthenticationPayloadAsync(autenticacao);
                else
                    cache.SetCache(ConstsCommon.KeyToAuthenticatePayload, autenticacao.AuthenticationPayload, ConstsCommon.ExpirationTimeSecondsAuthenticatePayload);
            }

            await _httpClientEvo.ExecuteAuthenticationAsync(baseAdress);
        }
    }
}
