/*
 * Runs a recurring contingency pass over the pending-authorization table and two JSON request
 * tables. Each pass marks stale unprocessed JSON requests as failed, moves NFC-e and CFe documents
 * stuck in sending, cancelling or disabling states back to their pending states, resends pending
 * NFC-e and CFe SAT documents, and then hands released NFC-e documents to SAP.
 * VerificaContingenciaAsync runs these steps in a fixed order. Each step reads its rows in batches
 * of 100, or 1 when the database folder is flagged as corrupt, ordered by a rising id cursor. Each
 * step checks MustPostponeRun between items, so a stop ends the pass and asks for a 65 s wait. The
 * two URL lists are rebuilt every pass and shared by the NFC-e, CFe and SAP steps, so each
 * authorization URL is authenticated at most once per pass.
 */
using Client.VALNENEX;
using Client.VALNENEX.Model;
using Client.Common.External;
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Common.Util;
using Client.HostedServices;
using Client.Infrastructure;
using Client.Infrastructure.Interfaces;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Services;

using Client.Extensions;
using Client.Interfaces;

using Microsoft.EntityFrameworkCore;

using MidaZa.Domain.Extensions;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload.Consulta;

using System.Globalization;

using Client.Resources;

namespace Client.HostedServices;

/// <summary>
/// The base worker calls ExecuteRecurrenceAsync once per IntervalConfiguration period. All state
/// below carries from one pass to the next, apart from the URL lists, which are rebuilt inside each
/// pass.
/// </summary>
public class ContingenciaWorker : BackgroundRecurrentWorker
{
    /// <summary>
    /// Used only for the authentication probe in CheckAutenticacaoAsync.
    /// </summary>
    private readonly IAdapter _defaultAdapter;
    /// <summary>
    /// Wraps _logger for the helper objects this worker creates per call: NFCe, UtilCommon and
    /// TransferDataToRepositoryResolve.
    /// </summary>
    private readonly ILoggerAdapter _loggerAdapter;

    /// <summary>
    /// Starts at yesterday, so the first pass runs the stuck-state recovery steps. After that they
    /// run at most once every 5 minutes, unless corrupt mode resets this date. Example: a set date
    /// of 10:00 blocks the steps at 10:04 and lets them run at 10:06.
    /// </summary>
    private DateTime LastConsultationDate = DateTime.Today.AddDays(-1);
    /// <summary>
    /// Time of the last pass that reached its end. It is checked by MustPostponeRun at the start of
    /// the next pass. It starts one hour back.
    /// </summary>
    private DateTime LastExecutionDate = DateTime.Now.AddHours(-1);
    /// <summary>
    /// Starts at construction time, so the version, culture and host lines are first written about
    /// an hour after start and hourly after that.
    /// </summary>
    private DateTime LogInformationDate = DateTime.Now;

    /// <summary>
    /// Holds the URLs that authenticated in the current pass. The list is null until
    /// VerificaContingenciaAsync assigns it, and it must be assigned before any step that calls
    /// CheckAutenticacaoAsync.
    /// </summary>
    private List<string> urlAutenticada;
    /// <summary>
    /// Holds the URLs whose authentication failed in the current pass. Items on these URLs are
    /// pushed back instead of being sent again.
    /// </summary>
    private List<string> urlSemComunicacao;

    public ContingenciaWorker(
                            ILogger<ContingenciaWorker> logger,
                            IServiceScopeFactory serviceScopeFactory,
                            IHttpClientEvo httpClientEvo,
                            IAdapter defaultAdapter)
                            : base(logger, serviceScopeFactory, httpClientEvo)
    {
        _logger.InitializeContextId();
        _loggerAdapter = new LoggerDelegate(_logger);
        _defaultAdapter = defaultAdapter;
    }

    /// <summary>
    /// True means skip: there is no issuer data, or no SAP API address, so the SAP step is
    /// postponed.
    /// </summary>
    private static bool IgnoraIntegracaoSap(DadosEmissor dadosEmissor)
    {
        if (dadosEmissor == null)
            return true;

        if (string.IsNullOrWhiteSpace(dadosEmissor.Endereco_API_SAP))
            return true;

        return false;
    }

    /// <summary>
    /// Returns NFC-e items stuck in Cancelando, whose dataLimite is older than dtLimite (5 minutes
    /// ago from the caller), to CancelamentoPendente, so NFCeProcessAutorization resends them. It
    /// returns true only when a stop is requested. An empty batch, a query error (reported by
    /// SelectPendingDocuments as a null list) or an exception ends the step with false, and the
    /// pass goes on.
    /// </summary>
    private async Task<bool> CancellingMoreThanOneHourAsync(bool BDCorrompido, DateTime dtLimite)
    {
        var lxStatus = new List<int>
        {
            (int) StatusContingencia.Cancelando,
        };

        AutorizacoesPendentes itemAtual = null;

        try
        {
            var idAutorizacao = 0;

            // Each round fetches the next batch after the cursor. Updated rows no longer match
            // Cancelando, and the cursor keeps corrupt mode, which reads one row at a time, moving
            // forward.
            while (true)
            {
                var (retorno, autorizacoesPendentes) = await SelectPendingDocuments((int)TipoProduto.NFCe, BDCorrompido, idAutorizacao, dtLimite, lxStatus);

                if (retorno)
                    return true;

                if (autorizacoesPendentes == null)
                    return false;

                foreach (var db in autorizacoesPendentes)
                {
                    itemAtual = db;

                    if (MustPostponeRun(DateTime.Now))
                        return true;

                    idAutorizacao = db.Id_autorizacao;

                    _logger.LogAsDebug("Pendente", db, memberName: nameof(CancellingMoreThanOneHourAsync));

                    db.Lx_status = (int)StatusContingencia.CancelamentoPendente;

                    await _unitOfWork.AutorizacoesPendentesRepository.AtualizarAutorizacaoAsync(db);
                }
            }
        }
        catch (Exception ex)
        {
            // The default path pushes the failing item's dataLimite 5 minutes ahead, so the
            // normal-mode filter leaves it out of the next passes until then.
            await WriteExceptionLogAsync(ex, itemAtual);

            return false;
        }
    }

