/*
 * Queries a CF-e and produces its DANFE through the WorkerBase hooks. Before any API call, the
 * document check asks the injected handler first by protocol, then by note number and SAT series.
 * The first non-null answer ends the request as a RetornoPadraoClientException carrying that
 * answer. Otherwise a single request goes to the CF-e query endpoint. End processing then
 * generates the DANFE, sets the XML and URL fields, and saves the DANFE and the XML. Status codes
 * 06000 and 07000 control whether a DANFE is made, the file name prefix and whether an
 * authorization link is returned.
 */
using Client.Common.Exceptions;
using Client.Common.Helpers;
using Client.Common.Models;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Interfaces;
using Client.Interfaces.Workers;
using Client.Interfaces.Workers.Services;
using Client.Models;
using Client.Models.RequestPayload;
using DanfeGenerator.Models;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using System.Diagnostics;

namespace Client.Workers;

/// <summary>
/// Worker para processamento de CFe.
/// </summary>
public class ConsultaCfeWorker : WorkerBase<ConsultaNf, RetornoPadraoClient>, IConsultaCfe
{
    /// <summary>
    /// Local source of CF-e answers. A non-null result from either lookup is returned in place of
    /// calling the API.
    /// </summary>
    private readonly ICfeHandler<DadosCfe> _cfeAutorizacaoHandler;

    protected override bool CheckStatusToGenerateDanfe(string codStatus)
    {
        // Uses ordinal string equality, so only these two exact codes produce a DANFE.
        return "06000".Equals(codStatus) || "07000".Equals(codStatus);
    }

    protected override RetornoPadraoClient ConvertStandardReturnExceptionToTResponse(RetornoPadraoClient retornoPadraoClient)
        => retornoPadraoClient;

    /// <summary>
    /// Selects the CF-e branch of the shared DANFE services.
    /// </summary>
    protected override DanfeWorkerType DanfeWorkerType => DanfeWorkerType.CFe;

    /// <inheritdoc cref="WorkerBase{ConsultaNf, RetornoPadraoClient}.DefineIdProduto(DadosBase)"/>
    protected override void DefineIdProduto(ConsultaNf payload) => payload?.SetIdProduto(TipoProduto.ConNFCe);

    /// <inheritdoc cref="WorkerBase{ConsultaNf, RetornoPadraoClient}.EndProcessingAsync(IWorkerContext{TRequest}, RetornoPadraoClient, Stopwatch)"/>
    protected override async Task EndProcessingAsync(IWorkerContext<ConsultaNf> context, RetornoPadraoClient retornoPadraoClient, Stopwatch totalTime)
    {
        // The DANFE is generated before the XML flag and URL are set, and both are complete before
        // the files are written.
        await GenerateDanfeAsync(context, retornoPadraoClient);
        SetDevolveXmlInRetorno(context, retornoPadraoClient);
        retornoPadraoClient.SetUlrDanfe(context.Payload?.DevolveXmlPdv());

        // A null payload passes null to DefineExtensionDanfe.
        var extensaoDanfe = DefineExtensionDanfe(context.Payload?.GetExtensaoDanfe());
        await SaveDanfeInDirectoryAsync(retornoPadraoClient, extensaoDanfe);
        await SaveXmlInDirectoryAsync(retornoPadraoClient);
    }

    /// <inheritdoc cref="WorkerBase{ConsultaNf, RetornoPadraoClient}.FinishProcessExceptionAsync(IWorkerContext{TRequest}, string)"/>
    protected override async Task<RetornoPadraoClient> FinishProcessExceptionAsync(IWorkerContext<ConsultaNf> context, string message)
    {
        // Returns Erro042 with the message and does not run the return processing that the
        // cancellation worker uses.
        return GenerateRetornoPadraoHelper.DefaultResponse(CodigosErro.Erro042, context.UfCodeEmissor, message);
    }

    /// <inheritdoc cref="WorkerBase{CancelaNf, RetornoPadraoClient}.GenerateExceptionResponsePadrao(RetornoPadraoClient)"/>
    protected override void GenerateExceptionResponsePadrao(RetornoPadraoClient retornoPadraoClient)
    {
        throw new RetornoPadraoClientException(retornoPadraoClient);
    }

    /// <inheritdoc cref="ConsultaNfceWorker.GenerateFastReportDanfeAsync(DadosDanfe, ConsultaNf, DadosEmissor, RetornoPadraoClient)"/>
    protected override async Task<byte[]> GenerateFastReportDanfeAsync(DadosDanfe dadosDanfe, ConsultaNf payload, DadosEmissor dadosEmissor, RetornoPadraoClient retornoPadraoClient)
    {
        // The layout is chosen from the payload, the emitter data and the response, then rendered
        // with the CF-e specific generator.
        var danfeType = GetDanfeType(payload, dadosEmissor, retornoPadraoClient);
        return await GenerateFastReportDanfeCfeAsync(dadosDanfe, danfeType, payload);
    }

