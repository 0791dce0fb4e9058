/*
 * Every 14 minutes, fetches authentication data when the shared in-memory cache holds no
 * "AuthenticateToken" entry. The address comes from the URL of the first Comunicacoes record. The
 * base class supplies a fresh _unitOfWork before each ExecuteRecurrenceAsync call.
 * CheckAutenticationAsync uses it to look up the address and passes it to a new UtilCommon,
 * together with the logger adapter and HTTP client. The address is kept in a field after the first
 * successful lookup, so later cycles skip that database read.
 */
using Client.VALNENEX;
using Client.Common.Exceptions;
using Client.Common.Interfaces;
using Client.Extensions;
using Client.Infrastructure;
using Client.Infrastructure.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace Client.HostedServices
{
    public class AuthenticationWorker : BackgroundRecurrentWorker
    {
        #region Propriedades
        private readonly LoggerDelegate _loggerAdapter;
        /// <summary>
        /// Empty until GetBaseAdressAsync finds a Comunicacoes row; once set it is reused for the
        /// worker's lifetime and never re-read.
        /// </summary>
        private string baseAdress;
        #endregion

        #region Métodos
        private async Task CheckAutenticationAsync()
        {
            var cache = _cacheInMemory.GetCache<System.Collections.Generic.IDictionary<string, string>>("AuthenticateToken");
            if (cache != null)
            {
                return;
            }

            // With no Comunicacoes row the cycle ends without logging and is retried after the
            // normal 14-minute interval.
            if (!await GetBaseAdressAsync())
            {
                return;
            }

            _logger.LogAsInformation(message: "Authentication InMemory not found", memberName: nameof(CheckAutenticationAsync));

            var utilCommon = new UtilCommon(_unitOfWork, _loggerAdapter, _httpClientEvo);
            await utilCommon.SetIsOnRenrilixAsync(true, 0, false);

            try
            {
                await utilCommon.SearchAuthenticationDataAsync(baseAdress);
            }
            catch (TooManyRequestsException rex)
            {
                // Only TooManyRequestsException is handled here; it holds this cycle for 60000 ms
                // (one minute) before the base loop's own delay starts. Any other exception
                // reaches the base loop, which logs it.
                _logger.LogAsError(exception: rex, "Erro inesperado", nameof(CheckAutenticationAsync));

                int custonTimeInMillisecond = 60000;
                WaitCustomPeriod(custonTimeInMillisecond);
            }
        }

        private async Task<bool> GetBaseAdressAsync()
        {
            if (!string.IsNullOrWhiteSpace(baseAdress))
            {
                return true;
            }

            Comunicacoes? comunicacao = await _unitOfWork.ComunicacaoRepository.FirstOrDefaultAsync();
            if (comunicacao == null)
            {
                return false;
            }

            baseAdress = comunicacao.URL;

            return true;
        }

        protected override async Task ExecuteRecurrenceAsync(System.Threading.CancellationToken stoppingToken)
        {
            await CheckAutenticationAsync();

            await Task.CompletedTask;
        }

        protected override TimeSpan IntervalConfiguration()
        {
            return TimeSpan.FromMinutes(14); 
        }

        public AuthenticationWorker(ILogger<AuthenticationWorker> logger,
            IServiceScopeFactory serviceScopeFactory,
            IHttpClientEvo httpClientEvo) : base(logger, serviceScopeFactory, httpClientEvo) 
        {
            // UtilCommon takes a LoggerDelegate rather than the typed logger, so one adapter is
            // built per worker and reused every cycle.
            _loggerAdapter = new LoggerDelegate(_logger);
        }
        #endregion
    }
}