    /// <summary>
    /// Resends pending CFe SAT sales and cancellations. It returns the stop flag and the number of
    /// documents whose result passed CheckIntegrationFailureAsync. A stop that is seen inside the
    /// item loop returns false with the count so far, while a stop seen by SelectPendingDocuments
    /// returns true.
    /// </summary>
    private async Task<(bool, int)> CFeSATProcessAutorization(bool BDCorrompido, DateTime dtLimite)
    {
        var qtdnotassucesso = 0;

        var lxStatus = new List<int>
        {
            (int) StatusContingencia.VendaPendente,
            (int) StatusContingencia.CancelamentoPendente,
        };

        var produto = TipoProduto.CFe;

        AutorizacoesPendentes itemAtual = null;

        try
        {
            var idAutorizacao = 0;

            while (true)
            {
                _logger.LogAsInformation("Selecionando pendentes CFe", memberName: nameof(CFeSATProcessAutorization));

                var (retorno, autorizacoesPendentes) = await SelectPendingDocuments(produto.GetHashCode(), BDCorrompido, idAutorizacao, dtLimite, lxStatus);

                if (retorno)
                    return (true, qtdnotassucesso);

                if (autorizacoesPendentes == null)
                    return (false, qtdnotassucesso);

                foreach (var item in autorizacoesPendentes)
                {
                    itemAtual = item;

                    // The cursor moves before any skip, so a skipped item is not read again in
                    // this pass and waits for a later one.
                    idAutorizacao = item.Id_autorizacao;

                    if (MustPostponeRun(DateTime.Now))
                        return (false, qtdnotassucesso);

                    // Items created within the last minute are left for a later pass. Example:
                    // data 10:00:30 checked at 10:01:00 is later than 10:00:00, so it is skipped.
                    if (item.data > DateTime.Now.AddMinutes(-1))
                        continue;

                    // The URL is captured before the send. CheckIntegrationFailureAsync uses it to
                    // decide whether to clear the stored URL on failure.
                    var urlAutorizacaoNotaOriginal = item.URL_Autorizacao;

                    // A URL already known to fail pushes the item 20 minutes. The first failure on
                    // a URL pushes it 5 minutes.
                    if (await CheckAutenticacaoAsync(item, "Contingência CFe SAT Pendente", 20))
                        continue;

                    // A cancellation whose sale is still pending or being sent is held back 5
                    // minutes.
                    if (await CheckPendingAuthorizationAsync(BDCorrompido, item))
                        continue;

                    _logger.LogAsInformation("Autoriza SAT", item, memberName: nameof(CFeSATProcessAutorization));

                    var nFCe = new NFCe(_unitOfWork, _loggerAdapter);

                    var ret = await nFCe.AutorizaContingenciaSATAsync(item.Id_autorizacao);

                    // A failed send is not counted, and the loop moves on to the next item instead
                    // of stopping the step.
                    if (await CheckIntegrationFailureAsync(ret, urlAutorizacaoNotaOriginal, item.Id_autorizacao))
                        continue;

                    qtdnotassucesso++;
                }
            }
        }
        catch (Exception ex)
        {
            await WriteExceptionLogAsync(ex, itemAtual);

            return (false, qtdnotassucesso);
        }
    }

    /// <summary>
    /// Returns true only when the item must be skipped because authentication failed for its URL
    /// in this pass. Each URL is tried at most once per pass: the lists are rebuilt in
    /// VerificaContingenciaAsync, and a URL stays known-good or known-bad until the next pass. An
    /// empty URL is never checked.
    /// </summary>
    private async Task<bool> CheckAutenticacaoAsync(AutorizacoesPendentes item, string processo, int minutesNextExecution)
    {
        // An item with no URL skips the probe and goes on to be sent.
        if (string.IsNullOrWhiteSpace(item.URL_Autorizacao))
            return false;

        if (urlAutenticada.Contains(item.URL_Autorizacao))
            return false;

        // A URL that already failed this pass is not retried. The item's dataLimite is pushed
        // minutesNextExecution minutes ahead and true is returned, so the caller skips it as it
        // skips the first failing item.
        if (urlSemComunicacao.Contains(item.URL_Autorizacao))
        {
            item.dataLimite = DateTime.Now.AddMinutes(minutesNextExecution);

            await _unitOfWork.AutorizacoesPendentesRepository.AtualizarAutorizacaoAsync(item);

            return true;
        }

        // On success the URL joins the known-good list, so later items on the same URL skip the
        // probe for the rest of the pass.
        if (await _defaultAdapter.Conseguiu_AutenticacaoAsync())
        {
            urlAutenticada.Add(item.URL_Autorizacao);

            _logger.LogAsInformation($"Iniciando Processamento {processo} para a URL={item.URL_Autorizacao}", memberName: nameof(CheckAutenticacaoAsync));

            return false;
        }

        _logger.LogAsInformation($"Erro de Autenticação - {processo}", memberName: nameof(CheckAutenticacaoAsync));

        urlSemComunicacao.Add(item.URL_Autorizacao);

        // The first failure always pushes the item 5 minutes, whatever minutesNextExecution is.
        // Only later items on the same URL use minutesNextExecution.
        item.dataLimite = DateTime.Now.AddMinutes(5);

        await _unitOfWork.AutorizacoesPendentesRepository.AtualizarAutorizacaoAsync(item);

        return true;
    }

    /// <summary>
    /// Returns false, meaning success, only when ret has a non-blank cStat other than MC005. Every
    /// other result is a failure. A failure with no original URL just returns true. A failure with
    /// a URL reloads the row by id, sets its URL_Autorizacao to null, saves it and returns true.
    /// Example: cStat "MC005" on an item with a URL clears the stored URL, while cStat "100"
    /// returns false.
    /// </summary>
    private async Task<bool> CheckIntegrationFailureAsync(RetornoPadrao ret, string urlAutorizacaoNotaOriginal, int idAutorizacao)
    {
        // Se ret == null tambem vai cair por este caminho de URL alternativa e nao tiver, vai parar o processamento

        if (ret != null && !string.IsNullOrWhiteSpace(ret.cStat) && ret.cStat != "MC005")
            return false;

        if (string.IsNullOrEmpty(urlAutorizacaoNotaOriginal))
            return true;

        // The row is read again by id, so the cleared URL is written over the stored row rather
        // than over the item object the caller holds.
        var autorizacoesPendentes = await _unitOfWork.AutorizacoesPendentesRepository.GetAutorizacoesByIdAsync(idAutorizacao);

        autorizacoesPendentes.URL_Autorizacao = null;

        await _unitOfWork.AutorizacoesPendentesRepository.AtualizarAutorizacaoAsync(autorizacoesPendentes);

        return true;
    }

