/*
 * Authorizes an NFC-e sale for the point of sale by filling in the WorkerBase hooks. The product
 * id is set to NFC-e before the settings load, and ValidatePayloadAsync refuses the sale when the
 * settings issue CF-e. ValidationDocumentAsync normalizes e-mail and environment, refuses a note
 * that has a pending incomplete process and, for contingency only, builds and schema-checks the
 * XML. SendApiAsync posts the compacted payload, and ValidateRetornoProcessamentoAsync records the
 * return and may turn it into an incomplete process. EndProcessingAsync then renders and stores
 * the DANFE and XML. Early answers travel as RetornoPadraoClientException and come back unchanged,
 * since the response type is RetornoPadraoClient itself.
 */
using Client.Common.Exceptions;
using Client.Common.Helpers;
using Client.Common.Models;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Services;
using Client.Interfaces;
using Client.Interfaces.Workers;
using Client.Interfaces.Workers.Services;
using Client.Models;
using Client.Models.RequestPayload;
using DanfeGenerator.Models;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Interfaces.Calculos;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using System.Diagnostics;

namespace Client.Workers;

/// <summary>
/// NFC-e authorization: the sale goes to the cloud as compacted JSON; a contingency note is built,
/// signed and checked against the schema here first. A sale that reaches this worker while the
/// settings issue CF-e is answered with XML049, which the controllers turn into the CF-e start
/// date message.
/// </summary>
public class AutorizacaoNfceWorker : WorkerBase<AutorizaNf, RetornoPadraoClient>, IAutorizacaoNfCe
{
    /// <summary>
    /// Builds and validates the contingency XML; only ValidationDocumentAsync calls it.
    /// </summary>
    private readonly IGenerateXmlHandler<DadosNFCe> _autorizacaoHandler;

    public AutorizacaoNfceWorker(IUnitOfWork unitOfWork, IScoppedLoggerClient<AutorizacaoNfceWorker> logger,
        IWorkerCommunicationServices communication, IWorkerCacheServices cache, IWorkerSecurityServices security,
        IWorkerDanfeServices danfe, IWorkerTributarioServices tributario, IFileIOWrapper fileIOWrapper,
        IGenerateXmlHandler<DadosNFCe> autorizacaoHandler)
        : base(unitOfWork, logger, communication, cache, security, danfe, tributario)
    {
        // The base declares _fileIOWrapper but does not receive it, so this worker sets it; the
        // base file helpers return early when it is null.
        _fileIOWrapper = fileIOWrapper;
        _autorizacaoHandler = autorizacaoHandler;
        // These names appear in the log lines ExecuteAsync writes when the payload arrives and
        // when the response leaves.
        _payloadName = nameof(AutorizaNf);
        _responseName = nameof(RetornoPadraoClient);
        _workerName = nameof(AutorizacaoNfceWorker).ToLower();
    }

    protected override DanfeWorkerType DanfeWorkerType => DanfeWorkerType.Default;

    /// <summary>
    /// The value is kept in a static member of UtilCommon, not in the context, so it holds the
    /// start of the most recent run.
    /// </summary>
    protected override void AddStartDateProcessing() => UtilCommon.DtInicioAutorizacao = DateTime.Now;

    /// <summary>
    /// True plus the NFC-e product id makes DataBaseValidator require that product to be active for
    /// the issuer.
    /// </summary>
    protected override (bool, int) CheckEmissorProduto() => (true, TipoProduto.NFCe.ToIntValue());

    protected override bool CheckStatusToGenerateDanfe(string codStatus) => CheckStatusToGenerateDanfeNfce(codStatus);

    /// <summary>
    /// TResponse is RetornoPadraoClient here, so an early return is handed back as it was built.
    /// </summary>
    protected override RetornoPadraoClient ConvertStandardReturnExceptionToTResponse(RetornoPadraoClient retornoPadraoClient) => retornoPadraoClient;

    protected override void DefineIdProduto(AutorizaNf payload) => payload?.SetIdProduto(TipoProduto.NFCe);

