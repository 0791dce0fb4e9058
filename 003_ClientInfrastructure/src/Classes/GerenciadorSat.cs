/*
 * Sends SAT operations (sales, cancellations, status and session queries, JSON lookups) as HTTP
 * POSTs to a shared, database-backed list of concentrator hosts, and turns their JSON replies into
 * return objects. Request methods first load or refresh the static host list under a semaphore,
 * pick a host by its error state, post, deserialize, decompress zipped fields and mark the host
 * with RegistraErro or RemoveError. When no host answers, the standard and SAT paths build a
 * fallback message with a Services.Sat instance, so callers still get a return value. Sales and
 * cancellations also store request data, update the host's serial number and write the SAT result
 * back into the JSON record. The static lookup methods read the list published by
 * GetListHostSATAsync, so a request or GetListSatAsync must run before them.
 */
using System.Text;
using Client.Common.External.Model;
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Repositories;
using Client.Infrastructure.Services;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using MidaZa.Domain.Models.RequestPayload.Cancelamento;
using MidaZa.Domain.Models.RequestPayload.Consulta;
using static Client.Infrastructure.Services.UtilCommon;

namespace Client.Infrastructure.Classes
{
    /// <summary>
    /// Instances only hold the unit of work and logger; the host list, its build time and the lock
    /// are static, so every instance shares them and each host's error state.
    /// </summary>
    public class GerenciadorSat(IUnitOfWork unitOfWork, ILoggerAdapter loggerAdapter)
    {
        /// <summary>
        /// One permit: only one caller at a time may build or rebuild the host list in
        /// GetListHostSATAsync.
        /// </summary>
        private static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Working list built and edited by ReconfiguraListaHostSATAsync; its reference is then
        /// published to oListHostSAT.
        /// </summary>
        private static ConcurrentList<HostSat> _oListHostSAT;
        /// <summary>
        /// Local time of the last list build, compared against the configuration's
        /// ultimaAlteracaoHostSAT to decide whether to rebuild.
        /// </summary>
        private static DateTime dtMontagemListaHostSAT = new();
        /// <summary>
        /// Reference read by the public static lookups and the request loops; it is null until
        /// GetListHostSATAsync has run once, and afterwards points to the same object as
        /// _oListHostSAT.
        /// </summary>
        private static ConcurrentList<HostSat> oListHostSAT;
        private readonly ILoggerAdapter _logger = loggerAdapter;
        private readonly IUnitOfWork _unitOfWork = unitOfWork;

        /// <summary>
        /// Merges one database row into the working list by Id. An unknown Id adds a new HostSat. A
        /// known one gets the row's priority and stabilization time, and its serial only when the
        /// row's serial is non-blank, so a blank column does not wipe a serial already held. The
        /// URL of an existing entry is left as it is.
        /// </summary>
        private static void AtualizaHostNaFila(VALNENEX.HostComunicacaoSat hosts)
        {
            HostSat hostsEncontrado = null;

            foreach (var h in _oListHostSAT)
            {
                if (h.Id == hosts.ID_hostComunicacaoSAT)
                {
                    hostsEncontrado = h;
                    break;
                }
            }

            if (hostsEncontrado == null)
            {
                hostsEncontrado = new HostSat(hosts.ID_hostComunicacaoSAT, hosts.url, hosts.nroSerieSAT, hosts.prioridade, hosts.tempoEstabilizacao);
                _oListHostSAT.Add(hostsEncontrado);
            }
            else
            {
                hostsEncontrado.Prioridade = hosts.prioridade;
                hostsEncontrado.TempoEstabilizacao = hosts.tempoEstabilizacao;
                if (!string.IsNullOrWhiteSpace(hosts.nroSerieSAT)) { hostsEncontrado.sNroSerie = hosts.nroSerieSAT; }
            }
        }