    /// <summary>
    /// Applies only in normal mode and only to CFe items in CancelamentoPendente. It takes the
    /// cancelled document's key, derives the document number from it and looks for that sale still
    /// waiting. It returns true, after pushing dataLimite 5 minutes, when such a sale exists. It
    /// returns false when there is none, when the key is empty or when the fallback key read fails.
    /// </summary>
    private async Task<bool> CheckPendingAuthorizationAsync(bool BDCorrompido, AutorizacoesPendentes item)
    {
        if (BDCorrompido)
            return false;

        var pendente = (int)StatusContingencia.CancelamentoPendente;

        if (item.Lx_status != pendente)
            return false;

        // The chCanc attribute of infCFe, with the CFe prefix removed, is the first source of the
        // key.
        var chave = item.xml.GetConteudoTag("infCFe").GetConteudoAtributo("chCanc").Replace("CFe", "");

        try
        {
            if (string.IsNullOrEmpty(chave) && item.xml.Contains("<CFeCanc>"))
            {
                // The fallback reads the raw text. The offset 11 skips the 7 characters of
                // chCanc=, the opening quote and a three-character prefix such as the CFe removed
                // above, and then takes the 44-character key. If the text is too short, Substring
                // throws, and the error is logged without holding the item.
                var idxChave = item.xml.IndexOf("chCanc=");

                chave = item.xml.Substring(idxChave + 11, 44);
            }
        }
        catch (Exception ex)
        {
            _logger.LogAsError(ex, memberName: nameof(CheckPendingAuthorizationAsync));

            return false;
        }

        if (string.IsNullOrEmpty(chave)) return false;

        // If the number does not parse, nnf stays 0, so the lookup below searches for numeroNota
        // "0".
        _ = int.TryParse(UtilCommon.GetnfNumeroSATByChave(chave), out int nnf);

        var iEnviando = (int)StatusContingencia.Envio;

        var pendenteExecucao = (int)StatusContingencia.VendaPendente;

        var numeroNf = nnf.ToString();

        // This looks for the sale of the cancelled number, same issuer, product and series, that
        // is still VendaPendente or Envio. Such a record holds this cancellation back 5 minutes,
        // so the cancellation is not sent ahead of its sale.
        var existeEnvio = await _unitOfWork.AutorizacoesPendentesRepository.FirstOrDefaultAsync(f => f.Id_emit == item.Id_emit &&
                                                                                            f.Id_produto == item.Id_produto &&
                                                                                            f.serie == item.serie &&
                                                                                            f.numeroNota == numeroNf &&
                                                                                            ((f.Lx_status == pendenteExecucao)
                                                                                            || (f.Lx_status == iEnviando)));
        if (existeEnvio == null)
            return false;

        _logger.LogAsInformation($"Autorização pendente de Envio. Nota={nnf}", memberName: nameof(CheckPendingAuthorizationAsync));

        item.dataLimite = DateTime.Now.AddMinutes(5);

        await _unitOfWork.AutorizacoesPendentesRepository.AtualizarAutorizacaoAsync(item);

        return true;
    }

    private async Task<bool> DisablingMoreThanOneHourAsync(bool BDCorrompido, DateTime dtLimite)
    {
        var lxStatus = new List<int>
        {
            (int) StatusContingencia.Excluindo,
        };

        AutorizacoesPendentes itemAtual = null;

        try
        {
            var idAutorizacao = 0;

            while (true)
            {
                var (retorno, autorizacoesPendentes) = await SelectPendingDocuments((int)TipoProduto.NFCe, BDCorrompido, idAutorizacao, dtLimite, lxStatus);

                if (retorno)
                    return true;

                if (autorizacoesPendentes == null)
                    return false;

                foreach (var db in autorizacoesPendentes)
                {
                    itemAtual = db;

                    if (MustPostponeRun(DateTime.Now))
                        return true;

                    idAutorizacao = db.Id_autorizacao;

                    _logger.LogAsDebug("Pendente", db, memberName: nameof(DisablingMoreThanOneHourAsync));

                    db.Lx_status = (int)StatusContingencia.ExclusaoPendente;

                    await _unitOfWork.AutorizacoesPendentesRepository.AtualizarAutorizacaoAsync(db);
                }
            }
        }
        catch (Exception ex)
        {
            await WriteExceptionLogAsync(ex, itemAtual);

            return false;
        }
    }

    /// <summary>
    /// Queries the document's status through NFCe.ConsultaSAPAsync and decides whether the caller
    /// should transfer it to SAP, and with which XML. DataProximaConsulta is set before the null
    /// check, so even a failed query moves the next lookup. Example: a Tempo_Nova_Consulta of 10
    /// gives now plus 11 minutes. The caller saves the item afterwards.
    /// </summary>
    private async Task<(bool executaIntegracao, bool naoIntegrou, bool finaliza, RetornoPadrao oRetorno, string xmlDistribuicao, string xmlEvento)> ExecuteIntegrationSap(DadosConsulta dadosConsulta, int tempoNovaConsulta, AutorizacoesPendentes item, string xmlDistribuicao, string xmlEvento)
    {
        var nFCe = new NFCe(_unitOfWork, _loggerAdapter);

        var oRetorno = await nFCe.ConsultaSAPAsync(dadosConsulta, item.URL_Autorizacao);

        // The codes are wrapped in '#', so only a whole code matches. Example: "#M0014#" is found,
        // while "#M001#" is not. A null stored status gives "##", which is not found.
        var sCodigosContingencia = "#MC015#M0014#M0019#M0022#M0032#M0034#M0045#";

        IntegracaoSap integracaoSap = null!;

        item.DataProximaConsulta = DateTime.Now.AddMinutes(tempoNovaConsulta + 1);

        var processar = (int)StatusContingencia.VendaLiberadaRecebimento;
        var processarCancelamento = (int)StatusContingencia.CancelamentoLiberadoRecebimento;

        if (oRetorno is null) return (executaIntegracao: false, naoIntegrou: true, finaliza: false, oRetorno: null, xmlDistribuicao, xmlEvento);

        var executaIntegracao = false;

        var finaliza = false;

        var naoIntegrou = true;

        // Released sale: the stored SAP record is found by CNPJ, product, number and series. When
        // both the new status and the stored status are in the list, nothing is integrated.
        // Otherwise the sale is integrated. If DefineXML returns false, the distribution XML is
        // built by Transforma_XML_Distribuicao.
        if (item.Lx_status == processar)
        {
            integracaoSap = await _unitOfWork.IntegracaoSapRepository.FirstOrDefaultAsync(x => x.CNPJ == dadosConsulta.Cnpj &&
                                                                                               x.Id_produto == item.Id_produto &&
                                                                                               x.NumeroNota == dadosConsulta.NNF &&
                                                                                           x.Serie == dadosConsulta.Serie);

            if (sCodigosContingencia.Contains("#" + oRetorno.cStat + "#"))
                if (sCodigosContingencia.Contains("#" + integracaoSap?.Cod_Status_Sefaz + "#"))
                {
                    naoIntegrou = false;

                    return (executaIntegracao, naoIntegrou, finaliza, oRetorno, xmlDistribuicao, xmlEvento);
                }

            executaIntegracao = true;

            if (!UtilCommon.DefineXML(oRetorno, ref xmlDistribuicao, ref xmlEvento))
                xmlDistribuicao = Transforma_XML_Distribuicao(null, oRetorno);
        }
        else if (item.Lx_status == processarCancelamento)
        {
            // Released cancellation: it is integrated only when the status is a final cancellation
            // or disabling code. Any other status sets finaliza and sends nothing.
            if (ConstsCommon.CodStatusFinalCancelamento.Contains(oRetorno.cStat) || ConstsCommon.CodStatusFinalInutilizacao.Contains(oRetorno.cStat))
            {
                executaIntegracao = true;

                UtilCommon.DefineXML(oRetorno, ref xmlDistribuicao, ref xmlEvento);
            }
            else
                finaliza = true;
        }
        else
        {
            // Any other status, which for the only caller is InutilizarLiberadoRecebimento, is
            // integrated only on a final disabling code, and the compressed XML from the query is
            // used as is.
            if (ConstsCommon.CodStatusFinalInutilizacao.Contains(oRetorno.cStat))
            {
                executaIntegracao = true;

                xmlDistribuicao = oRetorno.XmlCompactado;
            }
            else
                finaliza = true;
        }

        return (executaIntegracao, naoIntegrou, finaliza, oRetorno, xmlDistribuicao, xmlEvento);
    }

