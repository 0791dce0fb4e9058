/*
 * Runs the NFC-e side operations and the lookups the authorization and query paths share.
 * Cancellation and voiding go through EnviaEventoAsync, which reloads the settings, checks the
 * request, the issuer and the user, gets the communication data, posts to the cloud, and stores
 * and completes the answer. Contingency and incomplete-process entries are marked as sending and
 * saved, then resent, then given their new status and answer and saved again. The lookups read the
 * pending authorizations, the incomplete processes, the stored answers and the SAT JSON, always
 * filtered by this product's id. The members retorno, config, comunicacao and _dadosAutorizacao
 * are shared instance state that each operation overwrites.
 */
using Client.Common;
using Client.Common.Exceptions;
using Client.Common.External;
using Client.Common.External.Model;
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Common.Models.DTO;
using Client.Common.Util;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Interfaces.Services;
using Client.Infrastructure.Services.Core;
using Client.VALNENEX;
using Client.VALNENEX.Domains;
using Client.VALNENEX.Model;
using Microsoft.EntityFrameworkCore;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload.Agendamento;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using MidaZa.Domain.Models.RequestPayload.Cancelamento;
using MidaZa.Domain.Models.RequestPayload.Consulta;
using MidaZa.Domain.Models.RequestPayload.Inutilizacao;

namespace Client.Infrastructure.Services
{
    /// <summary>
    /// The NFC-e operations the callers use beside the authorization (NFCe.cs) and the query
    /// (NFCe.ConsultaGeral.cs): cancellation, voiding, contingency and incomplete-process resends,
    /// the stored notes, and the private helpers those two parts call.
    /// </summary>
    public partial class NFCe : AbstractProduto, IOperacoes, ICancela, IConsulta, IInutiliza, IManifesta, IManifestaXml, IRecebeNF
    {
        /// <summary>
        /// Start time of the current operation. InitAsync and EnviaEventoAsync reset it, it is
        /// passed to the issuer and user checks, and the elapsed-time log is measured from it.
        /// </summary>
        private DateTime dtInicio_Autorizacao = DateTime.Now;

        /// <summary>
        /// Every repository query below filters on this id, so rows that belong to other products
        /// are left out.
        /// </summary>
        private int idProdutoC => (int)TipoProduto.NFCe;

        public NFCe(IUnitOfWork unitOfWork, ILoggerAdapter loggerDelegate) : this(unitOfWork, null, loggerDelegate)
        {
        }

        /// <summary>
        /// Loads the settings and the environment before an operation.
        /// </summary>
        public async Task InitAsync()
        {
            // The start time and the settings are refreshed on every call, and the settings are
            // read from the database, which also updates the cache.
            dtInicio_Autorizacao = DateTime.Now;
            config = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();
            // The environment is looked up only while it is None. DefineEnvironmentAsync leaves it
            // None when it finds no issuer data, so a later InitAsync tries again.
            if (environment == SefazEnvironment.None)
                await DefineEnvironmentAsync();
        }

        public async Task<RetornoPadrao> CancelaAsync(DadosCancelamento dadosCancelamento)
        {
            // The caller's IP and the request are logged before anything else, so refused and
            // failed calls are logged as well.
            _logger.LogAsInformation(IP_Origem(nameof(dadosCancelamento)), dadosCancelamento, false, nameof(CancelaAsync));
            // The note number, series and CNPJ come from the parts of the access key, and the
            // answer is stored against that note.
            return await EnviaEventoAsync(dadosCancelamento, ConstsApi.ApiCancelamentoNfce, TipoProcessamento.Cancelamento,
                UtilCommon.GetnfNumeroByChave(dadosCancelamento.ChNFe), UtilCommon.GetSerieByChave(dadosCancelamento.ChNFe), UtilCommon.GetCNPJByChave(dadosCancelamento.ChNFe));
        }

        public async Task<RetornoPadrao> InutilizaAsync(DadosInutilizacao dadosInutilizacao)
        {
            _logger.LogAsInformation(IP_Origem(nameof(dadosInutilizacao)), dadosInutilizacao, false, nameof(InutilizaAsync));
            // A voiding covers a range of numbers, but its answer is stored against the first
            // number, NNfIni, only.
            return await EnviaEventoAsync(dadosInutilizacao, ConstsApi.ApiInutilizacaoNfce, TipoProcessamento.Inutilizacao,
                dadosInutilizacao.NNfIni.ToString(), dadosInutilizacao.Serie.ToString(), dadosInutilizacao.Cnpj);
        }

