/*
 * Every 30 minutes, logs the client database version at most once per clock hour and then lifts
 * expired blocks on Comunicacao records. A pass stops early when MustPostponeRun says so. When
 * there is no main issuer, it sets the recurrence period to ten minutes and stops.
 * RemoveCommunicationsBlockAsync clears the blocking dates and reactivates each record whose block
 * has ended or whose offline mark is over twelve hours old.
 */
using Client.VALNENEX;
using Client.Extensions;
using Client.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Client.HostedServices
{
    public class ProcessarWorker : BackgroundRecurrentWorker
    {
        /// <summary>
        /// Two-digit hour (format HH) of the last version log line.
        /// </summary>
        private string gravaLogTXT;

        public ProcessarWorker(
            Microsoft.Extensions.Logging.ILogger<ProcessarWorker> logger,
            IServiceScopeFactory serviceScopeFactory,
            Common.Interfaces.IHttpClientEvo httpClientEvo) : base(logger, serviceScopeFactory, httpClientEvo)
        {
            // Starts two hours back so the first pass never matches the current hour and always
            // logs the version. Constructed at 09:15 it holds 07, and a pass at 09:20 logs and
            // stores 09.
            this.gravaLogTXT = DateTime.Now.AddHours(-2).ToString("HH");
            logger.InitializeContextId();
        }

        private async Task ProcessarAsync()
        {
            if (gravaLogTXT != DateTime.Now.ToString("HH"))
            {
                this.LogAsInformation($"Versão={VersionInfo.ClientInDatabaseVersion}");
                gravaLogTXT = DateTime.Now.ToString("HH");
            }



            // A postponed pass returns without changing the recurrence period.
            if (MustPostponeRun(DateTime.Now))
            {
                return;
            }

            var emissorPrincipal = await this._unitOfWork.EmissorPrincipalRepository.GetEmissorPrincipalAsync();
            if (emissorPrincipal == null)
            {
                // While no main issuer exists, the next try comes in ten minutes instead of the
                // regular interval.
                Cycles.RecurrencePeriod = TimeSpan.FromMinutes(10);

                this.LogAsInformation("Emissor principal não disponível");
                return;
            }

            try
            {
                await RemoveCommunicationsBlockAsync();
            }
            catch (Exception ex)
            {
                this.LogAsError(ex, "Erro inesperado");
            }
        }

        private async Task RemoveCommunicationsBlockAsync()
        {
            var comunicacoes = await this._unitOfWork.ComunicacaoRepository.GetAllAsync();

            foreach (var comunicacao in comunicacoes)
            {
                bool thereWasChanges = false;

                // A block counts as ended once DataSaidaBloqueio is in the past. A null date
                // matches neither pattern.
                if (comunicacao.DataSaidaBloqueio is DateTime dtBlock && dtBlock < DateTime.Now)
                {
                    thereWasChanges = true;
                }

                // An offline mark expires after 12 hours. With dataoffline at 01:00 and now at
                // 13:30, now minus 12 hours is 01:30, which is later, so the block is lifted.
                if (comunicacao.dataoffline is DateTime dtOffline && DateTime.Now.AddHours(-12) > dtOffline)
                {
                    thereWasChanges = true;
                }

                if (thereWasChanges)
                {
                    this.LogAsInformation($"Removendo Bloqueio de Consumo Indevido. DataSaidaBloqueio {comunicacao.DataSaidaBloqueio} dataoffline {comunicacao.dataoffline}");

                    // Both markers are cleared together and inativo is reset to 0, even when only
                    // one condition held.
                    comunicacao.dataoffline = null;
                    comunicacao.DataSaidaBloqueio = null;
                    comunicacao.inativo = 0;
                    await this._unitOfWork.ComunicacaoRepository.UpdateInDataBaseAndCacheAsync(comunicacao);
                }
            }
        }

        protected override async Task ExecuteRecurrenceAsync(CancellationToken stoppingToken)
        {
            this.LogAsInformation("Processar (START)");

            await this.ProcessarAsync();

            this.LogAsInformation("Processar (END)");
            await Task.CompletedTask;
        }

        protected override TimeSpan IntervalConfiguration()
        {
            return TimeSpan.FromMinutes(30);
        }
    }
}