    /// <summary>
    /// Keeps the issuer data while consecutive items share an issuer. Example: issuers 7, 7, 9 give
    /// a lookup, a reuse and a lookup. A cached null is reused too, without a new lookup. A null
    /// Id_emit makes .Value throw, and the caller's handler takes over.
    /// </summary>
    private async Task<DadosEmissor> GetDadosEmissorAsync(DadosEmissor dadosEmissor, int idEmit, AutorizacoesPendentes item)
    {
        if (idEmit == item.Id_emit.Value)
            return dadosEmissor;

        var dados = await _unitOfWork.EmitRepository.GetEmissorByIdAsync(item.Id_emit.Value);

        // A missing issuer gives null, and IgnoraIntegracaoSap treats null as nothing to integrate.
        if (dados == null)
            return null;

        // The issuer row stores its settings as JSON text, which is deserialized here into
        // DadosEmissor.
        var newDadosEmissor = JsonSerializerHelper.Deserialize<DadosEmissor>(dados.dadosEmissor);

        return newDadosEmissor;
    }

    /// <summary>
    /// Marks Autoriza_NFCe and Cancela_NFCe JSON requests that are still null or "P" and older than
    /// dtBase (2 minutes ago from the caller) as "E", with the FailInProcessCfeSat message filled
    /// with "06099". It returns true only on a stop. An exception is logged and returns false, so
    /// the pass continues.
    /// </summary>
    private async Task<bool> HistoricoSemProcessamentoAsync(bool BDCorrompido, DateTime dtBase)
    {
        try
        {
            var jsonRepository = _unitOfWork.JsonRepository;

            var idJson = 0;

            var qtde = BDCorrompido ? 1 : 100;

            while (true)
            {
                if (MustPostponeRun(DateTime.Now))
                    return true;

                // The status filter drops updated rows, and the id cursor keeps corrupt mode (1
                // row per batch) moving forward.
                var queryJson = await jsonRepository.GetQuery().Where(x => x.Id_json > idJson &&
                                                                              (x.status == null || x.status == "P") &&
                                                                              (x.API == "Autoriza_NFCe" ||
                                                                               x.API == "Cancela_NFCe") &&
                                                                               x.data < dtBase).OrderBy(x => x.Id_json).Take(qtde).ToListAsync();

                if (queryJson.Count == 0) return false;

                foreach (var item in queryJson)
                {

                    if (MustPostponeRun(DateTime.Now))
                        return true;

                    idJson = item.Id_json;

                    _logger.LogAsDebug("Processando", item, memberName: nameof(HistoricoSemProcessamentoAsync));

                    item.status = "E";
                    item.retornoSAT = string.Format(ConfigurationMessages.FailInProcessCfeSat, "06099");

                    await jsonRepository.UpdateHistoricoDTOAsync(item);
                }
            }
        }
        catch (Exception ex)
        {
            _logger.LogAsError(ex, "Liberando notas em Processameto do Json.", memberName: nameof(HistoricoSemProcessamentoAsync));
            return false;
        }
    }

