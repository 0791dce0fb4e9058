/*
 * Every six hours, processes queued financial-reconciliation events (ConciliacaoPendente rows) in
 * batches, sending each to UtilCommon.AutorizaECONFAsync at the URL of the latest Comunicacao. A
 * pass first moves rows stuck in Enviando for over an hour to Offline. It then selects pending
 * rows older than an hour, marks each one Enviando and submits it. Outcomes go to
 * ComunicacoesHist, and ClientParameters.Processar.LastExecutionDateEconf is stamped at the end.
 * When the corrupted-database folder check reports true, batches shrink to one row and the age
 * filters are dropped.
 */
#nullable disable

using MidaZa.Domain.Models.RequestPayload.Inutilizacao;
using MidaZa.Domain.Models.RequestPayload.Cancelamento;

using System;
using System.Linq.Expressions;
using System.Collections.Generic;
using Client.VALNENEX;
using Client.VALNENEX.Domains;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Client.Common;
using MidaZa.Domain.Models.RequestPayload;
using System.Linq;
using Client.Extensions;
using Client.Common.Helpers;
using Client.Common.Models;
using Client.Common.External.Model;
using Client.Infrastructure.Services;
using Client.Infrastructure;
using System.Threading;
using Microsoft.Extensions.DependencyInjection;
using Client.Common.Interfaces;

namespace Client.HostedServices
{
    public class ProcessarConciliacaoFinanceiraWorker : BackgroundRecurrentWorker
    {

        private async Task AlteraStatusEventoConciliacaoFinanceiraAsync(DadosConciliacaoFinanceira dadosEconf, StatusSincronizacaoMid status)
        {
            // The CNPJ is derived from the access key and, with the protocol, locates the row to
            // update. Data is reset to now, which restarts the one-hour clock used by both
            // selection queries.
            string cnpj = UtilCommon.GetCNPJByChave(dadosEconf.ChNFe);
            var conciliacao = await this._unitOfWork.ConciliacaoPendenteRepository.GetConciliacaoPendenteByProtocoloECnpjAsync(dadosEconf.Protocolo, cnpj);
            conciliacao.LxStatus = (int)status;
            conciliacao.Data = DateTime.Now;

            await this._unitOfWork.ConciliacaoPendenteRepository.AtualizaConciliacaoAsync(conciliacao);
        }

        private async Task AtualizarConciliacoesAposUmaHoraAsync(int status, int quantidadeMax, DateTime dtLimite, bool BDCorrompido)
        {
            try
            {
                // Rows in the given status (Enviando from the caller) are forced to Offline once
                // their Data is older than dtLimite. With BDCorrompido the age filter is skipped,
                // so any row in that status qualifies.
                var queryResult = this._unitOfWork.ConciliacaoPendenteRepository.GetQuery().Where(f => f.LxStatus == status);
                if (!BDCorrompido)
                {
                    queryResult = queryResult.Where(f => f.Data < dtLimite);
                }



                // Lowest IdConciliacaoPendente first, capped at quantidadeMax, which is 100
                // normally and 1 when BDCorrompido.
                var conciliacoes = queryResult.OrderBy(f => f.IdConciliacaoPendente)
                                              .Take(quantidadeMax)
                                              .ToList();

                if (conciliacoes.Count == 0)
                {
                    return;
                }

                foreach (var conciliacao in conciliacoes)
                {
                    this.LogAsInformation("Nota enviando há mais de uma hora.", conciliacao);
                    // Only LxStatus changes here, and Data keeps its old value.
                    conciliacao.LxStatus = StatusSincronizacaoMid.Offline.GetHashCode();
                    await this._unitOfWork.ConciliacaoPendenteRepository.AtualizaConciliacaoAsync(conciliacao);
                }
            }
            catch (Exception ex)
            {
                this.LogAsError(ex, "Erro ao atualizar conciliações");
                // Normally the error goes to the caller's outer catch, which records a failed
                // history row. In corrupted-database mode it is only logged, so the pass can still
                // try the pending rows.
                if (!BDCorrompido)
                {
                    throw;
                }
            }
        }

        private async Task<List<ConciliacaoPendente>> ObterConciliacoesPendentesAsync(int quantidade, DateTime dtLimite, bool BDCorrompido)
        {
            // The pending set gets the same optional age filter, ordering and cap as the stale-row
            // query.
            var queryResult = await this._unitOfWork.ConciliacaoPendenteRepository.GetConciliacoesStatusPendentesAsync();
            if (!BDCorrompido)
            {
                queryResult = queryResult.Where(f => f.Data < dtLimite);
            }

            var conciliacoes = new List<ConciliacaoPendente>();
            conciliacoes.AddRange(queryResult.OrderBy(f => f.IdConciliacaoPendente)
                                              .Take(quantidade));
            return conciliacoes;
        }