        /// <summary>
        /// Validates the issuer, posts the event to the cloud and stores the answer against the note.
        /// </summary>
        private async Task<RetornoPadrao> EnviaEventoAsync(object dados, string api, TipoProcessamento tipoProcessamento, string nNF, string serie, string cnpj)
        {
            dtInicio_Autorizacao = DateTime.Now;
            try
            {
                // The settings are reloaded for each event, so the USUARIOSENHAINVALIDO check in
                // the inner catch sees their current state.
                config = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();
                // The checks run in this order: request data, active issuer, valid user. A refusal
                // raised as RetornoPadraoException goes to the outer catch and nothing is sent.
                await CheckDadosAutorizacaoAsync(dados);
                CheckIfIssuerIsActive(dtInicio_Autorizacao, TipoProduto.NFCe);
                CheckIfUserIsInvalid(dtInicio_Autorizacao, config);

                // A new Comunicacao is built for every event. A non-null retorno from
                // RetornaDadosComunicacao means the communication data could not be prepared, and
                // it is thrown so that it becomes the result.
                comunicacao = new Comunicacao(_unitOfWork, _dadosAutorizacao, _logger);
                (retorno, _dadosAutorizacao) = await comunicacao.RetornaDadosComunicacao(_dadosAutorizacao);
                if (retorno is not null)
                    throw new RetornoPadraoException(retorno);

                try
                {
                    // The request is posted as JSON and the reply is read as RetornoPadrao.
                    // Whatever the cloud answers, a rejection included, is stored against the note
                    // with an empty XML.
                    retorno = JsonSerializerHelper.Deserialize<RetornoPadrao>(await comunicacao.ExecutaHttpAsync(TipoHttp.POST, api, JsonSerializerHelper.Serialize(dados)));
                    await _utilRetorno.Salva_Retorno_AutorizacaoAsync(TipoProduto.NFCe, tipoProcessamento, long.Parse(nNF), int.Parse(serie), cnpj, "", retorno, _dadosAutorizacao.UrlAutorizacao);
                }
                catch (Exception ex)
                {
                    // This catch turns a failure of the HTTP call, the deserialization, the
                    // long.Parse/int.Parse of number and series, or the storing into an error
                    // result. The code is USUARIOSENHAINVALIDO when the settings flag invalid
                    // credentials and FALHAENVIOSEFAZ otherwise.
                    _logger.LogAsError(ex, ex.Message);
                    retorno = msgErros.RetornaErro(config.UsuarioSenhaInvalidos ? CodigosErro.USUARIOSENHAINVALIDO : CodigosErro.FALHAENVIOSEFAZ, ex.Message);
                }
            }
            catch (RetornoPadraoException ex)
            {
                // A refusal from the checks becomes the result, and nothing is stored against the
                // note.
                retorno = ex.RetornoPadrao;
            }

            // Both the success path and the refusal path end here. The result gets the settings
            // and issuer information added, and the elapsed time is logged under the API path.
            await _utilRetorno.Complementa_Informacoes_RetornoAsync(retorno, config, emissor);
            // The null-conditional access is there because a refusal can happen before any
            // Comunicacao exists.
            _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio_Autorizacao, comunicacao?.Tempo_Autenticacao, comunicacao?.Tempo_Autorizacao), retorno, false, api);
            return retorno;
        }

        /// <summary>
        /// An outside query asks the cloud directly; any other goes through the general query.
        /// </summary>
        public async Task<RetornoPadrao> ConsultaAsync(DadosConsulta dadosConsulta, bool bConsulta_PDV, bool bSomente_Consulta = true, bool verificaProcessoIncompleto = true, bool consultaExterna = false, bool consultaGeral = false)
        {
            // An outside query reads only bConsulta_PDV, and the tuple's first item is the result.
            if (consultaExterna)
                return (await ConsultaNFSecundaria(dadosConsulta, bConsulta_PDV)).Item1;

            // Null is passed in the position where ConsultaSAPAsync passes its specific URL.
            return (await ConsultaGeralAsync(dadosConsulta, null, verificaProcessoIncompleto, consultaGeral, bSomente_Consulta, false, bConsulta_PDV)).retorno;
        }

        /// <summary>
        /// The query the SAP transfer uses: at the note's own authorization URL, without DANFE.
        /// </summary>
        public async Task<RetornoPadrao> ConsultaSAPAsync(DadosConsulta dadosConsulta, string sURLConsultaEspecifica)
        {
            return (await ConsultaGeralAsync(dadosConsulta, sURLConsultaEspecifica, false, false, true, bConsultaSAP: true)).retorno;
        }

        public async Task<RetornoPadrao> GetUltimaNotaAsync(string CNPJ, string serie)
        {
            // A GET with the CNPJ and the series in the query string. The anonymous object carries
            // the CNPJ as the payload argument.
            return await EnviaCloudAsync<RetornoPadrao>(new { CNPJ }, ConstsApi.ApiGetUltimaNota, CNPJ, TipoHttp.Get, $"?cnpj={CNPJ}&serie={serie}");
        }

        public async Task<RetornoPadrao> GetValidadeCertificadoAsync(DadosConsulta dadosConsulta)
        {
            // The request is posted as it is, and the cloud's answer is returned.
            return await EnviaCloudAsync<RetornoPadrao>(dadosConsulta, "api/NFCWebApi/GetValidadeCertificado");
        }

        // NFC-e has no recipient manifestation of its own: these go the NF-e inbound way.
        public async Task<RetornoPadrao> ManifestaAsync(DadosCancelamento dadosManifestacao) => await new NFEntrada(_unitOfWork, _logger).ManifestaAsync(dadosManifestacao);

        public async Task<RetornoPadrao> ManifestaSemNFeAsync(DadosCancelamento dadosManifestacao) => await new NFEntrada(_unitOfWork, _logger).ManifestaSemNFeAsync(dadosManifestacao);

        public async Task<RetornoPadrao> ManifestaXmlAsync(DadosXml dadosXml) => await new NFEntrada(_unitOfWork, _logger).ManifestaXmlAsync(dadosXml);

        public async Task<RetornoPadrao> ManifestaXmlSemNFeAsync(DadosXml dadosXml) => await new NFEntrada(_unitOfWork, _logger).ManifestaXmlSemNFeAsync(dadosXml);

        /// <summary>
        /// Each of these builds a new NFEntrada over the same unit of work and logger, so nothing
        /// else of this instance reaches it.
        /// </summary>
        public async Task<RetornoPadrao> RecebeNFAsync(DadosXml dadosXML) => await new NFEntrada(_unitOfWork, _logger).RecebeNFAsync(dadosXML);

        /// <summary>
        /// Sends a contingency entry: the NFC-e it holds, or the cancellation or voiding scheduled
        /// for it; the entry's status and answer are updated.
        /// </summary>
        public async Task<RetornoPadrao> AutorizaContingenciaAsync(long idContingencia)
        {
            // An unknown id returns an error, and no entry is touched.
            var item = await _unitOfWork.AutorizacoesPendentesRepository.GetAutorizacoesByIdAsync(idContingencia);
            if (item is null)
                return msgErros.RetornaErro(CodigosErro.ErroGenerico, $"Contingência {idContingencia} não encontrada");

            // The original status is kept here because the entry's field is overwritten just
            // below. Both the branch and the final status are chosen from this saved value.
            var status = (StatusContingencia)item.Lx_status;
            // The entry is marked as in flight and saved before the send, so a query during the
            // send finds it as Enviando. For example, Pendente_Cancelamento becomes
            // Enviando_Cancelamento, and any status other than the two scheduled ones becomes
            // Enviando.
            item.Lx_status = (int)(status == StatusContingencia.Pendente_Cancelamento ? StatusContingencia.Enviando_Cancelamento
                : status == StatusContingencia.Pendente_Inutilizacao ? StatusContingencia.Enviando_Inutilizacao : StatusContingencia.Enviando);
            await _unitOfWork.AutorizacoesPendentesRepository.AtualizarAutorizacaoAsync(item);

            // A scheduled cancellation or voiding takes its request from json_canc_inut and runs
            // through EnviaEventoAsync. A sale resends the stored XML, forcing the send and
            // skipping the DANFE, and writes back the authorization URL it used.
            if (status == StatusContingencia.Pendente_Cancelamento)
                retorno = await CancelaAsync(JsonSerializerHelper.Deserialize<DadosCancelamento>(item.json_canc_inut));
            else if (status == StatusContingencia.Pendente_Inutilizacao)
                retorno = await InutilizaAsync(JsonSerializerHelper.Deserialize<DadosInutilizacao>(item.json_canc_inut));
            else
                (retorno, item.URL_Autorizacao) = await AutorizaXmlGeral(new DadosXml { Xml = item.xml, EmailNfce = item.EmailNfce, GeraDanfe = false }, item.URL_Autorizacao, blnForcaEnvio: true);

            // The entry counts as sent when the answer has a final code from any of the four sets:
            // authorization, cancellation, voiding or denial.
            var enviado = ConstsCommon.CodStatusFinalAutorizacao.Contains(retorno?.cStat) || ConstsCommon.CodStatusFinalCancelamento.Contains(retorno?.cStat)
                || ConstsCommon.CodStatusFinalInutilizacao.Contains(retorno?.cStat) || ConstsCommon.CodStatusFinalDenegacao.Contains(retorno?.cStat);
            // A scheduled cancellation becomes Enviado_Cancelamento or goes back to
            // Pendente_Cancelamento, and a scheduled voiding follows the same pattern. Anything
            // else becomes Enviado or Pendente, so a sale answered with a non-final code can be
            // tried again.
            item.Lx_status = (int)(status == StatusContingencia.Pendente_Cancelamento ? (enviado ? StatusContingencia.Enviado_Cancelamento : status)
                : status == StatusContingencia.Pendente_Inutilizacao ? (enviado ? StatusContingencia.Enviado_Inutilizacao : status)
                : enviado ? StatusContingencia.Enviado : StatusContingencia.Pendente);
            // The answer and its reason are stored even when the send did not succeed, and the
            // second save records them.
            item.retorno = GetRetornoPadraoParaContingencia(retorno);
            item.StatusDescricao = retorno?.xMotivo;
            await _unitOfWork.AutorizacoesPendentesRepository.AtualizarAutorizacaoAsync(item);

            return retorno;
        }

        /// <summary>
        /// A CF-e contingency entry: a scheduled cancellation goes to the cloud; a sale the SAT
        /// already authorised is answered from the SAT reply it stored.
        /// </summary>
        public async Task<RetornoPadrao> AutorizaContingenciaSATAsync(long idContingencia)
        {
            var item = await _unitOfWork.AutorizacoesPendentesRepository.GetAutorizacoesByIdAsync(idContingencia);
            if (item is null)
                return msgErros.RetornaErro(CodigosErro.ErroGenerico, $"Contingência {idContingencia} não encontrada");

            // Only Pendente_Cancelamento is treated as a cancellation. Every other status is
            // handled as a sale.
            var cancelamento = item.Lx_status == (int)StatusContingencia.Pendente_Cancelamento;
            if (cancelamento)
            {
                // When the stored request is missing or reads as null, an empty DadosXml is passed
                // on.
                retorno = await CancelaCFeAsync(JsonSerializerHelper.Deserialize<DadosXml>(item.json_canc_inut) ?? new DadosXml());
            }
            else
            {
                // A sale is not sent again. With no stored answer, the result is rebuilt from the
                // compressed SAT reply; with no SAT reply either, the result is NenhumRetornoSAT.
                // Otherwise the stored answer is returned.
                retorno = string.IsNullOrEmpty(item.retorno)
                    ? RetornoSat(new JsonTable { retornoSAT = item.retorno_SAT?.DecodeToZIP() }, false) ?? msgErros.RetornaErro(CodigosErro.NenhumRetornoSAT)
                    : JsonSerializerHelper.Deserialize<RetornoPadrao>(item.retorno);
            }

            // The entry changes only on a final authorization or cancellation code. In any other
            // case it keeps its status, because this path never marks it as sending.
            if (ConstsCommon.CodStatusFinalAutorizacao.Contains(retorno?.cStat) || ConstsCommon.CodStatusFinalCancelamento.Contains(retorno?.cStat))
            {
                item.Lx_status = (int)(cancelamento ? StatusContingencia.Enviado_Cancelamento : StatusContingencia.Enviado);
                // The answer is stored in the same contingency format that
                // AutorizaContingenciaAsync uses.
                item.retorno = GetRetornoPadraoParaContingencia(retorno);
                await _unitOfWork.AutorizacoesPendentesRepository.AtualizarAutorizacaoAsync(item);
            }

            return retorno;
        }

        /// <summary>
        /// Resends the XML of a note left without an answer and marks the process resolved once the
        /// cloud gives a final status.
        /// </summary>
        public async Task<RetornoPadrao> AutorizaProcessoIncompletoAsync(long idNota)
        {
            var nota = await _unitOfWork.NotaProcessoIncompletoRepository.FirstOrDefaultAsync(f => f.id_nota == idNota);
            // A missing record and a record without XML both return an error, because the
            // null-conditional access covers a missing row.
            if (string.IsNullOrEmpty(nota?.xmlEnviado))
                return msgErros.RetornaErro(CodigosErro.ErroGenerico, $"Processo incompleto {idNota} sem XML");

            // The record is saved as Enviando first. Its compressed XML is then decoded and resent
            // with the send forced and no DANFE, and the URL it used is kept.
            nota.lx_status_nota = (int)StatusNotaProcessoIncompleto.Enviando;
            await _unitOfWork.NotaProcessoIncompletoRepository.AtualizarNotaProcessoIncompletoAsync(nota);

            (retorno, nota.URL_Autorizacao) = await AutorizaXmlGeral(new DadosXml { Xml = nota.xmlEnviado.DecodeToZIP(), GeraDanfe = false }, nota.URL_Autorizacao, blnForcaEnvio: true);

            // Only a final authorization or denial resolves the process. Every other answer, a
            // failure included, puts it back to Pendente.
            var resolvido = ConstsCommon.CodStatusFinalAutorizacao.Contains(retorno?.cStat) || ConstsCommon.CodStatusFinalDenegacao.Contains(retorno?.cStat);
            nota.lx_status_nota = (int)(resolvido ? StatusNotaProcessoIncompleto.Resolvido : StatusNotaProcessoIncompleto.Pendente);
            nota.StatusDescricao = retorno?.xMotivo;
            // The date is set to the time of this attempt.
            nota.data = DateTime.Now;
            await _unitOfWork.NotaProcessoIncompletoRepository.AtualizarNotaProcessoIncompletoAsync(nota);

            return retorno;
        }

        public async Task<IEnumerable<NotaDetalheRetorno>> GetByStatusAlteracaoAsync(DadosConsulta dadosConsulta) => await ListaNotasAlteradasAsync(dadosConsulta, TipoProduto.NFCe);

        /// <summary>
        /// The replacement note (series and number) recorded for an incomplete process of the note.
        /// </summary>
        public async Task<DadosAgendamentoCancelamento> ConsultaNFCeCanceladaAsync(DadosConsulta dadosConsulta)
        {
            // The series and the number are compared as strings, so they are converted here.
            var filtros = new FiltrosNota { Cnpj = dadosConsulta.Cnpj, Serie = dadosConsulta.Serie.ToString(), Nota = dadosConsulta.NNF.ToString() };
            var nota = _unitOfWork.NotaProcessoIncompletoRepository.GetNotaProcessoIncompletoFiltrosAsync(filtros, idProdutoC).FirstOrDefault();

            // With no record, null series and number are passed on. Task.FromResult only wraps the
            // synchronous result.
            return await Task.FromResult(PreencheObjetoDadosAgendamentoProcessoIncompletoSerieNumeroNotaSubs(nota?.serieSubs, nota?.numeroNotaSubs, new DadosAgendamentoCancelamento()));
        }

        /// <summary>
        /// Stores an authorised note (and its cancellation) without sending it, for the cloud
        /// synchronisation.
        /// </summary>
        public async Task<RetornoPadrao> GuardaNFCeAsync(GuardaXml guardaXML)
        {
            // A null or blank XML returns X002, and nothing is stored.
            if (string.IsNullOrWhiteSpace(guardaXML?.Xml))
                return msgErros.RetornaErro(CodigosErro.X002);

            // cStat and xMotivo are read from inside protNFe, not from the whole document. The
            // cancellation reply, when given, is stored compressed as the event XML.
            var chave = UtilTransformadores.GetConteudoTag(guardaXML.Xml, "chNFe");
            retorno = new RetornoPadrao
            {
                chNFe = chave,
                cStat = UtilTransformadores.GetConteudoTag(UtilTransformadores.GetConteudoTag(guardaXML.Xml, "protNFe"), "cStat"),
                nProt = UtilTransformadores.GetConteudoTag(guardaXML.Xml, "nProt"),
                xMotivo = UtilTransformadores.GetConteudoTag(UtilTransformadores.GetConteudoTag(guardaXML.Xml, "protNFe"), "xMotivo"),
                XmlEventoCompactado = guardaXML.XmlRetornoCancelamento?.EncodeToZIP(),
                dhRetorno = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz")
            };
            // The note is stored as GravarAutorizada with the number, series and CNPJ taken from
            // the key, and with no URL because nothing was sent. A key whose parts do not parse
            // throws here, and nothing catches it.
            await _utilRetorno.Salva_Retorno_AutorizacaoAsync(TipoProduto.NFCe, TipoProcessamento.GravarAutorizada, long.Parse(UtilCommon.GetnfNumeroByChave(chave)),
                int.Parse(UtilCommon.GetSerieByChave(chave)), UtilCommon.GetCNPJByChave(chave), guardaXML.Xml, retorno, "");

            return retorno;
        }

        public async Task<RetornoPadrao> GuardaNFCeIntegradorAsync(RetornoAutorizacoes nota)
        {
            // The settings are loaded only if no earlier call loaded them. The integrator is built
            // once and reused by later calls.
            config ??= await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();
            _NFCeIntegrador ??= new NFCeIntegrador(_unitOfWork, config, _ipAdress, _logger);
            // The note is passed as a one-element collection, with the current time.
            return await _NFCeIntegrador.GuardaNFCeIntegradorAsync(DateTime.Now, [nota], true);
        }

        private string IP_Origem(string nome) => $"IP Origem: {_ipAdress} {nome}";

        /// <summary>
        /// The principal issuer leads to its Emit row and then to its stored issuer data. Without
        /// either, the current emissor is used. With no data at all, the environment stays None.
        /// </summary>
        private async Task DefineEnvironmentAsync()
        {
            var principal = await _unitOfWork.EmissorPrincipalRepository.GetEmissorPrincipalAsync();
            var emit = principal is null ? null : await _unitOfWork.EmitRepository.GetEmitByCNPJAsync(principal.CNPJ);
            var dadosEmissor = emit is null ? emissor : JsonSerializerHelper.Deserialize<DadosEmissor>(emit.dadosEmissor);
            // CheckEnvironment returning true means Homologation, and false means Prod.
            SetEnvironment(dadosEmissor is null ? SefazEnvironment.None : CheckEnvironment(dadosEmissor) ? SefazEnvironment.Homologation : SefazEnvironment.Prod);
        }

        /// <summary>
        /// The two overloads differ only in whether the lookup is limited to pending records.
        /// </summary>
        private RetornoPadrao RetornaNotaProcessoIncompleto(string cnpj, string nNF, string serie) => RetornaNotaProcessoIncompleto(cnpj, nNF, serie, false);

        private RetornoPadrao RetornaNotaProcessoIncompletoPendente(string cnpj, string nNF, string serie) => RetornaNotaProcessoIncompleto(cnpj, nNF, serie, true);

        /// <summary>
        /// An incomplete process recorded for the note, as the "without answer" result.
        /// </summary>
        private RetornoPadrao RetornaNotaProcessoIncompleto(string cnpj, string nNF, string serie, bool somentePendentes)
        {
            var filtros = new FiltrosNota { Cnpj = cnpj, Serie = serie, Nota = nNF };
            // Without a matching record the result is null, which tells the caller there is no
            // incomplete process.
            var nota = _unitOfWork.NotaProcessoIncompletoRepository.GetNotaProcessoIncompletoFiltrosAsync(filtros, idProdutoC, somentePendentes).FirstOrDefault();
            if (nota is null)
                return null;

            // The result is the FalhaEmissaoRetorno error, with the record's description replacing
            // the default message when one exists.
            var retornoIncompleto = msgErros.RetornaErro(CodigosErro.FalhaEmissaoRetorno);
            retornoIncompleto.xMotivo = nota.StatusDescricao ?? retornoIncompleto.xMotivo;
            return retornoIncompleto;
        }

        /// <summary>
        /// The answer a PDV gets when the cloud failed: M0020, which makes it issue in contingency.
        /// </summary>
        private async Task<RetornoPadrao> Simula_M0020Async(string dhEmi, long nNF, int serie, int tpEmis = 1, int tpAmb = 1, string erro = "", string chave = "")
        {
            // The chave argument is set as the key. When dhEmi is empty, the current time with its
            // offset is used. tpEmis and tpAmb are only logged.
            var simulado = RetornoPadrao.AsMotivoM0020(erro);
            simulado.chNFe = chave;
            simulado.dhRetorno = string.IsNullOrEmpty(dhEmi) ? DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz") : dhEmi;
            _logger.LogAsInformation($"M0020 simulado: nota {nNF} série {serie} tpEmis {tpEmis} tpAmb {tpAmb}", nameof(Simula_M0020Async));
            return await Task.FromResult(simulado);
        }

        private async Task<AutorizacoesPendentes> RetornaContingenciaAsync(string cnpj, string serie, string nNF, StatusContingencia status)
        {
            // The issuer id comes from the CNPJ's Emit row. The newest entry by Id_autorizacao
            // that matches the product, issuer, series, number and status is returned.
            var idEmit = (await _unitOfWork.EmitRepository.GetEmitByCNPJAsync(cnpj))?.Id_emit;
            return await _unitOfWork.AutorizacoesPendentesRepository.GetQuery()
                .Where(f => f.Id_produto == idProdutoC && f.Id_emit == idEmit && f.serie == serie && f.numeroNota == nNF && f.Lx_status == (int)status)
                .OrderByDescending(f => f.Id_autorizacao).FirstOrDefaultAsync();
        }

        private Task<AutorizacoesPendentes> RetornaContingencia_Cancelamento_Nao_EnviadoAsync(string cnpj, string serie, string nNF) => RetornaContingenciaAsync(cnpj, serie, nNF, StatusContingencia.Pendente_Cancelamento);

        private Task<AutorizacoesPendentes> RetornaContingencia_Inutilizacao_Nao_EnviadaAsync(string cnpj, string serie, string nNF) => RetornaContingenciaAsync(cnpj, serie, nNF, StatusContingencia.Pendente_Inutilizacao);

        /// <summary>
        /// Logs the last contingency note issued for the CNPJ and series, which the PDV's query
        /// may be about.
        /// </summary>
        private async Task RetornaUlitmaContingencia_GeradaAsync(string cnpj, string serie, string nNF)
        {
            // The last entry of the series is taken whatever its number and status. It is only
            // logged, and nothing is returned.
            var idEmit = (await _unitOfWork.EmitRepository.GetEmitByCNPJAsync(cnpj))?.Id_emit;
            var ultima = await _unitOfWork.AutorizacoesPendentesRepository.GetQuery()
                .Where(f => f.Id_produto == idProdutoC && f.Id_emit == idEmit && f.serie == serie)
                .OrderByDescending(f => f.Id_autorizacao).FirstOrDefaultAsync();
            if (ultima is not null)
                _logger.LogAsInformation($"Consulta da nota {nNF}: última contingência gerada {ultima.numeroNota} ({(StatusContingencia)ultima.Lx_status})", nameof(RetornaUlitmaContingencia_GeradaAsync));
        }

        private async Task<RetornoPadrao> RetornaDadosContingenciaSeEstiverPendenteAsync(string chave, bool? geraDanfe, bool? devolveXml, int tpDanfe, bool? geraDanfe56mm, string impDestConsumidor, int extensaoDanfe)
        {
            // The number and the series from the key are parsed and printed again to drop leading
            // zeros, so that "000123" is looked up as "123".
            return await RetornaDadosContingenciaSeEstiverPendenteAsync(UtilCommon.GetCNPJByChave(chave), long.Parse(UtilCommon.GetnfNumeroByChave(chave)).ToString(),
                int.Parse(UtilCommon.GetSerieByChave(chave)).ToString(), geraDanfe, devolveXml, tpDanfe, geraDanfe56mm, impDestConsumidor, extensaoDanfe);
        }

        /// <summary>
        /// A note still waiting in contingency is answered with the contingency result it got,
        /// with its DANFE, instead of being sent again.
        /// </summary>
        private async Task<RetornoPadrao> RetornaDadosContingenciaSeEstiverPendenteAsync(string cnpj, string nNF, string serie, bool? geraDanfe, bool? devolveXml, int tpDanfe, bool? geraDanfe56mm, string impDestConsumidor, int extensaoDanfe)
        {
            // A Pendente entry is looked for first, then one being sent by
            // AutorizaContingenciaAsync.
            var pendente = await RetornaContingenciaAsync(cnpj, serie, nNF, StatusContingencia.Pendente)
                ?? await RetornaContingenciaAsync(cnpj, serie, nNF, StatusContingencia.Enviando);
            // Null, meaning nothing pending, is returned when there is no entry or the entry has
            // no stored answer.
            if (string.IsNullOrEmpty(pendente?.retorno))
                return null;

            var retornoContingencia = JsonSerializerHelper.Deserialize<RetornoPadrao>(pendente.retorno);
            // The compressed XML is attached before the DANFE is generated, and it is kept only
            // when devolveXml is true.
            retornoContingencia.XmlCompactado = pendente.xml?.EncodeToZIP();
            await _utilRetorno.Gera_DanfeAsync(retornoContingencia, geraDanfe, geraDanfe56mm, tpDanfe, impDestConsumidor, extensaoDanfe);
            if (devolveXml != true)
                retornoContingencia.XmlCompactado = null;

            return retornoContingencia;
        }

        /// <summary>
        /// The stored answer of a note the cloud already authorised, or null.
        /// </summary>
        private async Task<RetornoPadrao> Verifica_Nota_Ja_AutorizadaAsync(TipoProcessamento tipoProcessamento, long nNF, int serie, string cnpj, string xml = null)
        {
            // The newest stored answer for the note is taken. Null comes back when there is no
            // row, no JSON, or a code that is not a final authorization.
            var nota = await _unitOfWork.RetornoAutorizacoesRepository.GetRetornoAutorizacoes()
                .Where(f => f.id_produto == idProdutoC && f.cnpj == cnpj && f.serie == serie && f.numeroNota == nNF)
                .OrderByDescending(f => f.id_nota).FirstOrDefaultAsync();
            if (nota is null || string.IsNullOrEmpty(nota.jsonretornoAutorizacao) || !ConstsCommon.CodStatusFinalAutorizacao.Contains(nota.CodStatus))
                return null;

            // The stored answer is compressed, so it is decoded before it is deserialized.
            var autorizada = JsonSerializerHelper.Deserialize<RetornoPadrao>(nota.jsonretornoAutorizacao.DecodeToZIP());
            _logger.LogAsInformation($"Nota {nNF} série {serie} já autorizada ({tipoProcessamento})", nameof(Verifica_Nota_Ja_AutorizadaAsync));
            return autorizada;
        }

        /// <summary>
        /// A SAT sale looked up by its protocol in the concentrator's stored JSON.
        /// </summary>
        private async Task<RetornoPadrao> ConsultaGeralSatAsync(DadosConsulta dadosConsulta)
        {
            // The newest stored sale with the protocol is used. When none matches, RetornoSat
            // returns null.
            var json = (await _unitOfWork.JsonRepository.SearchListAsync(f => f.protocolo == dadosConsulta.Protocolo)).OrderByDescending(f => f.Id_json).FirstOrDefault();
            return RetornoSat(json, dadosConsulta.DevolveXml);
        }

        private async Task<RetornoPadrao> RetornaDadosNotaSATAsync(string cnpj, string nNF, string serieSat, bool? geraDanfe, bool? devolveXml)
        {
            // The sale is looked up by number and SAT series with the XML requested. The DANFE and
            // the XML are then removed unless the caller asked for them with true.
            var json = (await _unitOfWork.JsonRepository.SearchListAsync(f => f.numeroNota == nNF && f.serie == serieSat)).OrderByDescending(f => f.Id_json).FirstOrDefault();
            var retornoSat = RetornoSat(json, true);
            if (retornoSat is not null && geraDanfe != true)
                retornoSat.Danfe = null;
            if (retornoSat is not null && devolveXml != true)
                retornoSat.XmlCompactado = null;
            return retornoSat;
        }

        /// <summary>
        /// The SAT reply stored with the sale ("session|EEEEE|CCCC|message|..."), as a result.
        /// </summary>
        private static RetornoPadrao RetornoSat(JsonTable json, bool? devolveXml)
        {
            // Null JSON and an empty reply both give null, which the callers replace or pass on.
            if (string.IsNullOrEmpty(json?.retornoSAT))
                return null;

            // Field 0 is the session, field 1 the code and field 3 the message, and field 2 is
            // skipped. Split always gives field 0; the others fall back to null, so a reply "A|B"
            // gives session "A", code "B" and a null message.
            var campos = json.retornoSAT.Split('|');
            return new RetornoPadrao
            {
                NumeroSessao = campos[0],
                cStat = campos.ElementAtOrDefault(1),
                xMotivo = campos.ElementAtOrDefault(3),
                chNFe = json.chave_Autorizacao,
                nCFe = json.nCFe_SAT,
                XmlCompactado = devolveXml == true ? json.xmlSAT?.EncodeToZIP() : null
            };
        }

        private async Task<RetornoPadrao> CreateRetornoValidationAsync(RetornoPadrao retornoValidacao, Configuracoes configuracoes, DadosEmissor dadosEmissor, DateTime dtInicio, string mensagem)
        {
            // The result is completed with the settings and the issuer, then logged with the
            // elapsed time followed by the message.
            await _utilRetorno.Complementa_Informacoes_RetornoAsync(retornoValidacao, configuracoes, dadosEmissor);
            _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio) + mensagem, retornoValidacao, false, nameof(CreateRetornoValidationAsync));
            return retornoValidacao;
        }

        private async Task GravaRetornoConsultaAsync(TipoProduto produto, long nNF, int serie, string cnpj, RetornoPadrao retornoConsulta)
        {
            // Both dates are set to now, and the answer is stored in the contingency format.
            await _unitOfWork.RetornoConsultaRepository.SalvarAsync(new RetornoConsulta
            {
                id_produto = (int)produto,
                numeroNota = nNF,
                serie = serie,
                CNPJ = cnpj,
                data_solicitacao = DateTime.Now,
                data_alteracao = DateTime.Now,
                jsonretornoConsulta = GetRetornoPadraoParaContingencia(retornoConsulta)
            });
        }
    }
}
