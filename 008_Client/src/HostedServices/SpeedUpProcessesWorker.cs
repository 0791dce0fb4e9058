/*
 * Warms caches and exercises NFC-e XML generation on a recurring schedule. Each pass first asks
 * the base class whether to stop, then requires a principal emitter record. It then preloads fake
 * emitter data and XSD schema settings into the in-memory cache and sets the ReleaseId environment
 * variable once from the stored configuration. Finally it generates and validates an XML from a
 * fake NFC-e payload twice, the second time with VersionNt "1.30". The fields generateReleaseId,
 * isFirstExecution and intervalInSeconds carry state between passes, and the finally block picks
 * the next interval from them.
 */
using System.Security.Cryptography;
using System.Xml;
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using Client.Common;
using Client.Common.Fake;
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Extensions;
using Client.Interfaces;
using Client.Models;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Client.HostedServices;

public class SpeedUpProcessesWorker : BackgroundRecurrentWorker
{
    /// <summary>
    /// Obtained from the HTTP client in the constructor rather than injected directly.
    /// </summary>
    private readonly ICacheInMemory _cacheInMemory;
    private readonly DadosCfe _payloadCfe;
    private readonly DadosNFCe _payloadNfce;
    private readonly IGenerateXmlHandler<DadosCfe> _generateXmlCfeHandler;
    private readonly IGenerateXmlHandler<DadosNFCe> _generateXmlNfceHandler;
    private readonly ILogger<SpeedUpProcessesWorker> _logger;
    private bool generateReleaseId;
    private int intervalInSeconds;
    private bool isFirstExecution;

    public SpeedUpProcessesWorker(
        ILogger<SpeedUpProcessesWorker> logger,
        IServiceScopeFactory serviceScopeFactory,
        IHttpClientEvo httpClientEvo,
        IGenerateXmlHandler<DadosNFCe> generateXmlNfceHandler,
        IGenerateXmlHandler<DadosCfe> generateXmlCfeHandler)
        : base(logger, serviceScopeFactory, httpClientEvo)

    {
        _cacheInMemory = httpClientEvo.GetCacheInMemory();
        _generateXmlCfeHandler = generateXmlCfeHandler;
        _generateXmlNfceHandler = generateXmlNfceHandler;
        _logger = logger;
        // Deserialized once from fake JSON and reused unchanged on every pass.
        _payloadCfe = JsonConvertHelper.Deserialize<DadosCfe>(JsonFake.FromCfe);
        _payloadNfce = JsonConvertHelper.Deserialize<DadosNFCe>(JsonFake.FromNfce);
        generateReleaseId = true;
        // Starts at 1 second so the first pass runs quickly; after any pass it becomes 300 or 10.
        intervalInSeconds = 1;
        isFirstExecution = true;
    }

    /// <summary>
    /// Returns early when the first tuple item from ThereIsNoCacheAsync is true; otherwise it
    /// generates emitter data from the fake JSON.
    /// </summary>
    private async Task GenerateEmissorInCacheAsync(bool indicaAcessoServidor)
    {
        var dadosEmissor = JsonConvertHelper.Deserialize<DadosEmissor>(JsonFake.GetDataEmissor);

        var (responseCache, _) = await _cacheInMemory.ThereIsNoCacheAsync(true, dadosEmissor.CnpjCpf, dadosEmissor.UF);
        if (responseCache) return;

        await _cacheInMemory.GenerateDadosEmissorAsync(dadosEmissor, indicaAcessoServidor, 86400, true);
    }

    /// <summary>
    /// Skips the work when a schema dictionary is already cached under "schema-xsd-dict". Otherwise
    /// it caches the schema files with 7 days passed as 604800 seconds.
    /// </summary>
    private async Task GenerateXsdSchemaInCacheAsync()
    {
        var schemasXsdDict =
            _cacheInMemory.GetCache<IDictionary<Tuple<SefazActionSchema, string>, XmlReaderSettings>>("schema-xsd-dict");
        if (schemasXsdDict is not null) return;

        var schemaFilesList = XsdSchemaHelper.InitializeSchemaFiles();
        await _cacheInMemory.GenerateSchemaXSDAsync(schemaFilesList, (int)TimeSpan.FromDays(7).TotalSeconds);
    }

