/*
 * Provides the base loop for recurring hosted workers. Each pass first waits until
 * ClientParameters reports the application, database and background services as ready. It then
 * opens a new DI scope, takes an IUnitOfWork from it, calls the subclass's ExecuteRecurrenceAsync
 * and sleeps for Cycles.RecurrencePeriod. The period is reset from IntervalConfiguration before
 * each call, so a subclass that assigns Cycles.RecurrencePeriod changes only the wait after the
 * current pass. MustPostponeRun lets SQLite-backed workers hold off while the authorization run
 * recorded in UtilCommon is recent.
 */
using Client.Common.Interfaces;
using Client.Extensions;
using Client.HostedServices.Configuration;
using Client.Infrastructure;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Client.HostedServices
{
    public abstract class BackgroundRecurrentWorker : BackgroundService
    {
        #region Construtor
        protected BackgroundRecurrentWorker(ILogger<BackgroundRecurrentWorker> logger,
                                            IServiceScopeFactory serviceScopeFactory,
                                            IHttpClientEvo httpClientEvo)
        {
            _logger = logger;
            _logger.InitializeContextId();
            
            _serviceScopeFactory = serviceScopeFactory;
            Cycles = new Cycles();
            _httpClientEvo = httpClientEvo;
            _cacheInMemory = _httpClientEvo.GetCacheInMemory();
        }
        #endregion

        #region Propriedades
        private readonly IServiceScopeFactory _serviceScopeFactory;

        protected readonly ICacheInMemory _cacheInMemory;
        protected readonly IHttpClientEvo _httpClientEvo;
        protected readonly ILogger<BackgroundRecurrentWorker> _logger;

        /// <summary>
        /// Replaced every pass and disposed in the finally block, so it is only valid inside
        /// ExecuteRecurrenceAsync and the methods it calls.
        /// </summary>
        protected IUnitOfWork _unitOfWork;
        protected Cycles Cycles { get; set; }
        /// <summary>
        /// Checked after each pass; when set, the worker calls StopAsync on itself.
        /// </summary>
        public bool TerminateThread { get; set; }
        #endregion

        #region Métodos
        protected abstract Task ExecuteRecurrenceAsync(CancellationToken stoppingToken);

        private void GetRecurrencePeriod()
        {
            Cycles.RecurrencePeriod = IntervalConfiguration();
        }

        protected abstract TimeSpan IntervalConfiguration();

        /// <summary>
        /// Returns true (postpone) only on SQLite, outside hours 03 to 05, and when
        /// UtilCommon.DtInicioAutorizacao is within the last minute and dtUltimoProcessamento is
        /// within the last five. Example: at 14:00, with authorization started at 13:59:30 and last
        /// processing at 13:57, neither check marks the cycle finished, so it logs and returns
        /// true. At 04:00 it returns false whatever the dates.
        /// </summary>
        protected bool MustPostponeRun(DateTime dtUltimoProcessamento)
        {
            if (!_unitOfWork.IsSqlite)
            {
                return false;
            }

            if (int.Parse(DateTime.Now.ToString("HH")) >= 3)
            {
                if (int.Parse(DateTime.Now.ToString("HH")) <= 5)
                {
                    return false;
                }
            }

            bool processamentoDoCicloFinalizar = UtilCommon.DtInicioAutorizacao < DateTime.Now.AddMinutes(-1) ||
                                               dtUltimoProcessamento < DateTime.Now.AddMinutes(-5);

            if (!processamentoDoCicloFinalizar)
            {
                _logger.LogAsInformation(message: $"Autorização em andamento {UtilCommon.DtInicioAutorizacao} último Processamento {dtUltimoProcessamento}", memberName: nameof(MustPostponeRun));
            }

            return !processamentoDoCicloFinalizar;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // Yields first so that host startup, which waits on ExecuteAsync only until its first
            // incomplete await, is not held by the loop.
            await Task.Yield();

            while (!stoppingToken.IsCancellationRequested)
            {
                // Until all three flags are set, the loop polls every 15 seconds without creating
                // a scope or calling the subclass.
                if (!ClientParameters.ApplicationIsReady || !ClientParameters.DataBaseIsReady || !ClientParameters.RunBackgroundServices)
                {
                    Cycles.RecurrencePeriod = TimeSpan.FromSeconds(15);
                    await Task.Delay(Cycles.RecurrencePeriod);
                    continue;
                }

                _logger.InitializeContextId();

                try
                {
                    // Must run before ExecuteRecurrenceAsync: it restores the configured interval,
                    // so the 15-second polling value or a period set by the subclass lasts for one
                    // wait only.
                    GetRecurrencePeriod();

                    //Cria o escopo aqui para garantir que qualquer consulta esteja carregando o banco de dados selecionado.
                    using var scope = _serviceScopeFactory.CreateScope();

                    _unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();
                    await ExecuteRecurrenceAsync(stoppingToken);

                    if (TerminateThread)
                    {
                        await StopAsync(stoppingToken);
                    }
                }
                catch (Exception ex)
                {

                    // Any exception from the pass is logged and the loop goes on to the next delay
                    // instead of ending the service.
                    _logger.LogAsError(exception: ex, "Erro inesperado", nameof(ExecuteAsync));
                }
                finally
                {
                    // Disposes the unit of work even when ExecuteRecurrenceAsync threw; the field
                    // keeps the disposed instance until the next pass replaces it.
                    _unitOfWork?.Dispose();
                }

                await Task.Delay(Cycles.RecurrencePeriod);
            }
        }

        /// <summary>
        /// The first execution is never postponed. Later ones pass the current time, so the
        /// five-minute clause in MustPostponeRun never marks the cycle finished, and only the
        /// authorization start time and the hour window decide.
        /// </summary>
        protected bool StopExecution(bool isFirstExecution)
        {
            if (isFirstExecution)
                return false;

            return MustPostponeRun(DateTime.Now);
        }


        /// <summary>
        /// Hands the duration to the Wait extension inside the current pass, so the caller's next
        /// steps and the following RecurrencePeriod delay both come after it.
        /// </summary>
        public void WaitCustomPeriod(double milliseconds)
        {
            var duration = TimeSpan.FromMilliseconds(milliseconds);
            _logger.LogAsDebug(message: $"Período customizado alterado para: {duration}", memberName: nameof(WaitCustomPeriod));
            duration.Wait();
        }

        protected void LogAsInformation(string message, [CallerMemberName] string memberName = "")
            => _logger.LogAsInformation(message, memberName);

        protected void LogAsInformation<TStateObject>(string message, TStateObject stateObject, [CallerMemberName] string memberName = "")
            => _logger.LogAsInformation(message, stateObject, memberName: memberName);

        protected void LogAsError(Exception exception, string message, [CallerMemberName] string memberName = "")
            => _logger.LogAsError(exception, message, memberName);
        #endregion
    }
}
