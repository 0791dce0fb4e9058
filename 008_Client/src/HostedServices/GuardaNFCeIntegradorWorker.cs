/*
 * Every three hours, sends the main issuer's NFC-e notes through NFCeIntegrador and then runs its
 * cancellation correction, but only when AbstractIntegradorFiscal.UsaIntegradorFiscal returns
 * true, which is the reverse of FinalizaProcessosIntegradorWorker. The lookup chain is the same:
 * main issuer, then its Emit record by CNPJ, then the deserialized issuer data, then the
 * configurations refreshed from the database. A missing piece ends the cycle with an information
 * log. A postponed run sets the recurrence period to three hours, and a failure calls
 * WaitCustomPeriod with one hour before logging.
 */
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Extensions;
using Client.Infrastructure;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Services;
using Client.Infrastructure.Services.Core;

namespace Client.HostedServices;

public class GuardaNFCeIntegradorWorker : BackgroundRecurrentWorker
{
    private readonly ILoggerAdapter _loggerAdapter;

    private async Task GuardaNFCeIntegradorAsync()
    {
        var bMustPostponeRun = MustPostponeRun(DateTime.Now);
        if (bMustPostponeRun)
        {
            // Three hours is the same value that IntervalConfiguration returns.
            Cycles.RecurrencePeriod = TimeSpan.FromHours(3);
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
            var abstractIntegradorFiscal = AbstractIntegradorFiscal.UsaIntegradorFiscal(dadosEmissor, configuracoes);

            // Only issuers on the fiscal integrator path continue; for all others the cycle ends
            // here without a log line.
            if (!abstractIntegradorFiscal)
                return;

            _logger.LogAsDebug("Início da guarda de notas NFCe com a Nuvem.");

            var interno = new NFCeIntegrador(_unitOfWork, configuracoes, string.Empty, _loggerAdapter);

            await interno.GuardaNFCeIntegradorAsync();

            // Runs on the same NFCeIntegrador instance after the send step, and is skipped if that
            // first call throws, because control then goes straight to the catch.
            await interno.CorrecaoCancelamentosAsync();

            _logger.LogAsDebug("Fim da guarda de NFCe do Integrador com a Nuvem.");

        }
        catch (Exception ex)
        {
            // The wait is given in milliseconds, so one hour is 3,600,000; it is called before the
            // error is logged.
            WaitCustomPeriod(TimeSpan.FromHours(1).TotalMilliseconds);
            _logger.LogAsError(ex, "Erro inesperado");
        }
    }

    protected override async Task ExecuteRecurrenceAsync(CancellationToken stoppingToken)
    {
        _logger.LogAsInformation("GuardaNFCeIntegrador (START)");

        await GuardaNFCeIntegradorAsync();

        _logger.LogAsInformation("GuardaNFCeIntegrador (END)"); ;

        await Task.CompletedTask;
    }

    protected override TimeSpan IntervalConfiguration()
    {
        return TimeSpan.FromHours(3);
    }

    public GuardaNFCeIntegradorWorker(
        ILogger<GuardaNFCeIntegradorWorker> logger,
        IServiceScopeFactory serviceScopeFactory,
        IHttpClientEvo httpClientEvo
        ) : base(logger, serviceScopeFactory, httpClientEvo)
    {
        _logger.InitializeContextId();
        _loggerAdapter = new LoggerDelegate(_logger);
    }
}