    /// <inheritdoc cref="WorkerBase{CancelaNf, RetornoPadraoClient}.GenerateRetorno(CodigosErro, UfCode?, string)"/>
    protected override RetornoPadraoClient GenerateRetorno(CodigosErro codigosErro, UfCode? ufCodeEmissor, string descricao = "")
        => GenerateRetornoPadraoHelper.DefaultResponse(codigosErro, ufCodeEmissor, descricao);

    /// <inheritdoc cref="WorkerBase{CancelaNf, RetornoPadraoClient}.GetFileName(string)"/>
    protected override string GetFileName(string codStatus) => "06000".Equals(codStatus) ? "AD" : "ADC";

    protected override (string linkDanfe, string linkDanfeAutorizacao) GetUrlDanfe(RetornoPadraoClient response)
    {
        // The authorization link is returned only for 07000. Every other status returns the plain
        // DANFE link with a null second value.
        return "07000".Equals(response.cStat)
            ? (response.xUrlDanfe, response.xURLDanfeAutorizacao)
            : (response.xUrlDanfe, null);
    }

    /// <inheritdoc cref="WorkerBase{CancelaNf, RetornoPadraoClient}.SendApiAsync(IWorkerContext{TRequest}, System.Diagnostics.Stopwatch)"/>
    protected override async Task<RetornoPadraoClient> SendApiAsync(IWorkerContext<ConsultaNf> context, Stopwatch broadcastTime)
    {
        var httpClientData = new HttpClientData
        {
            Api = "api/NFCWebApi/ConsultaCFe"
        };

        // A single send with no resilience policy around it, unlike the cancellation worker.
        var result = await SendApiBaseAsync(context, httpClientData, broadcastTime);
        return result;
    }

    /// <inheritdoc cref="WorkerBase{ConsultaNf, RetornoPadraoClient}.UtilizaCfe(int)"/>
    protected override bool? UtilizaCfe(int utilizaCfe) => true;

    /// <inheritdoc cref="WorkerBase{ConsultaNf, RetornoPadraoClient}.ValidatePayloadAsync(IWorkerContext{TRequest})"/>
    protected override async Task ValidatePayloadAsync(IWorkerContext<ConsultaNf> context)
    {
        await Task.FromResult<RetornoPadraoClient?>(null);
    }

    /// <inheritdoc cref="WorkerBase{ConsultaNf, RetornoPadraoClient}.ValidationDocumentAsync(IWorkerContext{TRequest})"/>
    protected override async Task ValidationDocumentAsync(IWorkerContext<ConsultaNf> context)
    {
        // The protocol lookup runs first. A hit throws and the number-and-series lookup is
        // skipped.
        RetornoPadraoClient? response = await _cfeAutorizacaoHandler.ConsultaProtocoloAsync(context.Payload.Protocolo);
        if (response is not null) throw new RetornoPadraoClientException(response);

        // Reached only when the protocol lookup found nothing. A null result here lets processing
        // continue to the API call.
        response = await _cfeAutorizacaoHandler.ConsultaNumeroSerieAsync(context.Payload.NNF, context.Payload.SerieSat);
        if (response is not null) throw new RetornoPadraoClientException(response);
    }

    /// <inheritdoc cref="WorkerBase{CancelaNf, RetornoPadraoClient}"/>
    public ConsultaCfeWorker(
            IUnitOfWork unitOfWork,
            IScoppedLoggerClient<ConsultaCfeWorker> logger,
            IWorkerCommunicationServices communication,
            IWorkerCacheServices cache,
            IWorkerSecurityServices security,
            IWorkerDanfeServices danfe,
            IWorkerTributarioServices tributario,
            IFileIOWrapper fileIOWrapper,
            ICfeHandler<DadosCfe> cfeAutorizacaoHandler
        ) : base(unitOfWork, logger, communication, cache, security, danfe, tributario)
    {
        // The same fields as the cancellation worker are set, plus the handler. No payload
        // validator is stored, which matches the empty ValidatePayloadAsync.
        _fileIOWrapper = fileIOWrapper;
        _cfeAutorizacaoHandler = cfeAutorizacaoHandler;
        _payloadName = nameof(ConsultaNf);
        _responseName = nameof(RetornoPadraoClient);
        _workerName = nameof(ConsultaCfeWorker).ToLower();
    }
}
