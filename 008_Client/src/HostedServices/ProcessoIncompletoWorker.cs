/*
 * Runs once a minute as a recurring background job that recovers NFC-e notes left unfinished. Each
 * pass goes through four steps in order: notes stuck in sending go back to awaiting, awaiting
 * notes are resubmitted, sent or cancelled notes are queried so their XML reaches an SAP
 * repository, and old crash files become new awaiting records. All steps share the base class's
 * unit of work and one ComunicacoesHist object, which each step overwrites before saving. Queries
 * page by ascending id_nota, and each batch starts after the last id seen. A corrupted database
 * folder drops batches to one note and removes the age filters.
 */
using Client.VALNENEX;
using Client.VALNENEX.Model;
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Extensions;
using Client.Infrastructure;
using Client.Infrastructure.Services;
using Client.Interfaces.Workers;
using Client.Models.RequestPayload;
using Client.Tools.IO;
using DanfeGenerator.Interfaces;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using MidaZa.Domain.Models.RequestPayload.Consulta;
using Microsoft.EntityFrameworkCore;
using System.Text;

namespace Client.HostedServices;

public class ProcessoIncompletoWorker : BackgroundRecurrentWorker
{
    private readonly IAutorizacaoNfCe _autorizacaoNfceWorker;
    private readonly ILoggerAdapter _loggerAdapter;

    public ProcessoIncompletoWorker(Microsoft.Extensions.Logging.ILogger<ProcessoIncompletoWorker> logger,
                                  IServiceScopeFactory serviceScopeFactory,
                                  IHttpClientEvo httpClientEvo,
                                  IAutorizacaoNfCe autorizacaoNfceWorker) :
        base(logger, serviceScopeFactory, httpClientEvo)
    {
        // Wraps the framework logger so the helpers that take an ILoggerAdapter (UtilCommon, NFCe,
        // TransferDataToRepositoryResolve) log through the same logger.
        this._loggerAdapter = new LoggerDelegate(logger);
        this._autorizacaoNfceWorker = autorizacaoNfceWorker;
    }

    protected override async Task ExecuteRecurrenceAsync(CancellationToken stoppingToken)
    {
        this._logger.LogAsInformation("Processo incompleto (START)");

        await ProcessoIncompletoStartAsync();

        this._logger.LogAsInformation("Processo incompleto (END)");

        await Task.CompletedTask;
    }

    protected override TimeSpan IntervalConfiguration()
    {
        // 60000 ms is one minute between recurrences.
        return TimeSpan.FromMilliseconds(60000);
    }

    private async Task ProcessoIncompletoStartAsync()
    {
        UtilCommon utilCommon = new(this._unitOfWork, this._loggerAdapter);

        // When the last execution date calls for postponing, the pass waits another 60 s and does
        // nothing else, and LastExecutionDate stays unchanged.
        if (this.MustPostponeRun(ClientParameters.ProcessoIncompleto.LastExecutionDate))
        {
            this.WaitCustomPeriod(60000);
            return;
        }

        // This flag is passed to every paging step.
        bool dataBaseCorrompido = utilCommon.ValidaPastaBDCorrompido();

        // One history object serves all steps, and a later step overwrites the fields an earlier
        // step left.
        ComunicacoesHist hist = new()
        {
            tipoComunicacao = "Processo Incompleto NFC-e",
            data = DateTime.Now
        };
        // An exception escaping any step stops the remaining steps for this pass. It is recorded
        // in the catch below.
        try
        {
            await SendingMoreThanOneHourAsync(dataBaseCorrompido);

            await SendsIncompletProcessToEvoAsync(dataBaseCorrompido, hist);

            await IntegrationWithSAPAsync(hist, dataBaseCorrompido);

            await TryAuthorizeWithCrashAsync(hist);
        }
        catch (Exception ex)
        {
            // The message goes to the corruption check before the failure is recorded in history.
            ValidateDataBaseCorrompidoHelper.CheckDataBaseCorrompido(ex.Message);

            hist.dataRetorno = DateTime.Now;
            hist.sucesso = 0;
            hist.erro = ex.Message;
            await this._unitOfWork.ComunicacoesHistRepository.SalvarAsync(hist);
            this._logger.LogAsError(ex, "Erro inesperado");
        }
        // Set after both a completed pass and a caught failure, so the next postpone check counts
        // from the end of this pass.
        ClientParameters.ProcessoIncompleto.LastExecutionDate = DateTime.Now;
    }

