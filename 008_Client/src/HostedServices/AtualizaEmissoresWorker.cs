using Client.Common.Interfaces;
using Client.Extensions;
using Client.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Client.HostedServices
{
    /// <summary>
    /// Refreshes the issuers from the cloud: all of them on the first cycle, then the CNPJs that
    /// DefaultAdapter.UpdateIssuerData queued; inactive issuers are deleted at most once an hour.
    /// </summary>
    public class AtualizaEmissoresWorker : BackgroundRecurrentWorker
    {
        public AtualizaEmissoresWorker(ILogger<AtualizaEmissoresWorker> logger,
                                       IServiceScopeFactory serviceScopeFactory,
                                       IHttpClientEvo httpClientEvo) : base(logger, serviceScopeFactory, httpClientEvo)
        {
            _logger.InitializeContextId();
            // The base scope factory is private; the adapter gets a scope of its own.
            _serviceScopeFactory = serviceScopeFactory;
        }

        private readonly IServiceScopeFactory _serviceScopeFactory;

        private async Task AtualizaEmissoresAsync()
        {
            using var scope = _serviceScopeFactory.CreateScope();
            var adapter = scope.ServiceProvider.GetRequiredService<IAdapter>();

            try
            {
                if (ClientParameters.Emissores.InitialLoad || ClientParameters.Emissores.IsEmissoresUpdate)
                {
                    await adapter.AtualizaEmissoresMidAsync(isBackgroundWorker: true);
                }

                await adapter.ExcluirEmissorInativoAsync();
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Erro inesperado", nameof(AtualizaEmissoresAsync));
            }
        }

        protected override async Task ExecuteRecurrenceAsync(CancellationToken stoppingToken)
        {
            _logger.LogAsInformation("AtualizaEmissores (START)", nameof(ExecuteRecurrenceAsync));
            await AtualizaEmissoresAsync();
            _logger.LogAsInformation("AtualizaEmissores (END)", nameof(ExecuteRecurrenceAsync));
        }

        protected override TimeSpan IntervalConfiguration()
        {
            return TimeSpan.FromMinutes(1);
        }
    }
}