    /// <summary>
    /// Sends released NFC-e documents whose SAP sync is Pendente and whose DataProximaConsulta is
    /// before dtLimite (now from the caller). The distribution XML is sent first, then the event
    /// XML. The count grows once per finished transfer, so a document that finishes both transfers
    /// counts 2. The try is inside the loop, but its handler returns, so one exception ends the
    /// step after pushing the failing item's DataProximaConsulta 60 minutes.
    /// </summary>
    private async Task<(bool, int)> IntegracaoSAPProcessAutorization(Configuracoes config,
                                                        TransferDataToRepositoryResolve transferDataToRepositoryResolve,
                                                        bool BDCorrompido,
                                                        DateTime dtLimite)
    {
        var produto = TipoProduto.NFCe;

        var lxStatus = new List<int>
        {
            (int) StatusContingencia.VendaLiberadaRecebimento,
            (int) StatusContingencia.CancelamentoLiberadoRecebimento,
            (int) StatusContingencia.InutilizarLiberadoRecebimento,
        };

        var qtde = BDCorrompido ? 1 : 100;

        var idAutorizacao = 0;

        var qtdnotassucesso = 0;

        Emit emissor = null;

        var iStatusSincronizacaoSAP = (int)StatusSincronizacaoSap.Pendente;

        AutorizacoesPendentes itemAtual = null;

        while (true)
        {
            // Each batch starts after the last id handled, so an item that stays Pendente is not
            // selected again in this pass. The loop ends when the batch is empty, the stop signal
            // comes, or an exception is raised.
            if (MustPostponeRun(DateTime.Now))
                return (true, qtdnotassucesso);

            try
            {
                _logger.LogAsInformation("Selecionando pendentes NFC-e - Integrar SAP", memberName: nameof(IntegracaoSAPProcessAutorization));

                var query = _unitOfWork.AutorizacoesPendentesRepository.QueryContingenciaOff(produto.GetHashCode());

                var queryListaItens = query.Where(f => f.Id_autorizacao > idAutorizacao && f.StatusSincronizacaoSAP == iStatusSincronizacaoSAP && lxStatus.Contains(f.Lx_status));

                if (!BDCorrompido)
                    queryListaItens = queryListaItens.Where(f => f.DataProximaConsulta < dtLimite);

                var listAutorizacoesPendentes = await queryListaItens.OrderBy(f => f.Id_autorizacao).Take(qtde).ToListAsync();

                if (listAutorizacoesPendentes.Count == 0) return (false, qtdnotassucesso);

                // The issuer cache is reset for each batch, so the first item of every batch reads
                // its issuer again.
                var idEmit = 0;

                DadosEmissor newDadosEmissor = null;

                foreach (var item in listAutorizacoesPendentes)
                {
                    itemAtual = item;

                    if (MustPostponeRun(DateTime.Now))
                        return (true, qtdnotassucesso);

                    idAutorizacao = item.Id_autorizacao;

                    var dadosEmissor = await GetDadosEmissorAsync(newDadosEmissor, idEmit, item);

                    idEmit = (int)item.Id_emit;

                    newDadosEmissor = dadosEmissor;

                    // Issuers without SAP data are rescheduled or excluded by
                    // UpdateDateNextConsultationAsync and are not queried.
                    if (IgnoraIntegracaoSap(dadosEmissor))
                    {
                        await UpdateDateNextConsultationAsync(item);

                        continue;
                    }

                    if (await CheckAutenticacaoAsync(item, "Integração SAP Pendente", 20))
                        continue;

                    _logger.LogAsInformation("Autoriza SAP", item, memberName: nameof(IntegracaoSAPProcessAutorization));

                    // The issuer row is read again for its CNPJ. A missing row leaves Cnpj null in
                    // the query.
                    emissor = await _unitOfWork.EmitRepository.GetEmissorByIdAsync(idEmit);

                    // numeroNota and serie must parse as integers. Otherwise the exception ends
                    // the whole pass, and the failing item's next lookup is pushed 60 minutes.
                    var dadosConsulta = new DadosConsulta { Cnpj = emissor?.CNPJ, NNF = long.Parse(item.numeroNota), Serie = int.Parse(item.serie), DevolveXml = true, };

                    // The XML strings start empty and are filled by ExecuteIntegrationSap
                    // according to the document's status.
                    var (executaIntegracao, naoIntegrou, finaliza, oRetorno, xmlDistribuicao, xmlEvento) = await ExecuteIntegrationSap(dadosConsulta, dadosEmissor.Tempo_Nova_Consulta, item, string.Empty, string.Empty);

                    if (executaIntegracao)
                    {
                        // One DataNotaClient serves both transfers below, and each transfer sets
                        // its own TipoProcessamento before the call.
                        var DataNota = new DataNotaClient
                        {
                            GravarNovoRegistro = true,
                            TipoIntegracao = config.TipoIntegracao,
                            EnderecoApiSap = dadosEmissor.Endereco_API_SAP,
                            IdProduto = TipoProduto.NFCe.GetHashCode(),
                            CodStatusSefaz = oRetorno.cStat,
                        };

                        var env = "";

                        if (!string.IsNullOrEmpty(xmlDistribuicao))
                        {
                            DataNota.Xml = xmlDistribuicao;

                            // A final disabling code sends the distribution XML as a disabling.
                            // Anything else sends it as an authorization.
                            if (ConstsCommon.CodStatusFinalInutilizacao.Contains(oRetorno.cStat))
                                DataNota.TipoProcessamento = (int)TipoProcessamento.Inutilizacao;
                            else
                                DataNota.TipoProcessamento = (int)TipoProcessamento.Autorizacao;

                            env = await transferDataToRepositoryResolve.TryTransferXmlToSAPRepositoryAsync(DataNota);

                            // ProcessoFinalizado is read after the transfer call. A finished
                            // transfer marks the sync as Concluido, which keeps the item out of
                            // later selections.
                            if (DataNota.ProcessoFinalizado)
                            {
                                item.DataProximaConsulta = DateTime.Now;

                                item.StatusSincronizacaoSAP = (int)StatusSincronizacaoSap.Concluido;

                                qtdnotassucesso++;
                            }
                            else
                            {
                                // Clearing the event XML skips the event transfer below while the
                                // document transfer is unfinished.
                                xmlEvento = null;

                                item.StatusSincronizacaoSAP = (int)StatusSincronizacaoSap.Pendente;
                            }

                            item.retorno = env;
                        }

                        // The event transfer reuses DataNota, whose Xml may still hold the
                        // distribution XML from the step above.
                        if (!string.IsNullOrEmpty(xmlEvento))
                        {
                            DataNota.XmlEvento = xmlEvento;

                            DataNota.TipoProcessamento = (int)TipoProcessamento.Evento;

                            env = await transferDataToRepositoryResolve.TryTransferXmlToSAPRepositoryAsync(DataNota);

                            if (DataNota.ProcessoFinalizado)
                            {
                                item.DataProximaConsulta = DateTime.Now;

                                item.StatusSincronizacaoSAP = (int)StatusSincronizacaoSap.Concluido;

                                qtdnotassucesso++;
                            }
                            else
                                item.StatusSincronizacaoSAP = (int)StatusSincronizacaoSap.Pendente;

                            item.retorno = env;
                        }
                    }

                    // The item is saved whether or not a transfer ran. This persists the
                    // DataProximaConsulta set in ExecuteIntegrationSap, which delays the next try
                    // of an item that stays Pendente.
                    await _unitOfWork.AutorizacoesPendentesRepository.AtualizarAutorizacaoAsync(item);
                }

                newDadosEmissor = null;
            }
            catch (Exception ex)
            {
                await WriteExceptionLogAsync(ex, itemAtual, true);

                return (false, qtdnotassucesso);
            }
        }
    }

    /// <summary>
    /// Resends pending NFC-e sales, cancellations and disablings, and returns the stop flag and the
    /// number of results that passed CheckIntegrationFailureAsync. Unlike the CFe step, it pushes
    /// items on known-failing URLs 5 minutes, both in its own check and through
    /// CheckAutenticacaoAsync.
    /// </summary>
    private async Task<(bool, int)> NFCeProcessAutorization(bool BDCorrompido, DateTime dtLimite)
    {
        var lxStatus = new List<int>
        {
            (int) StatusContingencia.VendaPendente,
            (int) StatusContingencia.CancelamentoPendente,
            (int) StatusContingencia.ExclusaoPendente,
        };

        var idAutorizacao = 0;

        var qtdnotassucesso = 0;

        AutorizacoesPendentes itemAtual = null;

        try
        {
            while (true)
            {
                _logger.LogAsInformation("Selecionando pendentes NFC-e", memberName: nameof(NFCeProcessAutorization));

                var (retorno, autorizacoesPendentes) = await SelectPendingDocuments((int)TipoProduto.NFCe, BDCorrompido, idAutorizacao, dtLimite, lxStatus);

                if (retorno)
                    return (true, qtdnotassucesso);

                if (autorizacoesPendentes == null)
                    return (false, qtdnotassucesso);

                foreach (var item in autorizacoesPendentes)
                {
                    itemAtual = item;

                    if (MustPostponeRun(DateTime.Now))
                        return (true, qtdnotassucesso);

                    idAutorizacao = item.Id_autorizacao;

                    if (item.data > DateTime.Now.AddMinutes(-1))
                        continue;

                    // An item on a URL that already failed in this pass is pushed 5 minutes and
                    // skipped without calling CheckAutenticacaoAsync.
                    if (!string.IsNullOrEmpty(item.URL_Autorizacao) && urlSemComunicacao.Contains(item.URL_Autorizacao))
                    {
                        item.dataLimite = DateTime.Now.AddMinutes(5);

                        await _unitOfWork.AutorizacoesPendentesRepository.AtualizarAutorizacaoAsync(item);

                        continue;
                    }

                    var urlAutorizacaoNotaOriginal = item.URL_Autorizacao;

                    if (await CheckAutenticacaoAsync(item, "Contingência NFC-e Pendente", 5))
                        continue;

                    _logger.LogAsInformation("Autoriza NFCe", item, memberName: nameof(NFCeProcessAutorization));

                    var nFCe = new NFCe(_unitOfWork, _loggerAdapter);

                    var ret = await nFCe.AutorizaContingenciaAsync(item.Id_autorizacao);

                    // A failed send is not counted. When the item had a URL, the stored URL is
                    // cleared.
                    if (await CheckIntegrationFailureAsync(ret, urlAutorizacaoNotaOriginal, item.Id_autorizacao))
                        continue;

                    qtdnotassucesso++;
                }
            }
        }
        catch (Exception ex)
        {
            await WriteExceptionLogAsync(ex, itemAtual);

            return (false, qtdnotassucesso);
        }
    }