    /// <summary>
    /// Order matters: the DANFE must be rendered before SaveDanfeInDirectoryAsync can write it, and
    /// both file steps run before the contingency flag is set on the return.
    /// </summary>
    protected override async Task EndProcessingAsync(IWorkerContext<AutorizaNf> context, RetornoPadraoClient retornoPadraoClient, Stopwatch totalTime)
    {
        await GenerateDanfeAsync(context, retornoPadraoClient);
        SetDevolveXmlInRetorno(context, retornoPadraoClient);
        retornoPadraoClient.SetUlrDanfe(context.Payload?.DevolveXmlPdv());

        // A payload with no DANFE format gives ".pdf".
        var extensaoDanfe = DefineExtensionDanfe(context.Payload?.GetExtensaoDanfe());
        await SaveDanfeInDirectoryAsync(retornoPadraoClient, extensaoDanfe);
        await SaveXmlInDirectoryAsync(retornoPadraoClient);
        DefineCentralContingencia(context, retornoPadraoClient);

        // The crash file is deleted only for a final authorization status, so any other outcome
        // leaves it in place.
        if (ConstsCommon.CodStatusFinalAutorizacao.Contains(retornoPadraoClient.cStat))
            _fileIOWrapper.DeleteCrashFile(context.Payload.GetCnpj(), context.Payload.GetNumeroNota(), context.Payload.GetSerieInteger());
    }

    protected override Task FillPayloadWithCalculableFieldsAsync(WorkerContext<AutorizaNf> context) => FillPayloadWithCalculableFieldsBaseAsync(context);

    protected override Task<RetornoPadraoClient> FinishProcessExceptionAsync(IWorkerContext<AutorizaNf> context, string message)
        => Task.FromResult(GenerateRetorno(CodigosErro.EXCECAO_WORKER_CLIENT, context.UfCodeEmissor, message));

    /// <summary>
    /// Throwing is how validation failures leave the pipeline: ExecuteAsync catches
    /// RetornoPadraoClientException and answers with the return it carries.
    /// </summary>
    protected override void GenerateExceptionResponsePadrao(RetornoPadraoClient retornoPadraoClient)
        => throw new RetornoPadraoClientException(retornoPadraoClient);

    protected override Task<byte[]> GenerateFastReportDanfeAsync(DadosDanfe dadosDanfe, AutorizaNf payload, DadosEmissor dadosEmissor, RetornoPadraoClient retornoPadraoClient)
        => GenerateFastReportDanfeNfceAsync(dadosDanfe, payload, dadosEmissor, retornoPadraoClient);

    protected override RetornoPadraoClient GenerateRetorno(CodigosErro codigosErro, UfCode? ufCodeEmissor, string descricao = "")
        => GenerateRetornoPadraoHelper.DefaultResponse(codigosErro, ufCodeEmissor, descricao);

    /// <summary>
    /// The payload items are enriched in place; the same payload also serves as the calculator
    /// input and as the calculated data sent back.
    /// </summary>
    protected override ICollection<IItemNFCe> GetCollectionItemsToCalculate(WorkerContext<AutorizaNf> context) => context.Payload.ItemNFCeList;

    protected override IDadosNFCeCalculator GetDadosNotaToCalculate(WorkerContext<AutorizaNf> context) => context.Payload;

    protected override DadosNFCe GetDadosNotaToResponse(WorkerContext<AutorizaNf> context) => context.Payload;

    /// <summary>
    /// Every status gets the same prefix, so the files are saved as "Nfce-" followed by the access
    /// key and the extension.
    /// </summary>
    protected override string GetFileName(string codStatus) => "Nfce-";

    protected override int GetTipoProcessamentoSap() => TipoProcessamento.Autorizacao.ToIntValue();

    /// <summary>
    /// Only final authorization statuses create an integration row.
    /// </summary>
    protected override IEnumerable<string> GetValidCodesListForSapIntegration() => ConstsCommon.CodStatusFinalAutorizacao;

    protected override async Task ReportProblemsToThePdvAsync(RetornoPadraoClient response)
    {
        // The PDV flags come from the StatusSefaz table, and the excess marker comes from the
        // Excesso counters.
        await SetIndicaPdvAsync(response);
        await SetExcessoListAsync(response);
    }