        /// <summary>
        /// True only when the last-period check is on and the host reports no error in its last
        /// period; with the check off it always returns false, leaving GetSATDisponivel to use its
        /// OcorreuErro branch.
        /// </summary>
        private static bool CheckHostWithoutLastPeriodError(bool usesLastPeriodError, HostSat hostSat)
        {
            if (!usesLastPeriodError)
            {
                return false;
            }

            bool ocorreuErro = hostSat.OcorreuErroUltimoPeriodo();

            if (ocorreuErro)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Removes at most one host per call: the first list entry whose Id is absent from the
        /// database rows. Returning right after Remove stops the foreach from going on over the
        /// changed list; the caller repeats until this returns false.
        /// </summary>
        private static bool ChecksIfHostShouldBeRemoved(IList<VALNENEX.HostComunicacaoSat> oListHostComunicacaoSAT)
        {
            foreach (HostSat hostSat in _oListHostSAT)
            {
                VALNENEX.HostComunicacaoSat hostComunicacaoSatFinded = null;
                foreach (VALNENEX.HostComunicacaoSat hostComunicacaoSat in oListHostComunicacaoSAT)
                {
                    if (hostSat.Id == hostComunicacaoSat.ID_hostComunicacaoSAT)
                    {
                        hostComunicacaoSatFinded = hostComunicacaoSat;
                        break;
                    }
                }
                if (hostComunicacaoSatFinded is null)
                {
                    _oListHostSAT.Remove(hostSat);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the code from either reply type, left-padded with zeros to five digits, e.g.
        /// "6098" becomes "06098". The flag is true for a RetornoPadrao, which makes
        /// RetornoHabilitaContingenciaAsync skip it. Any other object, null included, yields an
        /// empty code.
        /// </summary>
        private static (bool nfce, string codigo) DefineCodigoErro(object ret)
        {
            if (ret is RetornoSat retornoSAT)
            {
                return (false, retornoSAT.EEEEE.PadLeft(5, '0'));
            }

            if (ret is RetornoPadrao retornoPadrao)
            {
                return (true, retornoPadrao.cStat.PadLeft(5, '0'));
            }

            return (false, "");
        }

        /// <summary>
        /// Serial number reported by either reply type; null for anything else, including null,
        /// which AtualizaNroSerieSATAsync treats as nothing to update.
        /// </summary>
        private static string DefineSerieSat(object oRetorno)
        {
            if (oRetorno is RetornoSat retorno)
            {
                return retorno.NSERIE;
            }

            if (oRetorno is RetornoPadrao retPadrao)
            {
                return retPadrao.nSerieSAT;
            }

            return null;
        }

        /// <summary>
        /// An explicit positive timeout wins; otherwise the configured tempoTimeOutSAT if positive;
        /// otherwise 30 seconds. E.g. the JSON path passes 5 and gets 5, while the standard path
        /// passes 0 and, with tempoTimeOutSAT null, gets 30.
        /// </summary>
        private static int DefineTimeOut(VALNENEX.Configuracoes config, int timeOut)
        {
            if (timeOut > 0)
            {
                return timeOut;
            }

            if (!config.tempoTimeOutSAT.HasValue || config.tempoTimeOutSAT <= 0)
            {
                return 30;
            }

            return config.tempoTimeOutSAT.Value;
        }

        /// <summary>
        /// Replaces the zipped retornoSAT and xmlSAT text with the DecodeToZIP result in place and
        /// returns the same instance; nothing changes when retJSON is null.
        /// </summary>
        private static RetornoJsonConcentradorSat DescompactaCamposRetornoPadraoConcentradorSAT(RetornoJsonConcentradorSat oRetorno)
        {
            if (oRetorno.retJSON is not null)
            {
                oRetorno.retJSON.retornoSAT = oRetorno.retJSON.retornoSAT.DecodeToZIP();
                oRetorno.retJSON.xmlSAT = oRetorno.retJSON.xmlSAT.DecodeToZIP();
            }

            return oRetorno;
        }

        /// <summary>
        /// Same in-place decoding for the standard reply: the JSON record's two fields and the
        /// standard return's Arquivo_XML, each block only when present.
        /// </summary>
        private static RetornoPadraoConcentradorSat DescompactaCamposRetornoPadraoConcentradorSAT(RetornoPadraoConcentradorSat oRetorno)
        {
            if (oRetorno.oJSON is not null)
            {
                oRetorno.oJSON.retornoSAT = oRetorno.oJSON.retornoSAT.DecodeToZIP();
                oRetorno.oJSON.xmlSAT = oRetorno.oJSON.xmlSAT.DecodeToZIP();
            }
            if (oRetorno.ret_padrao is not null)
            {
                oRetorno.ret_padrao.Arquivo_XML = oRetorno.ret_padrao.Arquivo_XML.DecodeToZIP();
            }

            return oRetorno;
        }

        /// <summary>
        /// Only sales and cancel-last-sale replies are stored in RequisicaoSat; these records are
        /// what ConsultarNumeroSessaoAsync later reads to find the SAT that handled a session.
        /// </summary>
        private static bool DeveSalvarInformacoesRetorno(MetodosSatDisponiveis metodoSAT)
        {
            switch (metodoSAT)
            {
                case MetodosSatDisponiveis.EnviarDadosVenda:
                    return true;

                case MetodosSatDisponiveis.CancelarUltimaVenda:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Rebuilds the working list from the database: merges every row, drops entries whose Id no
        /// longer has a row, sorts with HostSat's own ordering and records the build time.
        /// </summary>
        private static async Task ReconfiguraListaHostSATAsync(IUnitOfWork unitOfWork)
        {
            IList<VALNENEX.HostComunicacaoSat> oListHostComunicacaoSAT = await unitOfWork.HostComunicacaoSatRepository
                .GetHostComunicacaoSatAsync();

            foreach (VALNENEX.HostComunicacaoSat hostComunicacaoSat in oListHostComunicacaoSAT)
            {
                AtualizaHostNaFila(hostComunicacaoSat);
            }

            // After merging, the list holds every database Id plus stale ones, so it can only be
            // larger; each pass removes the stale entries until the counts match.
            while (_oListHostSAT.Count != oListHostComunicacaoSAT.Count)
            {
                RemoveItemsQueNaoConstamNaLista(oListHostComunicacaoSAT);
            }

            // The sort order decides which host GetSATDisponivel, GetSAT with bPrimeiro and the
            // retry loops try first.
            _oListHostSAT.Sort();

            // Stamped after the rebuild, so it is not earlier than an ultimaAlteracaoHostSAT
            // written just before by GetListHostSATAsync.
            dtMontagemListaHostSAT = DateTime.Now;
        }

        private static void RemoveItemsQueNaoConstamNaLista(IList<VALNENEX.HostComunicacaoSat> oListHostComunicacaoSAT)
        {
            while (ChecksIfHostShouldBeRemoved(oListHostComunicacaoSAT)) { }
        }

        /// <summary>
        /// Sets the host's error state from the final standard reply. Null or a missing ret_padrao
        /// records an error, one of the five listed cStat values clears it, and any other cStat
        /// records one. The caller has already nulled failed replies, so those count as errors
        /// here.
        /// </summary>
        private static void ValidateRetornoPadrao(RetornoPadraoConcentradorSat ret_concentrador_padrao, HostSat oHostSAT)
        {
            if (ret_concentrador_padrao is null)
            {
                oHostSAT.RegistraErro();
                return;
            }

            if (ret_concentrador_padrao.ret_padrao is null)
            {
                oHostSAT.RegistraErro();
                return;
            }

            if (
                ret_concentrador_padrao.ret_padrao.cStat == "06000" ||
                ret_concentrador_padrao.ret_padrao.cStat == "06005" ||
                ret_concentrador_padrao.ret_padrao.cStat == "07000" ||
                ret_concentrador_padrao.ret_padrao.cStat == "07010" ||
                ret_concentrador_padrao.ret_padrao.cStat == "09000"
            )
            {
                oHostSAT.RemoveError();
                return;
            }

            oHostSAT.RegistraErro();
        }

        /// <summary>
        /// A null reply or a missing Ret_Sat records an error for any method, but only the two
        /// status queries change the state from the code: 08000 or 10000 clears the error, and
        /// anything else records one. For other methods a reply leaves the host as it was.
        /// </summary>
        private static void ValidateRetornoSat(RetornoSatConcentradorSat ret_concentrador_SAT, MetodosSatDisponiveis metodoSAT, HostSat oHostSAT)
        {
            if (ret_concentrador_SAT is null)
            {
                oHostSAT.RegistraErro();
                return;
            }

            if (ret_concentrador_SAT.Ret_Sat is null)
            {
                oHostSAT.RegistraErro();
                return;
            }

            if (metodoSAT is not (MetodosSatDisponiveis.ConsultarStatusOperacional or MetodosSatDisponiveis.ConsultarStatus))
            {
                return;
            }

            if (ret_concentrador_SAT.Ret_Sat.EEEEE == "08000" || ret_concentrador_SAT.Ret_Sat.EEEEE == "10000")
            {
                oHostSAT.RemoveError();
            }
            else
            {
                oHostSAT.RegistraErro();
            }
        }

        /// <summary>
        /// Copies a new serial from the reply onto the host and persists it; blank or unchanged
        /// serials are skipped. A database failure is only logged, so the in-memory host keeps the
        /// new serial even if the row does not.
        /// </summary>
        private async Task AtualizaNroSerieSATAsync(HostSat oHostSAT, object oRetorno)
        {
            string sNroSerie = DefineSerieSat(oRetorno);

            if (string.IsNullOrWhiteSpace(sNroSerie))
            {
                return;
            }

            if (oHostSAT.sNroSerie == sNroSerie)
            {
                return;
            }

            oHostSAT.sNroSerie = sNroSerie;

            try
            {
                await _unitOfWork.HostComunicacaoSatRepository.UpdateNroSerieSATAsync(oHostSAT.Id, oHostSAT.sNroSerie);
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Erro ao atualizar nro de série do SAT");
            }
        }

        /// <summary>
        /// Ensures the standard path returns a reply: without one it loads a Services.Sat and wraps
        /// its communication-failure message in a reply with codRetorno 1.
        /// </summary>
        private async Task<RetornoPadraoConcentradorSat> CheckRetornoIsNullAsync(RetornoPadraoConcentradorSat ret_concentrador_padrao)
        {
            if (ret_concentrador_padrao is not null)
            {
                return ret_concentrador_padrao;
            }

            //caso nao binde com hostsat, inicializa uma nova instancia do SAT para recuperar o retorno padrao da dll
            var oSAT = new Services.Sat(_unitOfWork, _logger, "RetornoPadraoConcentradorSat");
            await oSAT.Carrega_DLLAsync("RetornoPadraoConcentradorSat");

            return new RetornoPadraoConcentradorSat
            {
                ret_padrao = oSAT.RetornaMensagemComunicacaoPadrao("Não foi possível estabelecer comunicação com os host's do SAT"),
                codRetorno = 1
            };
        }

        /// <summary>
        /// Builds the list on first use; later calls rebuild only when the configuration's
        /// ultimaAlteracaoHostSAT is newer than the last build. Example: the list was built at
        /// 10:00 and the configuration is stamped 10:05. The stamp is rewritten to now (about
        /// 10:06), the list is rebuilt, and dtMontagemListaHostSAT ends no earlier than the new
        /// stamp. The next call then skips the rebuild until the stamp changes again.
        /// </summary>
        private async Task GetListHostSATAsync(IUnitOfWork unitOfWork)
        {
            await _semaphore.WaitAsync();

            try
            {
                if (_oListHostSAT == null)
                {
                    _oListHostSAT = new ConcurrentList<HostSat>();
                    await ReconfiguraListaHostSATAsync(unitOfWork);
                }
                else
                {
                    //verifica se houve alteração na lista de sat
                    VALNENEX.Configuracoes oConfig = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();
                    if (dtMontagemListaHostSAT < oConfig.ultimaAlteracaoHostSAT)
                    {
                        oConfig.ultimaAlteracaoHostSAT = DateTime.Now;
                        await _unitOfWork.ConfiguracaoRepository.UpdateConfiguracoesInDatabaseAndCacheAsync(oConfig);

                        await ReconfiguraListaHostSATAsync(unitOfWork);
                    }
                }

                // On the first build, readers see null rather than a list still being filled;
                // later rebuilds edit the same object in place.
                oListHostSAT = _oListHostSAT;
            }
            finally
            {
                // Released in finally so a database failure during the build does not leave the
                // lock held for all later callers.
                _semaphore.Release();
            }
        }

        /// <summary>
        /// The HTTP part never throws: any failure in the try, including a non-success status
        /// through EnsureSuccessStatusCode or a timeout, is logged and returned as bSucesso false
        /// with the exception. Only the configuration read sits outside the try.
        /// </summary>
        private async Task<DadosRetornoRequisicaoSat> PostAsync(string endereco, string dadosEnvio, int timeOut = 0)
        {
            DadosRetornoRequisicaoSat dadosRetornoRequisicao = new DadosRetornoRequisicaoSat();
            VALNENEX.Configuracoes config = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesAsync();
            
            try
            {
                // A new client per call, with the configured response buffer limit and the
                // per-call timeout from DefineTimeOut.
                var oHttp = new HttpClient()
                {
                    MaxResponseContentBufferSize = config.tamanhopacote
                };

                int timeOutGet = DefineTimeOut(config, timeOut);

                oHttp.Timeout = TimeSpan.FromSeconds(timeOutGet);

                HttpContent content = null;

                // An empty body posts no content and no user-agent header; otherwise the body is
                // sent as UTF-8 JSON.
                if (dadosEnvio.Length > 0)
                {
                    oHttp.DefaultRequestHeaders.Add("user-agent", "Mozilla/5.0 (compatible; MSIE 10.0; Windows NT 6.2; WOW64; Trident/6.0)");
                    content = new StringContent(dadosEnvio, Encoding.UTF8, "application/json");
                }

                HttpResponseMessage response = await oHttp.PostAsync(endereco, content);

                response.EnsureSuccessStatusCode();

                dadosRetornoRequisicao.sRetorno = await response.Content.ReadAsStringAsync();

                dadosRetornoRequisicao.bSucesso = true;
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Erro inesperado");
                dadosRetornoRequisicao.ex = ex;
                dadosRetornoRequisicao.bSucesso = false;
            }
            
            return dadosRetornoRequisicao;
        }

        /// <summary>
        /// Synchronous lookup that does not load the list itself, so oListHostSAT must already be
        /// filled. A given host is asked once. Otherwise, hosts free of last-period errors are
        /// asked first, then every host in list order, and the first non-null reply's retJSON is
        /// returned; the result is null when all fail.
        /// </summary>
        private Json RequisitaRetornoJSON(MetodosSatDisponiveis metodoSAT, string sConteudo, HostSat oHostSAT = null)
        {
            RetornoJsonConcentradorSat ret_concentrador_json = null;

            if (oHostSAT != null)
            {
                ret_concentrador_json = RequisitaRetornoJSONExec(oHostSAT, metodoSAT, sConteudo);
            }
            else
            {
                // Hosts already tried are put on the exclusion list, so each host is asked at most
                // once here.
                List<long> listIdUtilizado = [];
                while ((oHostSAT = GetSATDisponivel(listIdUtilizado, true)) != null)
                {
                    listIdUtilizado.Add(oHostSAT.Id);
                    ret_concentrador_json = RequisitaRetornoJSONExec(oHostSAT, metodoSAT, sConteudo);

                    if (ret_concentrador_json is not null)
                    {
                        break;
                    }
                }

                #region EXECUTA RETRY SE OCORREU ERRO

                // The second pass ignores error state and the exclusion list, so hosts already
                // tried in the first pass are asked again.
                if (ret_concentrador_json == null)
                {
                    foreach (var sat in oListHostSAT)
                    {
                        oHostSAT = sat;
                        ret_concentrador_json = RequisitaRetornoJSONExec(oHostSAT, metodoSAT, sConteudo);

                        if (ret_concentrador_json is not null)
                        {
                            break;
                        }
                    }
                }

                #endregion EXECUTA RETRY SE OCORREU ERRO
            }

            return ret_concentrador_json?.retJSON;
        }

        /// <summary>
        /// Posts with a fixed 5-second timeout and blocks on the task. A failed post, or a reply
        /// without retJSON or with codRetorno other than 0, gives null. ConsultarJSON calls are
        /// neither logged nor counted as host errors, so lookups do not change which host the other
        /// paths pick.
        /// </summary>
        private RetornoJsonConcentradorSat RequisitaRetornoJSONExec(HostSat oHostSAT, MetodosSatDisponiveis metodoSAT, string sConteudo)
        {
            string sURL = oHostSAT.GetURLMetodo(metodoSAT);

            var dadosRetornoRequisicao = PostAsync(sURL, sConteudo, 5);
            
            dadosRetornoRequisicao.Wait();

            var result = dadosRetornoRequisicao.Result;            
            string sMsg = "";

            try
            {
                // The request result is serialized for the log; if that throws, the exception text
                // is logged instead.
                sMsg = result == null ? "" : JsonSerializerHelper.Serialize(result);
            }
            catch { sMsg = result.ex.ToString(); }

            if (metodoSAT != MetodosSatDisponiveis.ConsultarJSON)
            {
                _logger.LogAsInformation($"Requisição SAT nroSerie [{oHostSAT.sNroSerie}] URL [{sURL}] Conteudo [{sMsg}]");
            }

            if (result == null || !result.bSucesso)
            {
                if (metodoSAT != MetodosSatDisponiveis.ConsultarJSON)
                {
                    oHostSAT.RegistraErro();
                }
                return null;
            }
            var retorno = JsonSerializerHelper.Deserialize<RetornoJsonConcentradorSat>(result.sRetorno);

            if (retorno?.retJSON is null || retorno?.codRetorno != 0)
            {
                if (metodoSAT != MetodosSatDisponiveis.ConsultarJSON)
                {
                    oHostSAT.RegistraErro();
                }
                return null;
            }

            retorno = DescompactaCamposRetornoPadraoConcentradorSAT(retorno);

            return retorno;
        }

        /// <summary>
        /// Asks one host only: the given one, else the first host without last-period errors, else
        /// the first host in the list. CheckRetornoIsNullAsync turns a missing reply into a
        /// fallback one. The finally block updates the serial and, for sales and cancellations,
        /// stores the request, including when the reply is the fallback.
        /// </summary>
        private async Task<RetornoPadraoConcentradorSat> RequisitaRetornoPadraoAsync(MetodosSatDisponiveis metodoSAT, string sConteudo, HostSat oHostSAT = null)
        {
            RetornoPadraoConcentradorSat ret_concentrador_padrao = null;
            await GetListHostSATAsync(_unitOfWork);

            try
            {
                if (oHostSAT != null)
                {
                    ret_concentrador_padrao = await RequisitaRetornoPadraoExecAsync(oHostSAT, metodoSAT, sConteudo);
                    ret_concentrador_padrao = await CheckRetornoIsNullAsync(ret_concentrador_padrao);
                    return ret_concentrador_padrao;
                }
                else
                {
                    // The while body always returns, so it runs at most once and works as an if.
                    while ((oHostSAT = GetSATDisponivel([])) != null)
                    {
                        ret_concentrador_padrao = await RequisitaRetornoPadraoExecAsync(oHostSAT, metodoSAT, sConteudo);
                        ret_concentrador_padrao = await CheckRetornoIsNullAsync(ret_concentrador_padrao);
                        return ret_concentrador_padrao;
                    }

                    // With no host free of errors, the first host in sorted order is used anyway.
                    oHostSAT = oListHostSAT.FirstOrDefault();
                    ret_concentrador_padrao = await RequisitaRetornoPadraoExecAsync(oHostSAT, metodoSAT, sConteudo);
                    ret_concentrador_padrao = await CheckRetornoIsNullAsync(ret_concentrador_padrao);
                    return ret_concentrador_padrao;
                }
            }
            finally
            {
                await AtualizaNroSerieSATAsync(oHostSAT, ret_concentrador_padrao?.ret_padrao);
                await SalvarInformacoesRetornoAsync(metodoSAT, ret_concentrador_padrao?.ret_padrao);
            }


        }

        /// <summary>
        /// Posts with the configured timeout, and a failed post returns null after recording a host
        /// error. An empty body becomes an empty reply object. A non-zero codRetorno records an
        /// error and turns the reply into null, while a success has its zipped fields decoded.
        /// ValidateRetornoPadrao then sets the host's final error state.
        /// </summary>
        private async Task<RetornoPadraoConcentradorSat> RequisitaRetornoPadraoExecAsync(HostSat oHostSAT, MetodosSatDisponiveis metodoSAT, string sConteudo)
        {
            string sURL = oHostSAT.GetURLMetodo(metodoSAT);
            
            var dadosRetornoRequisicao = PostAsync(sURL, sConteudo);
            
            dadosRetornoRequisicao.Wait();

            var result = dadosRetornoRequisicao.Result;

            string serieSat = " SAT nroSerie[" + oHostSAT.sNroSerie + "]";

            string msgRetornoPadrao;
            
            if (result.bSucesso)
            {
                msgRetornoPadrao = result.sRetorno;
            }
            else
            {
                _logger.LogAsInformation($"Exception na requisição URL{serieSat} Conteudo [{sConteudo}] - Exception [{result.ex}]");
                oHostSAT.RegistraErro();
                return null;
            }

            RetornoPadraoConcentradorSat ret_concentrador_padrao;

            if (!string.IsNullOrEmpty(msgRetornoPadrao))
            {
                ret_concentrador_padrao = JsonSerializerHelper.Deserialize<RetornoPadraoConcentradorSat>(msgRetornoPadrao);
            }
            else
            {
                ret_concentrador_padrao = new RetornoPadraoConcentradorSat();
            }

            string msgSucessFail = "";

            // The value passed is a RetornoPadrao or null, for which
            // RetornoHabilitaContingenciaAsync returns false, so here only codRetorno decides
            // failure.
            bool nfceHabilitaContigencia = await RetornoHabilitaContingenciaAsync(ret_concentrador_padrao.ret_padrao);
            if (ret_concentrador_padrao.codRetorno != 0 || nfceHabilitaContigencia)
            {
                msgSucessFail = "Erro na requisição";
                oHostSAT.RegistraErro();
            }
            else
            {
                ret_concentrador_padrao = DescompactaCamposRetornoPadraoConcentradorSAT(ret_concentrador_padrao);
            }
            _logger.LogAsInformation($"{msgSucessFail}{serieSat} URL [{sURL}] Conteudo [{sConteudo}] - retorno [{ret_concentrador_padrao}] Retorno Padréo=[{msgRetornoPadrao}]");
            // The full reply is logged before being discarded, so failed replies stay visible in
            // the log.
            if (!string.IsNullOrWhiteSpace(msgSucessFail))
            {
                ret_concentrador_padrao = null;
            }

            ValidateRetornoPadrao(ret_concentrador_padrao, oHostSAT);

            return ret_concentrador_padrao;
        }

        /// <summary>
        /// Loads the list, then tries the given host, or hosts chosen by GetSATDisponivel followed
        /// by every host in list order; the first non-null reply wins. If all fail, a Services.Sat
        /// fallback message naming the host count is returned. On success, the serial of the host
        /// that answered is updated.
        /// </summary>
        private async Task<RetornoSat> RequisitaRetornoSATAsync(MetodosSatDisponiveis metodoSAT, string sConteudo, HostSat oHostSAT = null)
        {
            RetornoSatConcentradorSat ret_concentrador_SAT = null;
            await GetListHostSATAsync(_unitOfWork);

            if (oHostSAT != null)
            {
                ret_concentrador_SAT = await RequisitaRetornoSATExecAsync(oHostSAT, metodoSAT, sConteudo);
            }
            else
            {
                // No exclusion list is kept here. The loop moves on only if the host that just
                // failed, which the Exec method marked with RegistraErro, is then reported by
                // OcorreuErroUltimoPeriodo; otherwise the same host is chosen again.
                while ((oHostSAT = GetSATDisponivel([])) != null)
                {
                    ret_concentrador_SAT = await RequisitaRetornoSATExecAsync(oHostSAT, metodoSAT, sConteudo);

                    if (ret_concentrador_SAT is not null)
                    {
                        break;
                    }
                }

                #region EXECUTA RETRY SE OCORREU ERRO

                if (ret_concentrador_SAT == null)
                {
                    foreach (var sat in oListHostSAT)
                    {
                        oHostSAT = sat;
                        ret_concentrador_SAT = await RequisitaRetornoSATExecAsync(oHostSAT, metodoSAT, sConteudo);

                        if (ret_concentrador_SAT is not null)
                        {
                            break;
                        }
                    }
                }

                #endregion EXECUTA RETRY SE OCORREU ERRO
            }

            if (ret_concentrador_SAT == null)
            {
                var sat = new Services.Sat(_unitOfWork, _logger, "RequisitaRetornoSAT");
                await sat.Carrega_DLLAsync("RequisitaRetornoSAT");
                return sat.RetornaMensagemComunicacaoSAT($"Erro de comunicação com o(s) {oListHostSAT.Count} SAT(s)");
            }
            
            // oHostSAT is the host whose reply ended the search, since every loop breaks right
            // after a success.
            await AtualizaNroSerieSATAsync(oHostSAT, ret_concentrador_SAT.Ret_Sat);

            return ret_concentrador_SAT.Ret_Sat;
        }

        /// <summary>
        /// Uses a fixed 30-second timeout. Unlike the standard path, the reply's own EEEEE code can
        /// fail the request. When its last three digits map to an ErrosSat entry that allows
        /// contingency, or to no entry, the host is marked and null is returned, so the caller's
        /// loop tries another SAT.
        /// </summary>
        private async Task<RetornoSatConcentradorSat> RequisitaRetornoSATExecAsync(HostSat oHostSAT, MetodosSatDisponiveis metodoSAT, string sConteudo)
        {
            string sURL = oHostSAT.GetURLMetodo(metodoSAT);

            const int timeOut = 30;

            var dadosRetornoRequisicao = PostAsync(sURL, sConteudo, timeOut);
            dadosRetornoRequisicao.Wait();

            var result = dadosRetornoRequisicao.Result;
            
            // Blank content is left out of the log line rather than printed as empty brackets.
            string conteudo = string.IsNullOrWhiteSpace(sConteudo) ? "" : " Conteudo[" + sConteudo + "]";
            string serieSat = " SAT nroSerie [" + oHostSAT.sNroSerie + "]";

            if (!result.bSucesso)
            {
                _logger.LogAsInformation($"Exception na requisição{serieSat} URL [{sURL}]{conteudo} - Exception [{result.ex}]" );
                oHostSAT.RegistraErro();
                return null;
            }

            string msgRetorno = result.sRetorno;

            RetornoSatConcentradorSat ret_concentrador_SAT = JsonSerializerHelper.Deserialize<RetornoSatConcentradorSat>(msgRetorno);

            string msgSucessFail = "";

            bool nfceHabilitaContigencia = await RetornoHabilitaContingenciaAsync(ret_concentrador_SAT.Ret_Sat);
            if (ret_concentrador_SAT.CodRetorno != 0 || nfceHabilitaContigencia)
            {
                msgSucessFail = "Erro na requisição";
                oHostSAT.RegistraErro();
            }
                        
            _logger.LogAsInformation($"{msgSucessFail}{serieSat} URL [{sURL}]{conteudo} - retorno ", ret_concentrador_SAT, false);

            if (!string.IsNullOrWhiteSpace(msgSucessFail))
            {
                ret_concentrador_SAT = null;
            }

            ValidateRetornoSat(ret_concentrador_SAT, metodoSAT, oHostSAT);

            return ret_concentrador_SAT;
        }

        /// <summary>
        /// Parses the last three digits of the padded code, e.g. "06098" gives 98, and looks up
        /// ErrosSat 98. The result is true when that row is missing or allows contingency. Standard
        /// replies, blank codes and codes ending in 000, such as 08000, give false without a
        /// database call.
        /// </summary>
        private async Task<bool> RetornoHabilitaContingenciaAsync(object ret)
        {
            var (nfce, codigo) = DefineCodigoErro(ret);

            if (nfce)
            {
                return false;
            }

            int codigoSACSAT = 0;

            if (!string.IsNullOrWhiteSpace(codigo))
            {
                int.TryParse(codigo.AsSpan(codigo.Length - 3, 3), out codigoSACSAT);
            }

            if (codigoSACSAT == 0)
            {
                return false;
            }

            var oErroSat = await _unitOfWork.ErrosSatRepository.GetBydIdAsync(codigoSACSAT);

            return oErroSat is null || oErroSat.erro_permite_contingencia;
        }

        /// <summary>
        /// Stores the NFe key, time, serial, session and total of sales and cancellations. Any
        /// failure, including a null reply, is only logged, so the request itself is not affected.
        /// </summary>
        private async Task SalvarInformacoesRetornoAsync(MetodosSatDisponiveis metodoSAT, RetornoPadrao oRetorno)
        {
            if (!DeveSalvarInformacoesRetorno(metodoSAT))
            {
                return;
            }

            try
            {
                var retorno = new VALNENEX.RequisicaoSat
                {
                    chaveNFe = string.IsNullOrEmpty(oRetorno.chNFe) ? "" : oRetorno.chNFe,
                    dataHoraRequisicao = DateTime.Now,
                    nroSerieSAT = oRetorno.nSerieSAT,
                    nroSessao = oRetorno.NumeroSessao,
                    valorTotalCFe = oRetorno.ValorTotalCFe
                };

                await _unitOfWork.RequisicaoSatRepository.SalvarAsync(retorno);
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Erro ao salvar dados de retorno");
            }
        }

        /// <summary>
        /// Returns hasError true unless the reply has an oJSON with codRetorno 0; in that case the
        /// record is rebuilt from oJSON, keeps its Id_json, loses its Session and is saved. When
        /// ret_padrao exists, the error text is rebuilt, e.g. "000000|06099||06000||X||" for code
        /// 06099, cStat 06000 and xMotivo X; otherwise the caller's default text is returned.
        /// </summary>
        private async Task<(bool hasError, string retornoSat)> UpdateJsonAfterSatIntegration(RetornoPadraoConcentradorSat ret_concentrador_padrao, VALNENEX.JsonTable jsonIntegration, string retornoSat, string codRetornoErroSat)
        {
            if (ret_concentrador_padrao is null)
            {
                return (true, retornoSat);
            }

            if (ret_concentrador_padrao.ret_padrao is not null)
            {
                retornoSat = string.Concat("000000|", codRetornoErroSat, "||", ret_concentrador_padrao.ret_padrao.cStat, "||", ret_concentrador_padrao.ret_padrao.xMotivo, "||");
            }

            if (ret_concentrador_padrao.oJSON is null)
            {
                return (true, retornoSat);
            }

            if (ret_concentrador_padrao.codRetorno == 0)
            {
                //atualiza o registro no json
                var oJsonResp = ConvertObjectDSjson2BMDjson(ret_concentrador_padrao.oJSON);

                var id_json = jsonIntegration.Id_json;
                // The Id is read before and restored after GetjsonDTO, so the update targets the
                // original row whatever GetjsonDTO sets.
                jsonIntegration = Repositories.JsonRepository.GetjsonDTO(oJsonResp, jsonIntegration);
                jsonIntegration.Id_json = id_json;
                jsonIntegration.Session = null;

                await _unitOfWork.JsonRepository.UpdateJsonTableAsync(jsonIntegration);

                return (false, retornoSat);
            }

            return (true, retornoSat);
        }

        /// <summary>
        /// Returns the first host with the given serial; with bPrimeiro and no match, it returns
        /// the first host in sorted order. A null serial matches only hosts whose serial is null.
        /// It reads oListHostSAT, so the list must have been loaded.
        /// </summary>
        public static HostSat GetSAT(string sNroSerie, bool bPrimeiro = false)
        {
            HostSat hostSATFinded = null;

            foreach (var hostSat in oListHostSAT)
            {
                if (hostSat.sNroSerie == sNroSerie)
                {
                    hostSATFinded = hostSat;
                    break;
                }
            }

            if ((hostSATFinded == null) && bPrimeiro && oListHostSAT.Count > 0)
            {
                hostSATFinded = oListHostSAT[0];
            }

            return hostSATFinded;
        }

        /// <summary>
        /// Walks the sorted list, skipping excluded Ids. With usesLastPeriodError true it returns
        /// the first host without an error in its last period; with false, the first whose
        /// OcorreuErro is false. Returns null when none qualifies.
        /// </summary>
        public static HostSat GetSATDisponivel(List<long> listIdUtilizado, bool usesLastPeriodError = true)
        {
            foreach (HostSat hostSat in oListHostSAT)
            {
                bool bJaFoiReq = listIdUtilizado.Contains(hostSat.Id);

                if (bJaFoiReq)
                {
                    continue;
                }

                if (CheckHostWithoutLastPeriodError(usesLastPeriodError, hostSat))
                {
                    return hostSat;
                }

                if (!usesLastPeriodError && !hostSat.OcorreuErro)
                {
                    return hostSat;
                }
            }

            return null;
        }

        /// <summary>
        /// Calls RemoveError on every host in the published list, so all of them start the next
        /// selection from a cleared state.
        /// </summary>
        public static void RemoveErrorFromSatList()
        {
            foreach (var sat in oListHostSAT)
            {
                sat.RemoveError();
            }
        }

        /// <summary>
        /// The JSON record is sent with the cancel data. On any error result it is marked "E" with
        /// the SAT text. The returned ret_padrao comes from a reply that
        /// RequisitaRetornoPadraoAsync does not return as null.
        /// </summary>
        public async Task<RetornoPadrao> CancelarUltimaVendaAsync(DadosCancelamento dadosCancelamento1, VALNENEX.JsonTable jsonCancelamento, HostSat hostSat)
        {

            var oJson = JsonSerializerHelper.Serialize(new DadosCancelamentoSat
            {
                DadosCancelamento = dadosCancelamento1,
                Json = ConvertObjectBMDjson2DSjson(jsonCancelamento)
            });

            var ret_concentrador_padrao = await RequisitaRetornoPadraoAsync(MetodosSatDisponiveis.CancelarUltimaVenda, oJson, hostSat);

            string retornoSat = "000000|07000|Sem informaéées||";
            var (hasError, retorno) = await UpdateJsonAfterSatIntegration(ret_concentrador_padrao, jsonCancelamento, retornoSat, "07000");

            if (hasError)
            {
                jsonCancelamento.status = "E";
                jsonCancelamento.retornoSAT = retorno;
                await _unitOfWork.JsonRepository.UpdateJsonTableAsync(jsonCancelamento);
            }

            return ret_concentrador_padrao.ret_padrao;
        }

        /// <summary>
        /// Runs the synchronous JSON path, which neither loads the host list nor records host
        /// errors, and converts the reply back to a JsonTable.
        /// </summary>
        public VALNENEX.JsonTable ConsultaJSON(DadosConsulta dadosConsulta, HostSat oHostSAT = null)
        {
            var oJson = JsonSerializerHelper.Serialize(dadosConsulta);
            return ConvertObjectDSjson2BMDjson(RequisitaRetornoJSON(MetodosSatDisponiveis.ConsultarJSON, oJson, oHostSAT));
        }

        /// <summary>
        /// Status query with an empty DadosConsultarStatusSat; a reply updates the host's error
        /// state through ValidateRetornoSat.
        /// </summary>
        public async Task<RetornoSat> ConsultarAsync(HostSat hostSat = null)
        {
            return await RequisitaRetornoSATAsync(MetodosSatDisponiveis.ConsultarStatusOperacional, JsonSerializerHelper.Serialize(new DadosConsultarStatusSat()), hostSat);
        }

        public async Task<RetornoSat> ConsultarNumeroSessaoAsync(int numeroSessao1)
        {
            //consulta o numero de série do SAT que realizou a operação, para que o mesmo SAT consulte o número da Sessão...

            var requisicao = await _unitOfWork.RequisicaoSatRepository.GetByNroSessaoAsync(numeroSessao1.ToString());

            // Stays null when no request was stored for the session. GetSAT is called without
            // bPrimeiro, so a missing or unknown serial leads to the fallback message below rather
            // than to another SAT.
            string sNroSerieSAT = null;

            if (requisicao is not null)
            {
                sNroSerieSAT = requisicao.nroSerieSAT;
            }

            var hostSat = GetSAT(sNroSerieSAT);
            if (hostSat == null)
            {
                var sat = new Services.Sat(_unitOfWork, _logger, "ConsultarNumeroSessao");
                await sat.Carrega_DLLAsync("ConsultarNumeroSessao");
                return sat.RetornaMensagemComunicacaoSAT($"SAT da transação de origem não encontrado, Nro Serie [{sNroSerieSAT}] numeroSessao [{numeroSessao1}]");
            }

            var conteudo = JsonSerializerHelper.Serialize(new DadosConsultarNumeroSessaoSat { NumeroSessao = numeroSessao1 });
            return await RequisitaRetornoSATAsync(MetodosSatDisponiveis.ConsultarNumeroSessao, conteudo, hostSat);
        }

        /// <summary>
        /// Status query with an optional activation code, sent to whichever host the SAT path
        /// selects.
        /// </summary>
        public async Task<RetornoSat> ConsultarStatusAsync(string codigoDeAtivacao1 = null)
        {
            var conteudo = JsonSerializerHelper.Serialize(new DadosConsultarStatusSat { CodigoDeAtivacao = codigoDeAtivacao1 });
            return await RequisitaRetornoSATAsync(MetodosSatDisponiveis.ConsultarStatus, conteudo);
        }

        /// <summary>
        /// Same flow as the cancellation, with default code 06099: failed results mark the record
        /// "E" and store the SAT text.
        /// </summary>
        public async Task<RetornoPadrao> EnviarDadosVendaAsync(DadosNFCe dadosVenda1, VALNENEX.JsonTable jsonVenda, HostSat hostSat)
        {
            var conteudo = JsonSerializerHelper.Serialize(new DadosVendaSat
            {
                DadosVenda = dadosVenda1,
                Json = ConvertObjectBMDjson2DSjson(jsonVenda)
            });

            var ret_concentrador_padrao = await RequisitaRetornoPadraoAsync(MetodosSatDisponiveis.EnviarDadosVenda, conteudo, hostSat);

            string retornoSat = "000000|06099||Sem informaéées||";
            var (hasError, retorno) = await UpdateJsonAfterSatIntegration(ret_concentrador_padrao, jsonVenda, retornoSat, "06099");

            if (hasError)
            {
                jsonVenda.status = "E";
                jsonVenda.retornoSAT = retorno;
                await _unitOfWork.JsonRepository.UpdateJsonTableAsync(jsonVenda);
            }
            return ret_concentrador_padrao?.ret_padrao;
        }

        /// <summary>
        /// Loads the list only when it has never been published; later calls return it without
        /// checking the configuration for changes.
        /// </summary>
        public async Task<ConcurrentList<HostSat>> GetListSatAsync()
        {
            if (oListHostSAT == null)
            {
                await GetListHostSATAsync(_unitOfWork);
            }
            
            return oListHostSAT;
        }

        /// <summary>
        /// End-to-end test through the standard path. It is not one of the methods stored by
        /// SalvarInformacoesRetornoAsync, but the host's serial is still updated from the reply.
        /// </summary>
        public async Task<RetornoPadrao> TesteFimAFimAsync(string dadosVenda1, HostSat oHostSAT, string codigoDeAtivacao1 = null)
        {

            var conteudo = JsonSerializerHelper.Serialize(new DadosTesteFimAFimSat { codigoDeAtivacao = codigoDeAtivacao1, dadosVenda = dadosVenda1 });

            RetornoPadraoConcentradorSat ret_concentrador_padrao = await RequisitaRetornoPadraoAsync(MetodosSatDisponiveis.TesteFimAFim, conteudo, oHostSAT);

            return ret_concentrador_padrao?.ret_padrao;
        }
    }
}