    /// <summary>
    /// Works like HistoricoSemProcessamentoAsync, but on the history JSON table with the
    /// ID_historicoJson cursor: stale requests that are null or "P" become "E" with the same
    /// failure message.
    /// </summary>
    private async Task<bool> NotasSemProcessamentoAsync(bool BDCorrompido, DateTime dtBase)
    {
        try
        {
            var historicojsonRepository = _unitOfWork.HistoricoJsonRepository;

            var idHistoricoJson = 0;

            int qtde = BDCorrompido ? 1 : 100;

            while (true)
            {
                if (MustPostponeRun(DateTime.Now))
                    return true;

                var queryHistorico = await historicojsonRepository.GetQuery().Where(x => x.ID_historicoJson > idHistoricoJson &&
                                                                              (x.status == null || x.status == "P") &&
                                                                              (x.API == "Autoriza_NFCe" ||
                                                                               x.API == "Cancela_NFCe") &&
                                                                               x.data < dtBase).OrderBy(x => x.ID_historicoJson).Take(qtde).ToListAsync();

                if (queryHistorico.Count == 0) return false;

                foreach (var item in queryHistorico)
                {

                    if (MustPostponeRun(DateTime.Now))
                        return true;

                    idHistoricoJson = item.ID_historicoJson;

                    _logger.LogAsDebug("Processando", item, memberName: nameof(NotasSemProcessamentoAsync));

                    item.status = "E";
                    item.retornoSAT = string.Format(ConfigurationMessages.FailInProcessCfeSat, "06099");

                    await historicojsonRepository.UpdateHistoricoDTOAsync(item);
                }
            }
        }
        catch (Exception ex)
        {
            _logger.LogAsError(ex, "Liberando notas em Processameto do Histórico de Json.", memberName: nameof(NotasSemProcessamentoAsync));
            return false;
        }
    }

    /// <summary>
    /// Returns CFe items stuck in Cancelando past dtLimite to CancelamentoPendente, for
    /// CFeSATProcessAutorization to resend. It returns true only on a stop.
    /// </summary>
    private async Task<bool> SATCancellingMoreThanOneHourAsync(bool BDCorrompido, DateTime dtLimite)
    {
        var lxStatus = new List<int>
        {
            (int) StatusContingencia.Cancelando,
        };

        var idAutorizacao = 0;

        AutorizacoesPendentes itemAtual = null;

        try
        {
            while (true)
            {
                var (retorno, autorizacoesPendentes) = await SelectPendingDocuments((int)TipoProduto.CFe, BDCorrompido, idAutorizacao, dtLimite, lxStatus);

                if (retorno)
                    return true;

                if (autorizacoesPendentes == null)
                    return false;

                foreach (var db in autorizacoesPendentes)
                {
                    itemAtual = db;

                    if (MustPostponeRun(DateTime.Now))
                        return true;

                    idAutorizacao = db.Id_autorizacao;

                    _logger.LogAsDebug("Pendente", db, memberName: nameof(SATCancellingMoreThanOneHourAsync));

                    db.Lx_status = (int)StatusContingencia.CancelamentoPendente;

                    await _unitOfWork.AutorizacoesPendentesRepository.AtualizarAutorizacaoAsync(db);
                }
            }
        }
        catch (Exception ex)
        {
            await WriteExceptionLogAsync(ex, itemAtual);

            return false;
        }
    }

    /// <summary>
    /// Returns CFe items stuck in Envio past dtLimite to VendaPendente, for
    /// CFeSATProcessAutorization to resend. It returns true only on a stop.
    /// </summary>
    private async Task<bool> SATSendingMoreThanOneHourAsync(bool BDCorrompido, DateTime dtLimite)
    {
        var lxStatus = new List<int>
        {
            (int) StatusContingencia.Envio,
        };

        var idAutorizacao = 0;

        AutorizacoesPendentes itemAtual = null;

        try
        {
            while (true)
            {
                var (retorno, autorizacoesPendentes) = await SelectPendingDocuments((int)TipoProduto.CFe, BDCorrompido, idAutorizacao, dtLimite, lxStatus);

                if (retorno)
                    return true;

                if (autorizacoesPendentes == null)
                    return false;

                foreach (var db in autorizacoesPendentes)
                {
                    itemAtual = db;

                    if (MustPostponeRun(DateTime.Now))
                        return true;

                    idAutorizacao = db.Id_autorizacao;

                    _logger.LogAsDebug("Pendente", db, memberName: nameof(SATSendingMoreThanOneHourAsync));

                    db.Lx_status = (int)StatusContingencia.VendaPendente;

                    await _unitOfWork.AutorizacoesPendentesRepository.AtualizarAutorizacaoAsync(db);
                }
            }
        }
        catch (Exception ex)
        {
            await WriteExceptionLogAsync(ex, itemAtual);

            return false;
        }
    }

    /// <summary>
    /// Reads the next batch for a product and its statuses. It returns (true, null) on a stop. It
    /// returns (false, null) when nothing matches or the query fails, so callers end their step
    /// either way. Otherwise it returns (false, list). Example: cursor 250 in normal mode gives the
    /// first 100 matching rows with id above 250.
    /// </summary>
    private async ValueTask<(bool, List<AutorizacoesPendentes>)> SelectPendingDocuments(int idProduto, bool BDCorrompido, int idAutorizacao, DateTime dtLimite, List<int> lxStatus)
    {
        if (MustPostponeRun(DateTime.Now))
            return (true, null);

        var qtde = BDCorrompido ? 1 : 100;

        var query = _unitOfWork.AutorizacoesPendentesRepository.QueryContingenciaOff(idProduto);

        var queryListaItens = query.Where(f => f.Id_autorizacao > idAutorizacao && lxStatus.Contains(f.Lx_status));

        // Normal mode only picks items whose dataLimite is before dtLimite. Corrupt mode ignores
        // dataLimite and reads one row at a time.
        if (!BDCorrompido)
            queryListaItens = queryListaItens.Where(f => f.dataLimite < dtLimite);

        try
        {
            var listAutorizacoesPendentes = await queryListaItens.OrderBy(f => f.Id_autorizacao).Take(qtde).ToListAsync();

            if (listAutorizacoesPendentes.Count == 0) return (false, null);

            return (false, listAutorizacoesPendentes);
        }
        catch (Exception ex)
        {
            _logger.LogAsError(ex, memberName: nameof(SelectPendingDocuments));

            return (false, null);
        }
    }

