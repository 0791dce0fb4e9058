/*
 * Every 30 minutes on a SQLite database, runs the corruption query through DatabaseFactory and
 * keeps the shared cache entry "DataBaseCorrompido" in step with the result. A successful query
 * clears the flag, deletes the day's BD_CORROMPIDO file under the machine's log folder and records
 * the time in LastExecutionDate. A failure whose message ValidateDataBaseCorrompidoHelper
 * recognises sets the flag to "True". LastExecutionDate feeds MustPostponeRun, which turns the
 * check into one-minute retries while an authorization run is recent.
 */
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Extensions;
using Client.Infrastructure;
using Client.Tools.Extensions;
using Client.Tools.IO;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Client.HostedServices
{
    /// <summary>
    /// Verifica o Banco de Dados Sqlite está corrompido
    /// </summary>
    public class BancoCorrompidoWorker : BackgroundRecurrentWorker
    {
        #region Construtor
        public BancoCorrompidoWorker(ILogger<BancoCorrompidoWorker> logger,
                                     IServiceScopeFactory serviceScopeFactory,
                                     IHttpClientEvo httpClientEvo) : base(logger, serviceScopeFactory, httpClientEvo)
        { }
        #endregion

        #region Propriedades
        /// <summary>
        /// Starts one day ahead, so the five-minute clause in MustPostponeRun cannot mark the cycle
        /// finished until a first successful run stores a real time. Until then only the
        /// authorization start time and the hour window decide.
        /// </summary>
        private DateTime LastExecutionDate = DateTime.Now.AddDays(1);
        #endregion

        #region Métodos
        private async Task BancoCorrompidoAsync()
        {
            if (!_unitOfWork.IsSqlite)
            {
                return;
            }

            if (MustPostponeRun(LastExecutionDate))
            {
                // Retries in 60000 ms (one minute) instead of 30 minutes; the base loop restores
                // the 30-minute period on the next pass.
                Cycles.RecurrencePeriod = TimeSpan.FromMilliseconds(60000);
                return;
            }

            string sTabela = "";
            try
            {
                var dbFactory = DatabaseFactory.Create(_unitOfWork);
                // sTabela is passed in and then takes the returned value; if the call throws, it
                // keeps its empty value.
                sTabela = await dbFactory.ExecGetQueryBDCorrompidoAsync(sTabela, "");
                _cacheInMemory.RemoveCache("DataBaseCorrompido");
                try
                {
                    // Builds a year-month-day string with zero padding: month 3 and day 7 become
                    // 03 and 07.
                    string dataAtual = $"{DateTime.Today.Year}{DateTime.Today.Month.ToString().PadLeft(2, '0')}{DateTime.Today.Day.ToString().PadLeft(2, '0')}";
                    string nomeArquivo = string.Format("BD_CORROMPIDO{0}.TXT", dataAtual);
                    string Diretorio = PathExtensions.CombineOSPlatform(new[] { AppDirectories.Log, Environment.MachineName, @"\" + nomeArquivo });
                    // A failed delete is only logged, and LastExecutionDate is still updated
                    // because the query itself succeeded.
                    System.IO.File.Delete(PathExtensions.CombineOSPlatform(new[] { Diretorio }));
                }
                catch (Exception ex)
                {
                    _logger.LogAsError(exception: ex, "Erro inesperado", nameof(BancoCorrompidoAsync));
                }
                LastExecutionDate = DateTime.Now;
            }
            catch (Exception ex)
            {
                // Only errors recognised as corruption set the flag; any other failure leaves the
                // cache entry as it was.
                if (ValidateDataBaseCorrompidoHelper.CheckDataBaseCorrompido(ex.Message))
                {
                    _cacheInMemory.SetCache("DataBaseCorrompido", true.ToString());
                    _logger.LogAsError(exception: ex, $"Tabela {sTabela} esta corrompida", nameof(BancoCorrompidoAsync));
                    return;
                }

                _logger.LogAsError(exception: ex, "Erro inesperado", nameof(BancoCorrompidoAsync));
            }
        }

        protected override async Task ExecuteRecurrenceAsync(CancellationToken stoppingToken)
        {
            _logger.LogAsInformation(message: $"{nameof(BancoCorrompidoAsync).Replace("Async", "")} (START)", memberName: nameof(ExecuteRecurrenceAsync));
            await BancoCorrompidoAsync();
            _logger.LogAsInformation(message: $"{nameof(BancoCorrompidoAsync).Replace("Async", "")} (END)", memberName: nameof(ExecuteRecurrenceAsync));

            await Task.CompletedTask;
        }

        protected override TimeSpan IntervalConfiguration()
        {
            return TimeSpan.FromMilliseconds(1800000);
        }
        #endregion
    }
}