    /// <summary>
    /// Turns *.txt crash files older than two minutes into awaiting NotaProcessoIncompleto rows, or
    /// resubmits them directly when they are offline-contingency notes. The second line of each
    /// file holds the AutorizaNf JSON.
    /// </summary>
    private async Task TryAuthorizeWithCrashAsync(ComunicacoesHist hist)
    {
        int notasSuccessQuantity = 0;
        // Crash files are read as Windows-1252 text.
        var encoding1252 = CodePagesEncodingProvider.Instance.GetEncoding(1252);
        // Files written in the last two minutes are left for a later run.
        DateTime data = DateTime.Now.AddMinutes(-2);
        string sDiretorio = AppDirectories.Crash;

        try
        {
            if (Directory.Exists(sDiretorio))
            {
                this._logger.LogAsInformation("Executando arquivos com Crash");
                DirectoryInfo di = new(sDiretorio);
                FileInfo[] fi = di.GetFiles("*.txt");

                //Iterando sobre cada arquivo com crash
                for (int iFor = 0; iFor < fi.Length; iFor++)
                {
                    // The path is built by plain concatenation, so AppDirectories.Crash must end
                    // with a directory separator.
                    if (File.GetLastWriteTime(sDiretorio + fi[iFor].Name) >= data)
                        continue;

                    // Counted before reading, so qtdeNotas includes empty files, files whose
                    // emitter is unknown and contingency resubmissions.
                    notasSuccessQuantity++;
                    string? JsonAutorizaNfce = await File.ReadAllTextAsync(sDiretorio + fi[iFor].Name, encoding1252);
                    if (string.IsNullOrWhiteSpace(JsonAutorizaNfce))
                        continue;

                    // Arq[1] needs the file to have at least two lines separated by the platform
                    // newline.
                    string[] Arq = JsonAutorizaNfce.Split(Environment.NewLine);

                    AutorizaNf? autorizaNfce = JsonSerializerHelper.Deserialize<AutorizaNf>(Arq[1]);
                    Emit? emitente = await this._unitOfWork.EmitRepository.GetEmitByCNPJAsync(autorizaNfce.CNPJ);
                    // Without a registered emitter the file stays on disk and is tried again every
                    // run.
                    if (emitente == null)
                        continue;

                    // DANFE generation and XML return are switched off for recovered notes.
                    autorizaNfce.GeraDanfe = false;
                    autorizaNfce.GeraDanfe56mm = false;
                    autorizaNfce.DevolveXml = false;
                    // ProcessaContingenciaAsync returns true after it resubmits an offline-contingency
                    // note and deletes its file, so the code below is skipped for that note.
                    bool continua = await this.ProcessaContingenciaAsync(autorizaNfce, sDiretorio + fi[iFor].Name);
                    if (continua)
                        continue;

                    // The row starts as AguardandoEnvio with SAP status NaoIniciado. Its data is
                    // now, so SendsIncompletProcessToEvoAsync picks it up only in a later run,
                    // once it is older than two minutes.
                    NotaProcessoIncompleto Nota = new()
                    {
                        id_produto = TipoProduto.ClientNFCe.GetHashCode(),
                        data = DateTime.Now,
                        numeroNota = autorizaNfce.nNF.ToString()
                    };
                    Nota.serie = autorizaNfce.serie.ToString();
                    Nota.lx_status_nota = StatusNotaProcessoIncompleto.AguardandoEnvio.GetHashCode();
                    Nota.id_emit = emitente.Id_emit;
                    Nota.tpAmb = (int)autorizaNfce.TpAmb;
                    Nota.StatusSincronizacaoSAP = StatusSincronizacaoSap.NaoIniciado.GetHashCode();
                    Nota.DataProximaConsulta = DateTime.Now;

                    await this._unitOfWork.NotaProcessoIncompletoRepository.SalvarNotaProcessoIncompletoAsync(Nota);

                    // Deleta o json após ser tentando salvar no banco
                    File.Delete(sDiretorio + fi[iFor].Name);
                }
            }
        }
        finally
        {
            // The finally block runs even when an exception escapes. For example, with three old
            // files and a failure on the third, hist is saved with qtdeNotas 3 and sucesso 1. The
            // outer catch then sets sucesso 0 and saves it again.
            hist.tipoComunicacao = "Recuparando XML com crash";
            hist.dataRetorno = DateTime.Now;
            hist.sucesso = 1;
            hist.qtdeNotas = notasSuccessQuantity;
            if (notasSuccessQuantity > 0)
            {
                await this._unitOfWork.ComunicacoesHistRepository.SalvarAsync(hist);
            }
        }
    }