        private async Task ProcessarconciliacaoPendenteRepositoryAsync()
        {
            var logger = new LoggerDelegate(this._logger);
            // Computed before any postponement wait, so the cutoff stays one hour before the pass
            // started. A pass starting at 14:30 selects rows dated before 13:30.
            DateTime dtLimite = DateTime.Now.AddMinutes(-60);
            var util_common = new UtilCommon(this._unitOfWork, logger, base._httpClientEvo);

            // Unlike the other workers, a postponed run here waits and then carries on. It waits
            // 3,600,000 ms (one hour) through WaitCustomPeriod when no recurrence period is set,
            // and otherwise calls Wait on the current RecurrencePeriod.
            if (MustPostponeRun(ClientParameters.ProcessoIncompleto.LastExecutionDate))
            {
                if (Cycles.RecurrencePeriod == TimeSpan.Zero)
                {
                    WaitCustomPeriod(3600000);
                }
                else
                {
                    Cycles.RecurrencePeriod.Wait();
                }
            }

            var BDCorrompido = util_common.ValidaPastaBDCorrompido();

            var hist = new ComunicacoesHist
            {
                tipoComunicacao = "Processar evento conciliação financeira",
                data = DateTime.Now,
            };
            try
            {
                // One row per pass in corrupted-database mode, 100 otherwise.
                int quantidadeMaximaNotas = BDCorrompido ? 1 : 100;
                int quantidadeConciliacoesSucesso = 0;

                await AtualizarConciliacoesAposUmaHoraAsync(StatusSincronizacaoMid.Enviando.GetHashCode(), quantidadeMaximaNotas, dtLimite, BDCorrompido);

                this.LogAsInformation("Selecionando conciliações pendentes");

                var conciliacoesPendentes = await ObterConciliacoesPendentesAsync(quantidadeMaximaNotas, dtLimite, BDCorrompido);
                // With nothing pending, the execution time is stamped and no history row is
                // written.
                if (conciliacoesPendentes.Count == 0)
                {
                    ClientParameters.Processar.LastExecutionDateEconf = DateTime.Now;
                    return;
                }

                // Fetched once per batch, and its URL is the destination for every submission
                // below. A null result makes each row fail inside the per-row catch.
                var com = await this._unitOfWork.ComunicacaoRepository.GetLastComunicacaoAsync();

                foreach (var conciliacao in conciliacoesPendentes)
                {
                    try
                    {
                        var dadosConciliacao = JsonSerializerHelper.Deserialize<DadosConciliacaoFinanceira>(conciliacao.DadosConciliacaoFinanceira);
                        // The row is marked Enviando before it is submitted, so a row whose
                        // submission never completes is caught by the one-hour stale check on a
                        // later pass.
                        await AlteraStatusEventoConciliacaoFinanceiraAsync(dadosConciliacao, StatusSincronizacaoMid.Enviando);

                        await util_common.AutorizaECONFAsync(dadosConciliacao, (TipoConciliacaoFinanceira)conciliacao.TipoConciliacao, com.URL, null);

                        quantidadeConciliacoesSucesso++;
                    }
                    catch (Exception ex)
                    {
                        // A failing row is recorded on the shared hist with qtdeNotas 1 and its
                        // protocol in the message. The loop then moves on to the next row.
                        hist.dataRetorno = DateTime.Now;
                        hist.sucesso = 0;
                        hist.qtdeNotas = 1;
                        hist.erro = "ECONF Protocolo: " + conciliacao.Protocolo + " não pode ser processada. " + ex.Message;

                        await this._unitOfWork.ComunicacoesHistRepository.SalvarAsync(hist);
                        this.LogAsError(ex, "Erro inesperado");
                    }
                }

                // After the loop, the same hist is rewritten as a success carrying the count. It
                // is saved only when at least one row got through, so a batch of all failures
                // leaves only the per-row records.
                hist.dataRetorno = DateTime.Now;
                hist.sucesso = 1;
                hist.qtdeNotas = quantidadeConciliacoesSucesso;

                if (quantidadeConciliacoesSucesso > 0)
                {
                    await this._unitOfWork.ComunicacoesHistRepository.SalvarAsync(hist);
                }
            }
            catch (Exception ex)
            {
                // Reached by failures outside the per-row try: the stale-row update when it
                // rethrows, the pending query, or the Comunicacao lookup.
                hist.dataRetorno = DateTime.Now;
                hist.sucesso = 0;
                hist.erro = ex.Message;

                await this._unitOfWork.ComunicacoesHistRepository.SalvarAsync(hist);
                this.LogAsError(ex, "Erro inesperado");
            }

            // Stamped after both a completed pass and a handled failure.
            ClientParameters.Processar.LastExecutionDateEconf = DateTime.Now;
            await Task.CompletedTask;
        }

        protected override async Task ExecuteRecurrenceAsync(CancellationToken stoppingToken)
        {
            this.LogAsInformation("Conciliacao Pendente (START)");

            await this.ProcessarconciliacaoPendenteRepositoryAsync();

            this.LogAsInformation("Conciliacao Pendente (END)");
            await Task.CompletedTask;
        }

        protected override TimeSpan IntervalConfiguration()
        {
            return TimeSpan.FromHours(6);
        }

        public ProcessarConciliacaoFinanceiraWorker(
            Microsoft.Extensions.Logging.ILogger<ProcessarConciliacaoFinanceiraWorker> logger,
            IServiceScopeFactory serviceScopeFactory,
            IHttpClientEvo httpClientEvo) : base(logger, serviceScopeFactory, httpClientEvo)
        {
            logger.InitializeContextId();
        }
    }
}