    protected override async Task ExecuteRecurrenceAsync(CancellationToken stoppingToken)
    {
        _logger.LogAsInformation("SpeedUpProcesses (START)", nameof(ExecuteRecurrenceAsync));

        try
        {
            // A stopped pass sets the base recurrence period to one minute and returns. The
            // finally block still runs, and isFirstExecution stays true.
            var stopped = StopExecution(isFirstExecution);

            if (stopped)
            {
                Cycles.RecurrencePeriod = TimeSpan.FromMinutes(1.0);
                return;
            }

            var emissorPrincipal = await _unitOfWork.EmissorPrincipalRepository.GetEmissorPrincipalAsync();
            // Without an emitter the pass ends before isFirstExecution is cleared, so the next
            // pass again reports a first execution.
            if (emissorPrincipal is null) return;

            isFirstExecution = false;

            // Pre-carga do emissor na execução do serviço.
            await GenerateEmissorInCacheAsync(emissorPrincipal.GetIndicaAcessoServidor());

            await GenerateXsdSchemaInCacheAsync();

            if (generateReleaseId)
            {
                // Runs at most once per worker lifetime. For example, versao "2.0" sets ReleaseId
                // to "2.0Cl".
                var configuracao = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesAsync();
                Environment.SetEnvironmentVariable("ReleaseId", configuracao.versao + "Cl");
                generateReleaseId = false;
            }

            #region Nfce

            var validateSchemaParameters = new ValidateSchemaParameters
            {
                IsContingencia = true,
                CheckSchema = true,
                UfCodeEmissor = UfCode.RS
            };

            var resGenerateXmlAndValidateXmlSchema =
                await _generateXmlNfceHandler.GenerateAndValidateXmlSchemaAsync(_payloadNfce, validateSchemaParameters);

            if (resGenerateXmlAndValidateXmlSchema.retornoPadraoClient is { } clientResult)
            {
                _logger.LogAsInformation("Falha na Geração do Xml Nfce", clientResult);
            }

            // The second generation runs only when the first produced an envXml.
            if (resGenerateXmlAndValidateXmlSchema.envXml is null)
                return;



            // The same parameters object is mutated, so the second call keeps contingency, schema
            // checking and the emitter UF and adds only VersionNt.
            validateSchemaParameters.VersionNt = "1.30";
            resGenerateXmlAndValidateXmlSchema =
                await _generateXmlNfceHandler.GenerateAndValidateXmlSchemaAsync(_payloadNfce, validateSchemaParameters);

            if (resGenerateXmlAndValidateXmlSchema.retornoPadraoClient is { } clientResult2)
            {
                _logger.LogAsInformation("Falha na Geração do Xml Nfce V1.30", clientResult2);
            }


            #endregion
        }
        catch (Exception ex)
        {
            _logger.LogAsError(ex, "Erro inesperado", nameof(ExecuteRecurrenceAsync));
        }
        finally
        {
            _logger.LogAsInformation("SpeedUpProcesses (END)", nameof(ExecuteRecurrenceAsync));
            // Normally 300 seconds. It stays at 10 while generateReleaseId is still true, for
            // example after a stopped pass, a missing emitter or an exception before the
            // configuration load, so the ReleaseId step is retried sooner.
            intervalInSeconds = 300;

            if (generateReleaseId)
                intervalInSeconds = 10;
        }
    }

    protected override TimeSpan IntervalConfiguration()
    {
        // Converts seconds to milliseconds: 300 gives five minutes and 10 gives ten seconds.
        return TimeSpan.FromMilliseconds(intervalInSeconds * 1000);
    }
}