    /// <summary>
    /// Notes in Enviando whose data is more than five minutes old are reset to AguardandoEnvio so
    /// the next step resends them. With a corrupted database, every Enviando note is reset whatever
    /// its age.
    /// </summary>
    private async Task SendingMoreThanOneHourAsync(bool dataBaseCorrompido)
    {
        int idNota = 0;
        int statusEnviando = StatusNotaProcessoIncompleto.Enviando.GetHashCode();
        DateTime dtLimite = DateTime.Now.AddMinutes(-5);

        // Batch size is one note when the database is flagged corrupted, otherwise 100.
        var qtdeNotasProcessar = dataBaseCorrompido ? 1 : 100;

        while (true)
        {
            var query = this._unitOfWork.NotaProcessoIncompletoRepository.GetQuery()
                                        .Where(f => f.id_nota > idNota && f.lx_status_nota == statusEnviando);

            if (!dataBaseCorrompido)
            {
                query = query.Where(f => f.data < dtLimite);
            }

            // Ordering by id_nota together with the id_nota > idNota filter makes each query
            // return the next page. The loop ends on the first empty page.
            List<NotaProcessoIncompleto> Notas = [.. query.OrderBy(f => f.id_nota).Take(qtdeNotasProcessar)];
            if (Notas.Count == 0)
            {
                break;
            }
            foreach (NotaProcessoIncompleto Nota in Notas)
            {
                idNota = Nota.id_nota;
                this._logger.LogAsTrace("Nota enviando há mais de uma hora.", Nota, memberName: nameof(SendingMoreThanOneHourAsync));
                Nota.lx_status_nota = StatusNotaProcessoIncompleto.AguardandoEnvio.GetHashCode();
                await this._unitOfWork.NotaProcessoIncompletoRepository.AtualizarNotaProcessoIncompletoAsync(Nota);
            }
        }
    }

    /// <summary>
    /// Resubmits AguardandoEnvio notes older than two minutes. Before each one, it authorizes the
    /// offline-contingency note that the note replaces, if that note is still pending.
    /// </summary>
    private async Task SendsIncompletProcessToEvoAsync(bool dataBaseCorrompido, ComunicacoesHist hist)
    {
        NFCe nFCe = null;

        int ultimoIdNota = 0;
        DateTime dtLimite = DateTime.Now.AddMinutes(-2);

        var qtdeNotasProcessar = dataBaseCorrompido ? 1 : 100;

        int qtdnotassucesso = 0;

        this._logger.LogAsInformation("Selecionando Processo Incompleto Pendentes");
        while (true)
        {
            // Checked before every batch. A postponed run returns at once and leaves the remaining
            // notes for a later pass.
            if (this.MustPostponeRun(DateTime.Now))
            {
                return;
            }

            var notas = this.GetNotasPendingStatus(ultimoIdNota, qtdeNotasProcessar, dtLimite, dataBaseCorrompido);
            if (notas.Count == 0)
            {
                break;
            }

            foreach (var item in notas)
            {
                ultimoIdNota = item.id_nota;

                await CheckPendingContingencyAsync(item);

                // Created on first use and reused for all notes.
                nFCe ??= new NFCe(this._unitOfWork, this._loggerAdapter);
                await nFCe.AutorizaProcessoIncompletoAsync(item.id_nota);

                // Counts each note handed to AutorizaProcessoIncompletoAsync without looking at
                // its outcome. An exception there goes up to the caller's catch.
                qtdnotassucesso++;
            }

            // hist is saved after every batch with the running total. For example, 150 notes give
            // one save with 100 and another with 150.
            hist.dataRetorno = DateTime.Now;
            hist.sucesso = 1;
            hist.qtdeNotas = qtdnotassucesso;
            if (qtdnotassucesso > 0)
            {
                await this._unitOfWork.ComunicacoesHistRepository.SalvarAsync(hist);
            }
        }
    }