    /// <summary>
    /// Only the route, compaction and media type are set here. FullUrl stays null, so
    /// SendApiBaseAsync fills it from the communication URL and takes the timeout from the issuer
    /// or the settings.
    /// </summary>
    protected override Task<RetornoPadraoClient> SendApiAsync(IWorkerContext<AutorizaNf> context, Stopwatch broadcastTime)
    {
        var httpClientData = new HttpClientData
        {
            Api = "api/NFCWebApi/EnviaNFCeJsonCompactado",
            Compact = true,
            JsonMediaType = "application/x-www-form-urlencoded",
        };

        return SendApiBaseAsync(context, httpClientData, broadcastTime);
    }

    protected override void SetDadosCalculados(WorkerContext<AutorizaNf> context, RetornoPadraoClient response) => SetDadosCalculadosBase(context, response);

    protected override Task ValidatePayloadAsync(IWorkerContext<AutorizaNf> context)
    {
        // A utilizaSAT equal to the CF-e request type means this station issues CF-e, so the NFC-e
        // is refused before any document check.
        if (GetConfiguracoes.utilizaSAT == TipoSolicitacaoVenda.Cfe.ToIntValue())
            GenerateExceptionResponsePadrao(GenerateRetorno(CodigosErro.XML049_DataHoraInvalida, context.UfCodeEmissor));

        return Task.CompletedTask;
    }

    protected override async Task<RetornoPadraoClient> ValidateRetornoProcessamentoAsync(IWorkerContext<AutorizaNf> context, RetornoPadraoClient retornoPadraoClient, bool devolveXml = false)
    {
        await CheckGetDadosEmissorAsync(context, retornoPadraoClient.DataAlteracao);

        // A status in the incomplete-process list saves a pending note and replaces cStat with the
        // incomplete-process code. Clearing XmlCompactado makes GenerateDanfeAsync fall back to
        // the locally built XML and keeps the cloud XML out of the saved files.
        var incompleteProcess = await GenerateIncompleteProcessAsync(context, retornoPadraoClient.cStat);
        if (incompleteProcess)
        {
            retornoPadraoClient.cStat = _processoIncompleto;
            retornoPadraoClient.XmlCompactado = null;
        }

        await UpdateSettingsContingenciaAsync(retornoPadraoClient);
        // The incompleteProcess flag makes SaveReturnAuthorizationAsync leave ProximaConsulta
        // empty.
        await SaveReturnAuthorizationAsync(context, retornoPadraoClient, TipoProcessamento.Padrao, incompleteProcess);
        context.Payload.SetDevolveXmlPdv(devolveXml);

        return retornoPadraoClient;
    }

    protected override async Task ValidationDocumentAsync(IWorkerContext<AutorizaNf> context)
    {
        ValidateInformedEmail(context);

        // A payload without an environment takes the issuer's; this reads context.DadosEmissor,
        // which GenerateDadosEmissorAsync filled earlier in ExecuteAsync.
        if (context.Payload.TpAmb == (byte)SefazEnvironment.None) context.Payload.TpAmb = context.DadosEmissor.Ambiente;

        // Passing true limits the search to pending rows, so a note whose earlier incomplete
        // process is settled passes. A pending one ends the run with the code from
        // DefineCodigoErro.
        var hasIncompleteProcess = await CheckNotaProcessoIncompletoAsync(context.Payload, context.IdEmit, true);
        GenerateRetornoProcessoIncompleto(context, hasIncompleteProcess);

        // Only contingency notes are built here; for other notes context.Xml stays null and
        // SendApiAsync sends the JSON.
        if (!context.Payload.GetTipoEmissaoContingencia())
            return;

        var parameters = new ValidateSchemaParameters
        {
            IsContingencia = true,
            CheckSchema = context.Payload.CheckSchema,
            UfCodeEmissor = context.UfCodeEmissor,
            VersionNt = context.DadosEmissor.Utiliza_NT_2025_002_v1_30 ? "1.30" : null
        };
        // The XML and its timing are kept on the context. SaveReturnAuthorizationAsync and
        // AddNotaProcessoIncompletoAsync store the XML zipped, GenerateDanfeAsync uses it when the
        // return has none, and TimeXml is copied to the response.
        var (schemaFailure, xml, timeXml) = await _autorizacaoHandler.GenerateAndValidateXmlSchemaAsync(context.Payload, parameters);
        context.TimeXml = timeXml;
        context.Xml = xml;
        // A schema failure is already a complete return and is thrown as it is.
        if (schemaFailure is not null) GenerateExceptionResponsePadrao(schemaFailure);
    }
}