    /// <summary>
    /// Returns NFC-e items stuck in Envio past dtLimite to VendaPendente, for
    /// NFCeProcessAutorization to resend. It returns true only on a stop.
    /// </summary>
    private async Task<bool> SendingMoreThanOneHourAsync(bool BDCorrompido, DateTime dtLimite)
    {
        var lxStatus = new List<int>
        {
            (int) StatusContingencia.Envio,
        };

        AutorizacoesPendentes itemAtual = null;

        try
        {
            var idAutorizacao = 0;

            while (true)
            {
                var (retorno, autorizacoesPendentes) = await SelectPendingDocuments((int)TipoProduto.NFCe, BDCorrompido, idAutorizacao, dtLimite, lxStatus);

                if (retorno)
                    return true;

                if (autorizacoesPendentes == null)
                    return false;

                foreach (var db in autorizacoesPendentes)
                {
                    if (MustPostponeRun(DateTime.Now))
                        return true;

                    idAutorizacao = db.Id_autorizacao;

                    _logger.LogAsDebug("Pendente", db, memberName: nameof(SendingMoreThanOneHourAsync));

                    db.Lx_status = (int)StatusContingencia.VendaPendente;

                    await _unitOfWork.AutorizacoesPendentesRepository.AtualizarAutorizacaoAsync(db);
                }
            }
        }
        catch (Exception ex)
        {
            await WriteExceptionLogAsync(ex, itemAtual);

            return false;
        }
    }