    /// <summary>
    /// Queries Enviada or Cancelada notes whose SAP status is Pendente and transfers the XML of
    /// final cancellations or inutilizations to the emitter's SAP endpoint. It then updates each
    /// note's SAP status and next query time.
    /// </summary>
    private async Task IntegrationWithSAPAsync(ComunicacoesHist hist, bool dataBaseCorrompido)
    {
        int idEmit = 0;
        int ultimoIdNota = 0;
        int qtdnotassucesso = 0;

        Configuracoes? config = await this._unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();
        // Yesterday at 00:00. Without the corruption flag, only notes whose DataProximaConsulta is
        // earlier than that are selected.
        DateTime dtUltimaConsulta = DateTime.Today.AddDays(-1);
        Emit emissor = new();
        DadosEmissor? dadosEmissor = null;
        int iEnviado = StatusNotaProcessoIncompleto.Enviada.GetHashCode();
        int iCancelado = StatusNotaProcessoIncompleto.Cancelada.GetHashCode();
        int iStatusSincronizacaoSAP = StatusSincronizacaoSap.Pendente.GetHashCode();
        bool bExecutaConsulta = false; 

        TransferDataToRepositoryResolve transferDataToRepositoryResolve = new TransferDataToRepositoryResolve(_unitOfWork, _loggerAdapter);
        NFCe nFCe = null;

        _logger.LogAsInformation("Selecionando Sincronização SAP");
        while (true)
        {
            if (this.MustPostponeRun(DateTime.Now))
            {
                return;
            }

            var query = this._unitOfWork.NotaProcessoIncompletoRepository.GetQuery().Where(f => f.id_nota > ultimoIdNota && (f.lx_status_nota == iEnviado || f.lx_status_nota == iCancelado)
            && f.StatusSincronizacaoSAP == iStatusSincronizacaoSAP);

            if (!dataBaseCorrompido)
            {
                query = query.Where(f => f.DataProximaConsulta < dtUltimaConsulta);
            }

            List<NotaProcessoIncompleto> notas = [.. query.OrderBy(f => f.id_nota).Take(100)];

            if (notas.Count == 0)
            {
                break;
            }

            foreach (var item in notas)
            {
                ultimoIdNota = item.id_nota;    

                // The emitter and its settings are reloaded only when id_emit differs from the
                // previous note's. Notes are ordered by id_nota, not by emitter.
                if (idEmit != item.id_emit.Value)
                {
                    idEmit = item.id_emit.Value;

                    emissor = await _unitOfWork.EmitRepository.GetEmissorByIdAsync(item.id_emit ?? 0);                   

                    bExecutaConsulta = false;

                    if (emissor != null)
                    {
                        dadosEmissor = JsonSerializerHelper.Deserialize<DadosEmissor>(emissor.dadosEmissor);                        
                        // The SAP query runs only when the emitter exists and has a non-empty
                        // Endereco_API_SAP.
                        bExecutaConsulta = !string.IsNullOrEmpty(dadosEmissor?.Endereco_API_SAP);                        
                    }
                }
                                
                // Without an SAP address, notes dated before today are marked Falha. Today's notes
                // keep Pendente and get a next query time 20 minutes ahead.
                if (!bExecutaConsulta)
                {
                    if (item.data < DateTime.Today)
                    {
                        item.DataProximaConsulta = DateTime.Now;
                        item.StatusSincronizacaoSAP = StatusSincronizacaoSap.Falha.GetHashCode();
                    }
                    else
                        item.DataProximaConsulta = DateTime.Now.AddMinutes(20);

                    await _unitOfWork.NotaProcessoIncompletoRepository.AtualizarNotaProcessoIncompletoAsync(item);
                }
                else
                {
                    this._logger.LogAsTrace("Nota sendo processada.", item);
                    try
                    {
                        DadosConsulta consulta = new()
                        {
                            Cnpj = emissor.CNPJ,
                            NNF = long.Parse(item.numeroNota),
                            Serie = int.Parse(item.serie),
                            DevolveXml = true
                        };

                        nFCe ??= new NFCe(this._unitOfWork, this._loggerAdapter);

                        RetornoPadrao consultaRetorno = await nFCe.ConsultaSAPAsync(consulta, item.URL_Autorizacao);

                        string XML = "";
                        string XML_Evento = "";

                        // Only final cancellation or inutilization status codes lead to an SAP
                        // transfer. Any other result, including a null return, reschedules the
                        // note Tempo_Nova_Consulta + 1 minutes ahead, so a value of 5 gives 6
                        // minutes.
                        if (consultaRetorno != null &&
                            (ConstsCommon.CodStatusFinalCancelamento.Contains(consultaRetorno.cStat) || ConstsCommon.CodStatusFinalInutilizacao.Contains(consultaRetorno.cStat)))
                        {
                            UtilCommon.DefineXML(consultaRetorno, ref XML, ref XML_Evento);
                        }
                        else
                        {
                            item.DataProximaConsulta = DateTime.Now.AddMinutes(dadosEmissor.Tempo_Nova_Consulta + 1);
                            await this._unitOfWork.NotaProcessoIncompletoRepository.AtualizarNotaProcessoIncompletoAsync(item);
                            continue;
                        }

                        DataNotaClient DataNota = new()
                        {
                            GravarNovoRegistro = true,
                            TipoIntegracao = config.TipoIntegracao,
                            EnderecoApiSap = dadosEmissor.Endereco_API_SAP,
                            IdProduto = TipoProduto.ClientNFCe.GetHashCode(),
                            CodStatusSefaz = consultaRetorno.cStat
                        };

                        // The main XML goes first, as GravarAutorizadaEInutilizada for
                        // inutilization codes and GravarAutorizada otherwise. If that transfer
                        // does not finish, XML_Evento is cleared so the event is not sent on its
                        // own.
                        if (!string.IsNullOrEmpty(XML))
                        {                                                                               
                            DataNota.Xml = XML;

                            if (ConstsCommon.CodStatusFinalInutilizacao.Contains(consultaRetorno.cStat))
                            {
                                DataNota.TipoProcessamento = TipoProcessamento.GravarAutorizadaEInutilizada.GetHashCode();
                            }
                            else
                            {
                                DataNota.TipoProcessamento = TipoProcessamento.GravarAutorizada.GetHashCode();
                            }
                            await transferDataToRepositoryResolve.TryTransferXmlToSAPRepositoryAsync(DataNota);

                            if (DataNota.ProcessoFinalizado)
                            {
                                item.DataProximaConsulta = DateTime.Now;
                                item.StatusSincronizacaoSAP = StatusSincronizacaoSap.Gravada.GetHashCode();
                                qtdnotassucesso++;
                            }
                            else
                            {
                                XML_Evento = null;
                                item.StatusSincronizacaoSAP = StatusSincronizacaoSap.Pendente.GetHashCode();
                            }
                        }

                        // The event goes as a separate GravarEvento transfer on the same DataNota.
                        // When both transfers finish, the note is counted twice in
                        // qtdnotassucesso.
                        if (!string.IsNullOrEmpty(XML_Evento))
                        {
                            DataNota.XmlEvento = XML_Evento;

                            DataNota.TipoProcessamento = TipoProcessamento.GravarEvento.GetHashCode();

                            await transferDataToRepositoryResolve.TryTransferXmlToSAPRepositoryAsync(DataNota);

                            if (DataNota.ProcessoFinalizado)
                            {
                                item.DataProximaConsulta = DateTime.Now;
                                item.StatusSincronizacaoSAP = StatusSincronizacaoSap.Gravada.GetHashCode();
                                qtdnotassucesso++;
                            }
                            else
                            {
                                item.StatusSincronizacaoSAP = StatusSincronizacaoSap.Pendente.GetHashCode();
                            }
                        }
                        await this._unitOfWork.NotaProcessoIncompletoRepository.AtualizarNotaProcessoIncompletoAsync(item);
                    }
                    catch (Exception ex)
                    {
                        // A failure is recorded in hist with this note's number and series, and
                        // the note's data is moved 60 minutes ahead. The loop then goes on with
                        // the next note.
                        hist.dataRetorno = DateTime.Now;
                        hist.sucesso = 0;
                        hist.qtdeNotas = 1;
                        hist.erro = "Nota " + item.numeroNota + " Série " + item.serie + " não pode ser processada. " + ex.Message;
                        await this._unitOfWork.ComunicacoesHistRepository.SalvarAsync(hist);
                        item.data = DateTime.Now.AddMinutes(60);
                        await this._unitOfWork.NotaProcessoIncompletoRepository.AtualizarNotaProcessoIncompletoAsync(item);
                        this._logger.LogAsError(ex, "Erro inesperado");
                    }
                }
            }

            hist.dataRetorno = DateTime.Now;
            hist.sucesso = 1;
            hist.qtdeNotas = qtdnotassucesso;
            if (qtdnotassucesso > 0)
            {
                await this._unitOfWork.ComunicacoesHistRepository.SalvarAsync(hist);
            }

        }
    }

