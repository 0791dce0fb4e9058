/*
 * Loads SEFAZ status codes once per day. It lists the codes through an IStatusSefazMidHandler
 * taken from its own DI scope, passes them to DownloadStatusSefazAsync and then marks today as
 * done. Each outcome sets Cycles.RecurrencePeriod for the next wait only. It waits one hour once
 * done or after an error, one minute while issuers are in initial load or MustPostponeRun holds
 * off, and five minutes when the list is empty. The handler scope is separate from the per-pass
 * scope the base class opens for _unitOfWork.
 */
using Client.Common;
using Client.Common.External.Model;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Extensions;
using Client.Infrastructure.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Client.HostedServices
{
    public class CarregaStatusSefazPrimeiraVezWorker : BackgroundRecurrentWorker
    {
        #region Construtor
        public CarregaStatusSefazPrimeiraVezWorker(ILogger<CarregaStatusSefazPrimeiraVezWorker> logger,
                                                   IServiceScopeFactory serviceScopeFactory,
                                                   IHttpClientEvo httpClientEvo) : base(logger, serviceScopeFactory, httpClientEvo)
        {
            _logger.InitializeContextId();
            _serviceScopeFactory = serviceScopeFactory;
        }
        #endregion

        #region Propriedades
        /// <summary>
        /// The base class keeps its factory private, so the worker stores its own copy to resolve
        /// the handler.
        /// </summary>
        private readonly IServiceScopeFactory _serviceScopeFactory;
        /// <summary>
        /// Holds DateTime.Now from construction, which includes the time of day, so it differs from
        /// DateTime.Today and the first pass goes ahead. After a download it holds midnight of that
        /// day.
        /// </summary>
        private DateTime updatedCodeStatusDate = DateTime.Now;
        #endregion

        #region Métodos
        private async Task CarregaStatusSefazPrimeiraVezAsync()
        {
            // Equal only on the day of the last successful download; the next day Today moves on
            // and the load runs again.
            if(updatedCodeStatusDate == DateTime.Today)
            {
                Cycles.RecurrencePeriod = TimeSpan.FromHours(1);
                return;
            }

            bool initialLoad = ClientParameters.Emissores.InitialLoad;

            // Passing DateTime.Now means the five-minute clause in MustPostponeRun never ends the
            // wait, so only the authorization start time and the hour window decide.
            if (initialLoad || MustPostponeRun(DateTime.Now))
            {
                Cycles.RecurrencePeriod = TimeSpan.FromMinutes(1);
                return;
            }

            try
            {
                using var scope = _serviceScopeFactory.CreateScope();
                var handler = scope.ServiceProvider.GetRequiredService<IStatusSefazMidHandler>();

                var StatusSefaz = await handler.ListaCodigosAsync();
                if (!StatusSefaz.Any())
                {
                    // With no codes listed, the stored codes are purged and the load is retried in
                    // five minutes; updatedCodeStatusDate is left unchanged.
                    await handler.ExpurgaCodigosSefazAsync();
                    Cycles.RecurrencePeriod = TimeSpan.FromMinutes(5);
                    return;
                }

                await handler.DownloadStatusSefazAsync(StatusSefaz);
                updatedCodeStatusDate = DateTime.Today;
            }
            catch (Exception ex)
            {
                var erro = new Erros();
                // Matches by message text: a message containing the xMotivo registered for
                // XMOTIVO_NAO_ENCONTRADO is logged as information rather than as an error. Either
                // way the date stays unset, so the load is retried after an hour.
                if (ex.Message.Contains(erro.RetornaErro(CodigosErro.XMOTIVO_NAO_ENCONTRADO).xMotivo))
                {
                    _logger.LogAsInformation(message: "Códigos de status SEFAZ não atualizados. Aguardando dados de autorização.", memberName: nameof(CarregaStatusSefazPrimeiraVezAsync));
                }
                else
                {
                    _logger.LogAsError(exception: ex, "Erro inesperado", nameof(CarregaStatusSefazPrimeiraVezAsync));
                }
                Cycles.RecurrencePeriod = TimeSpan.FromHours(1);
            }
        }

        protected override async Task ExecuteRecurrenceAsync(CancellationToken stoppingToken)
        {
            _logger.LogAsInformation(message: $"{nameof(CarregaStatusSefazPrimeiraVezAsync).Replace("Async", "")} (START)", memberName: nameof(ExecuteRecurrenceAsync));
            await CarregaStatusSefazPrimeiraVezAsync();
            _logger.LogAsInformation(message: $"{nameof(CarregaStatusSefazPrimeiraVezAsync).Replace("Async", "")} (END)", memberName: nameof(ExecuteRecurrenceAsync));

            await Task.CompletedTask;
        }

        protected override TimeSpan IntervalConfiguration()
        {
            return TimeSpan.FromHours(1);
        }
        #endregion
    }
}
