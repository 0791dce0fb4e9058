/*
 * Runs the VFPe finishing routine for the main issuer every five minutes, but only when
 * AbstractIntegradorFiscal.UsaIntegradorFiscal returns false for it, which is the reverse of the
 * check in GuardaNFCeIntegradorWorker. FinalizaProcessosIntegradorAsync loads the main issuer,
 * then its Emit record by CNPJ, then the deserialized issuer data, and stops with an information
 * log at the first piece that is missing. It then reads the configurations from the database,
 * refreshing the cache, and passes them with the unit of work and a logger adapter to a new VFPe
 * each cycle.
 */
using Client.Common;
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Extensions;
using Client.Infrastructure;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Services;
using Client.Infrastructure.Services.Core;

namespace Client.HostedServices;

public class FinalizaProcessosIntegradorWorker : BackgroundRecurrentWorker
{
    /// <summary>
    /// Wraps the inherited _logger; _unitOfWork and _logger are not declared here, so they come
    /// from BackgroundRecurrentWorker.
    /// </summary>
    private readonly ILoggerAdapter _loggerAdapter;

    private async Task FinalizaProcessosIntegradorAsync()
    {
        // When MustPostponeRun is true this cycle does nothing and the next run is brought forward
        // to one minute.
        var bMustPostponeRun = MustPostponeRun(DateTime.Now);
        if (bMustPostponeRun)
        {
            Cycles.RecurrencePeriod = TimeSpan.FromMinutes(1);
            return;
        }

        try
        {
            var empresa = await _unitOfWork.EmissorPrincipalRepository.GetEmissorPrincipalAsync();

            if (empresa is null)
            {
                _logger.LogAsInformation("Emissor principal não disponível");
                return;
            }

            var emitente = await _unitOfWork.EmitRepository.GetEmitByCNPJAsync(empresa.CNPJ);

            if (emitente is null)
            {
                _logger.LogAsInformation("Emissor principal não disponível");
                return;
            }

            var dadosEmissor = emitente.dadosEmissor.Deserialize<MidaZa.Domain.Models.Config.DadosEmissor>();

            if (dadosEmissor is null)
            {
                _logger.LogAsInformation("Dados do Emissor não disponível");
                return;
            }

            var configuracoes = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();
            // A true result ends the cycle here, so this worker acts only for issuers that fail
            // the fiscal integrator check.
            var abstractIntegradorFiscal = AbstractIntegradorFiscal.UsaIntegradorFiscal(dadosEmissor, configuracoes);

            if (abstractIntegradorFiscal)
                return;

            _logger.LogAsDebug("Início dos processos do integrador");

            // A new VFPe and Erros are created on every cycle, so this class keeps no integrator
            // state between runs.
            var interno = new VFPe(configuracoes, new Erros(), _unitOfWork, _loggerAdapter);

            await interno.FinalizaProcessosIntegradorAsync();

            _logger.LogAsDebug("Fim dos processos do integrador");

        }
        catch (Exception ex)
        {
            // Exceptions from any step, including the repository reads, are logged and not
            // rethrown, so ExecuteRecurrenceAsync still writes its END line.
            _logger.LogAsError(ex, "Erro inesperado");
        }
    }

    protected override async Task ExecuteRecurrenceAsync(CancellationToken stoppingToken)
    {
        _logger.LogAsInformation("FinalizaProcessosIntegrador (START)");

        await FinalizaProcessosIntegradorAsync();

        _logger.LogAsInformation("FinalizaProcessosIntegrador (END)"); ;

        await Task.CompletedTask;
    }

    protected override TimeSpan IntervalConfiguration()
    {
        // This is the default five-minute spacing; the postponed-run branch above replaces it
        // through Cycles.RecurrencePeriod.
        return TimeSpan.FromMinutes(5);
    }

    public FinalizaProcessosIntegradorWorker(
        ILogger<FinalizaProcessosIntegradorWorker> logger,
        IServiceScopeFactory serviceScopeFactory,
        IHttpClientEvo httpClientEvo
        ) : base(logger, serviceScopeFactory, httpClientEvo)
    {
        _logger.InitializeContextId();
        // The adapter wraps this worker's own logger, so VFPe's log output goes through it.
        _loggerAdapter = new LoggerDelegate(_logger);
    }
}