    /// <summary>
    /// Builds a compressed nfeProc document: the note XML is wrapped with an opening nfeProc tag
    /// carrying the note's versao value and followed by a protNFe block. That block holds the key
    /// from the infNFe Id without "NFe", plus dhRetorno, cStat and xMotivo from the query result.
    /// When XmlCompactado is empty, the XML argument is used as is. Any exception is logged and
    /// gives null.
    /// </summary>
    private string Transforma_XML_Distribuicao(string XML, RetornoPadrao oRetorno)
    {
        try
        {
            var NotaXML = string.IsNullOrEmpty(oRetorno.XmlCompactado) ? XML : oRetorno.XmlCompactado.DecodeToZIP();

            var versão = NotaXML.GetConteudoAtributoRecursivo("versao");

            var NFE_tag_inicio = @"<nfeProc versao=""" + versão + @""" xmlns=""http://www.portalfiscal.inf.br/nfe"">";

            var Prot_NFE = @"<protNFe versao=""" + versão + @""" xmlns=""http://www.portalfiscal.inf.br/nfe""><infProt><verAplic>Beltaro Mid-e</verAplic><chNFe>" + NotaXML.GetConteudoTag("infNFe").GetConteudoAtributoRecursivo("Id").Replace("NFe", "") + "</chNFe><dhRecbto>" + oRetorno.dhRetorno + "</dhRecbto><cStat>" + oRetorno.cStat + "</cStat><xMotivo>" + oRetorno.xMotivo + "</xMotivo></infProt></protNFe>";

            return (NFE_tag_inicio + NotaXML + Prot_NFE + "</nfeProc>").EncodeToZIP();
        }
        catch (Exception ex)
        {
            _logger.LogAsError(ex, ConfigurationMessages.FailInTransformXmlDistribuicao, memberName: nameof(Transforma_XML_Distribuicao));
        }

        return null;
    }

    /// <summary>
    /// Used for issuers with no SAP data. A note from before today is marked IgnorarEnvioSAP, which
    /// keeps it out of the SAP step, since that step selects only Pendente. A note from today is
    /// retried in 20 minutes. Example: a note dated yesterday is dropped, while one dated this
    /// morning is looked at again in 20 minutes.
    /// </summary>
    private async Task UpdateDateNextConsultationAsync(AutorizacoesPendentes item)
    {
        // verifica se a data da nota é da presente data
        if (item.data < DateTime.Today)
        {
            item.DataProximaConsulta = DateTime.Now;

            item.StatusSincronizacaoSAP = (int)StatusSincronizacaoSap.IgnorarEnvioSAP;
        }
        else
            item.DataProximaConsulta = DateTime.Now.AddMinutes(20);

        await _unitOfWork.AutorizacoesPendentesRepository.AtualizarAutorizacaoAsync(item);
    }

    /// <summary>
    /// Runs one pass. It clears stale JSON requests, runs the stuck-state recovery at most every 5
    /// minutes, then runs the NFC-e, CFe SAT and SAP steps. Any step that reports a stop ends the
    /// pass. The configuration is read before the try, so an error there is not caught here.
    /// </summary>
    private async Task VerificaContingenciaAsync()
    {
        var utilRetorno = new UtilCommon(_unitOfWork, _loggerAdapter);

        var config = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();

        var changeCustomPeriod = false;

        try
        {
            // MustPostponeRun is given the last full pass time. A true result stops the pass right
            // away and asks for the longer wait.
            var stopExecution = MustPostponeRun(LastExecutionDate);

            if (stopExecution)
            {
                changeCustomPeriod = true;

                return;
            }

            if (LogInformationDate < DateTime.Now.AddHours(-1))
            {
                var culturaAtual = new CultureInfo(Thread.CurrentThread.CurrentCulture.ToString());

                _logger.LogAsInformation($"Inicio  - versão arquivo {Environment.ProcessPath}: {InfrastructureUtil.Versao_Aplicativo(Environment.ProcessPath)} Compilado em {InfrastructureUtil.Data_Arquivo(1, Environment.ProcessPath)} versão arquivo {InfrastructureUtil.Versao_Aplicativo(Environment.ProcessPath)}", memberName: nameof(VerificaContingenciaAsync));

                _logger.LogAsInformation($"CULTURA ATUAL Nome: {culturaAtual.Name} Nome Pai: {culturaAtual.Parent.Name} Nome Exibido: {culturaAtual.DisplayName} Nome Inglês: {culturaAtual.EnglishName} Nome Nativo: {culturaAtual.NativeName} Calendário tipo: {culturaAtual.Calendar}", memberName: nameof(VerificaContingenciaAsync));

                _logger.LogAsInformation("Nome do Computador = " + Util.GetHostName() + " IP = " + Util.GetLocalIPAddress(), memberName: nameof(VerificaContingenciaAsync));

                LogInformationDate = DateTime.Now;
            }

            // JSON requests still pending 2 minutes after their date are treated as failed.
            // Example: at 10:05, a request from 10:02 is marked, while one from 10:04 is not.
            var dtBase = DateTime.Now.AddMinutes(-2);

            var BDCorrompido = utilRetorno.ValidaPastaBDCorrompido();

            stopExecution = await HistoricoSemProcessamentoAsync(BDCorrompido, dtBase);

            if (stopExecution)
            {
                changeCustomPeriod = true;

                return;
            }

            stopExecution = await NotasSemProcessamentoAsync(BDCorrompido, dtBase);

            if (stopExecution)
            {
                changeCustomPeriod = true;

                return;
            }

            // The recovery steps only touch items whose dataLimite is more than 5 minutes old.
            var dtLimite = DateTime.Now.AddMinutes(-5);

            // Both lists are rebuilt before the first step that reads them, so a URL that failed
            // in the last pass is probed again.
            urlSemComunicacao = [];

            urlAutenticada = [];

            // Corrupt mode forces the recovery steps to run in every pass.
            if (BDCorrompido)
                LastConsultationDate = DateTime.Now.AddDays(-1);

            if (LastConsultationDate < DateTime.Now.AddMinutes(-5))
            {
                LastConsultationDate = DateTime.Now;

                stopExecution = await SendingMoreThanOneHourAsync(BDCorrompido, dtLimite);

                if (stopExecution)
                {
                    changeCustomPeriod = true;

                    return;
                }

                stopExecution = await CancellingMoreThanOneHourAsync(BDCorrompido, dtLimite);

                if (stopExecution)
                {
                    changeCustomPeriod = true;

                    return;
                }

                stopExecution = await DisablingMoreThanOneHourAsync(BDCorrompido, dtLimite);

                if (stopExecution)
                {
                    changeCustomPeriod = true;

                    return;
                }

                stopExecution = await SATSendingMoreThanOneHourAsync(BDCorrompido, dtLimite);

                if (stopExecution)
                {
                    changeCustomPeriod = true;

                    return;
                }

                stopExecution = await SATCancellingMoreThanOneHourAsync(BDCorrompido, dtLimite);

                if (stopExecution)
                {
                    changeCustomPeriod = true;

                    return;
                }
            }

            var qtdnotassucesso = 0;

            // The send steps use a 1-minute cutoff. Example: an item pushed at 10:00 to a
            // dataLimite of 10:05 is picked again once now minus 1 minute is past 10:05, that is
            // after 10:06.
            dtLimite = DateTime.Now.AddMinutes(-1);

            // The history row takes the step's start time, and it is saved only when the step
            // counted at least one document.
            var hist = new ComunicacoesHist { tipoComunicacao = "Contingência NFC-e", data = DateTime.Now };

            (stopExecution, qtdnotassucesso) = await NFCeProcessAutorization(BDCorrompido, dtLimite);

            await WriteHistoricoComunicacaoAsync(hist, qtdnotassucesso);

            if (stopExecution)
            {
                changeCustomPeriod = true;

                return;
            }

            qtdnotassucesso = 0;

            hist = new ComunicacoesHist { tipoComunicacao = "Contingência CFe SAT", data = DateTime.Now };

            (stopExecution, qtdnotassucesso) = await CFeSATProcessAutorization(BDCorrompido, dtLimite);

            await WriteHistoricoComunicacaoAsync(hist, qtdnotassucesso);

            if (stopExecution)
            {
                changeCustomPeriod = true;

                return;
            }

            // The SAP step compares DataProximaConsulta against the current time.
            dtLimite = DateTime.Now;

            hist = new ComunicacoesHist { tipoComunicacao = "Integração SAP de CFe SAT", data = DateTime.Now };

            var transferDataToRepositoryResolve = new TransferDataToRepositoryResolve(_unitOfWork, _loggerAdapter);

            (stopExecution, qtdnotassucesso) = await IntegracaoSAPProcessAutorization(config, transferDataToRepositoryResolve, BDCorrompido, dtLimite);

            await WriteHistoricoComunicacaoAsync(hist, qtdnotassucesso);

            if (stopExecution)
            {
                changeCustomPeriod = true;

                return;
            }

            // Set only when every step has run without a stop or an exception.
            LastExecutionDate = DateTime.Now;
        }
        catch (Exception ex)
        {
            // Errors that escape the steps are recorded without an item, so no date is pushed.
            await WriteExceptionLogAsync(ex, null);
        }
        finally
        {
            if (changeCustomPeriod)
            {
                // When any step stops early because MustPostponeRun said so, the base worker is
                // asked to wait 65000 ms (65 s) instead of the 60000 ms interval from
                // IntervalConfiguration. A normal or failed full pass keeps the regular interval.
                WaitCustomPeriod(65000);
            }
        }
    }

    /// <summary>
    /// Saves a failure history row with qtdeNotas 1 and sucesso 0. When an item is given, it then
    /// pushes DataProximaConsulta 60 minutes (SAP step) or dataLimite 5 minutes (other steps) and
    /// saves the item. Example: note 123 series 1 gives a message starting "Nota 123 Série 1 não
    /// pode ser processada." followed by the exception text. Errors while saving are only logged.
    /// </summary>
    private async Task WriteExceptionLogAsync(Exception exception, AutorizacoesPendentes item, bool changeDataProximaConsulta = false)
    {
        _logger.LogAsError(exception, memberName: nameof(WriteExceptionLogAsync));

        var mensagem = "Falha no processamento ";

        if (item != null)
            mensagem = $"Nota {item.numeroNota} Série {item.serie} não pode ser processada. ";

        var hist = new ComunicacoesHist
        {
            tipoComunicacao = "Falha de Processamento",
            dataRetorno = DateTime.Now,
            sucesso = 0,
            qtdeNotas = 1,
            erro = mensagem + " " + exception.Message
        };

        try
        {
            await _unitOfWork.ComunicacoesHistRepository.SalvarAsync(hist);

            if (item == null) return;

            if (changeDataProximaConsulta)
                item.DataProximaConsulta = DateTime.Now.AddMinutes(60);
            else
                item.dataLimite = DateTime.Now.AddMinutes(5);

            await _unitOfWork.AutorizacoesPendentesRepository.AtualizarAutorizacaoAsync(item);
        }
        catch (Exception ex)
        {
            _logger.LogAsError(ex, memberName: nameof(WriteExceptionLogAsync));
        }
    }

    /// <summary>
    /// Saves a success row with the number of documents. A count of zero writes nothing, and a save
    /// error is only logged.
    /// </summary>
    private async Task WriteHistoricoComunicacaoAsync(ComunicacoesHist hist, int qtdnotassucesso)
    {
        if (qtdnotassucesso == 0) return;

        try
        {
            hist.dataRetorno = DateTime.Now;

            hist.sucesso = 1;

            hist.qtdeNotas = qtdnotassucesso;

            await _unitOfWork.ComunicacoesHistRepository.SalvarAsync(hist);
        }
        catch (Exception ex)
        {
            _logger.LogAsError(ex, memberName: nameof(WriteHistoricoComunicacaoAsync));
        }
    }

    /// <summary>
    /// Logs the start and end around one contingency pass.
    /// </summary>
    protected override async Task ExecuteRecurrenceAsync(CancellationToken stoppingToken)
    {
        _logger.LogAsInformation("Verifica Contingencia (START)", memberName: nameof(ExecuteRecurrenceAsync));

        await VerificaContingenciaAsync();

        _logger.LogAsInformation("Verifica Contingencia (END)", memberName: nameof(ExecuteRecurrenceAsync));

        await Task.CompletedTask;
    }

    /// <summary>
    /// This is the regular wait between passes. A pass that stops early asks the base worker for a
    /// custom 65 s wait instead.
    /// </summary>
    protected override TimeSpan IntervalConfiguration()
    {
        return TimeSpan.FromMilliseconds(60000);
    }
}