    /// <summary>
    /// Returns false for anything but offline contingency. Otherwise it deletes the crash file,
    /// resubmits the note through IAutorizacaoNfCe with schema checking off and returns true, so
    /// the caller creates no record.
    /// </summary>
    private async Task<bool> ProcessaContingenciaAsync(AutorizaNf autorizaNfce, string fileName)
    {
        if (autorizaNfce.tpEmis != TipoEmissao.contingencia_off_line.GetHashCode())
        {
            return false;
        }

        File.Delete(fileName);

        autorizaNfce.CheckSchema = false;

        await this._autorizacaoNfceWorker.ExecuteAsync(autorizaNfce);
        return true;
    }

    /// <summary>
    /// Applies only to notes with a numeroNotaSubs. It looks for a pending or sending
    /// offline-contingency authorization with the same emitter, number and series, and authorizes
    /// it through NFCe.
    /// </summary>
    private async Task CheckPendingContingencyAsync(NotaProcessoIncompleto item)
    {
        if (string.IsNullOrWhiteSpace(item.numeroNotaSubs))
        {
            return;
        }

        int iPendenteCont = StatusContingencia.PendenteAutorizar.GetHashCode();
        int iEnviandoCont = StatusContingencia.EnviandoAutorizar.GetHashCode();

        // Parsing and reprinting strips leading zeros, so "000123" becomes "123" before matching.
        string iNumeroNota = long.Parse(item.numeroNotaSubs).ToString();
        string iSerieNota = int.Parse(item.serieSubs).ToString();

        var resultado = await this._unitOfWork.AutorizacoesPendentesRepository.QueryContingenciaOff((int)TipoProduto.ClientNFCe)
            .FirstOrDefaultAsync(w => w.Id_emit == item.id_emit && w.numeroNota == iNumeroNota
            && w.serie == iSerieNota
            && (w.Lx_status == iPendenteCont || w.Lx_status == iEnviandoCont), default);

        if (resultado == null)
        {
            return;
        }

        NFCe nFCe = new NFCe(this._unitOfWork, this._loggerAdapter);
        await nFCe.AutorizaContingenciaAsync(resultado.Id_autorizacao);
    }

    /// <summary>
    /// Returns up to iQTDE AguardandoEnvio notes after iUltimo_ID, in id order. The age limit
    /// applies only when the database is not flagged corrupted.
    /// </summary>
    private List<NotaProcessoIncompleto> GetNotasPendingStatus(int iUltimo_ID, int iQTDE, DateTime dtLimite, bool dataBaseCorrompido)
    {
        var query = this._unitOfWork.NotaProcessoIncompletoRepository.GetQuery()
                                    .Where(f => f.id_nota > iUltimo_ID && f.lx_status_nota == StatusNotaProcessoIncompleto.AguardandoEnvio.GetHashCode());

        if (!dataBaseCorrompido)
        {
            query = query.Where(f => f.data < dtLimite);
        }

        var notas = new List<NotaProcessoIncompleto>();

        notas.AddRange([.. query.OrderBy(f => f.id_nota)
                                       .Take(iQTDE)]);

        return notas;
    }
}
