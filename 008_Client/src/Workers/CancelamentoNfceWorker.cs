/*
 * Cancels an NFC-e by filling in the hooks that WorkerBase calls. The request payload is checked
 * with the injected FluentValidation validator. The document checks then look for an incomplete
 * process and, for ECF emissions, for pending contingency notes. The cancel endpoint is called
 * inside the resilience policy, and an invalid event date can be retried with the date the server
 * returned. The response status is then remapped for incomplete processes and saved. Finally the
 * XML is stored and the crash file removed. Failures leave the flow as a
 * RetornoPadraoClientException that carries a standard response.
 */
using Client.VALNENEX;
using Client.Common;
using Client.Common.Exceptions;
using Client.Common.Helpers;
using Client.Common.Models;
using Client.Extensions;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Interfaces;
using Client.Interfaces.Workers;
using Client.Interfaces.Workers.Services;
using Client.Models;
using Client.Models.RequestPayload;
using Client.Models.Validation;
using FluentValidation;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.RequestPayload;
using MidaZa.Domain.Models.RequestPayload.Cancelamento;
using System.Diagnostics;

namespace Client.Workers;

public class CancelamentoNfceWorker : WorkerBase<CancelaNf, RetornoPadraoClient>, ICancelamentoNfce
{
    /// <summary>
    /// Injected validator that ValidatePayloadAsync runs against a context built from the payload
    /// and the emitter's environment.
    /// </summary>
    private readonly AbstractValidator<CancelamentoNfValidationContext> _payloadValidator;

    /// <summary>
    /// Verifica se a contingência foi enviada
    /// </summary>
    /// <param name="context">Contexto com as informações da requisição.</param>
    /// <param name="pendingNotes">Autorizações pendentes</param>
    private async Task CheckIfContingencyWasSentAsync(IWorkerContext<CancelaNf> context, IEnumerable<AutorizacoesPendentes> pendingNotes)
    {
        // The incoming list only decides whether to continue; an empty list, which every non-ECF
        // request passes, ends the check.
        if (!pendingNotes.Any()) return;
        // Pending notes are fetched again with the same arguments instead of reusing the list
        // passed in, so only notes still pending at this moment block the cancellation.
        pendingNotes = await SearchPendingNotesAsync(context, true);
        if (!pendingNotes.Any()) return;

        // This call always throws, so a cancellation with pending contingency notes stops here
        // with Erro031.
        GenerateReturnForDocumentNotSent(context, CodigosErro.Erro031, "");
    }

    /// <summary>
    /// Verifica se o codigo de resposta é relacionado a data do evento inválida.
    /// </summary>
    /// <param name="context">Contexto com as informações da requisição.</param>
    /// <param name="retornoPadraoClient">Retorno padrão do cliente.</param>
    /// <param name="mustReprocess">Se deve reprocessar caso seja possível.</param>
    private void CheckInvalidDateCode(IWorkerContext<CancelaNf> context, RetornoPadraoClient retornoPadraoClient, bool mustReprocess)
    {
        // Statuses outside the invalid-event-date list pass through unchanged to the caller.
        if (!ConstsCommon.CodStatusDataEventoInvalida.Contains(retornoPadraoClient.cStat)) return;
        // On a run where reprocessing is not allowed, the server response itself is raised as the
        // error result.
        if (!mustReprocess) throw new RetornoPadraoClientException(retornoPadraoClient);

        _logger.LoggerInformation("Payload Retorno data evento inválida", retornoPadraoClient);
        // Replaces the request's event time with the server's return time before throwing. A later
        // run of the send delegate then resubmits with that time.
        context.Payload.DhEvento = retornoPadraoClient.dhRetorno;
        throw new InvalidEventDateException();
    }

    /// <summary>
    /// Gera o retorno para documento não enviado e o gera exceção de retorno.
    /// </summary>
    /// <param name="context">Contexto com as informações da requisição.</param>
    /// <param name="codigosErro">Código de erro interno.</param>
    /// <param name="msg">Mensagem a ser informada.</param>
    private void GenerateReturnForDocumentNotSent(IWorkerContext<CancelaNf> context, CodigosErro codigosErro, string msg)
    {
        // When scheduling is allowed the caller's error code is kept. Otherwise the response is
        // rebuilt as Erro024 but keeps the first response's xMotivo text.
        var retorno = GenerateRetornoPadraoHelper.DefaultResponse(codigosErro, context.UfCodeEmissor, msg);
        var permiteAgendar = AllowsSchedulingProcessoIncompleto(context.Payload);
        if (!permiteAgendar) retorno = GenerateRetornoPadraoHelper.DefaultResponse(CodigosErro.Erro024, context.UfCodeEmissor, retorno.xMotivo);

        // Throws in this class, so the method never returns normally.
        GenerateExceptionResponsePadrao(retorno);
    }

    /// <summary>
    /// Remove arquivo de crash de cancelamento
    /// </summary>
    private void RemoveCrashFile(string codStatus, CancelaNf payload)
    {
        // Cancellation-final and inutilização-final statuses delete the same crash file, found by
        // CNPJ, note number and series. Any other status leaves it in place.
        if (ConstsCommon.CodStatusFinalCancelamento.Contains(codStatus))
            _fileIOWrapper.DeleteCrashFile(payload.GetCnpj(), payload.GetNumeroNota(), payload.GetSerieInteger());
        else if (ConstsCommon.CodStatusFinalInutilizacao.Contains(codStatus))
            _fileIOWrapper.DeleteCrashFile(payload.GetCnpj(), payload.GetNumeroNota(), payload.GetSerieInteger());
    }

    /// <inheritdoc cref="WorkerBase{CancelaNf, RetornoPadraoClient}.AllowsSchedulingProcessoIncompleto(DadosBase)"/>
    protected override bool AllowsSchedulingProcessoIncompleto(CancelaNf payload) => !payload.GetControleRetornoPdv();

    /// <inheritdoc cref="WorkerBase{CancelaNf, RetornoPadraoClient}.ConvertStandardReturnExceptionToTResponse(RetornoPadraoClient)"/>
    protected override RetornoPadraoClient ConvertStandardReturnExceptionToTResponse(RetornoPadraoClient retornoPadraoClient)
        => retornoPadraoClient;

    /// <inheritdoc cref="WorkerBase{CancelaNf, RetornoPadraoClient}.DefineCodigoErro(bool)"/>
    protected override CodigosErro DefineCodigoErro(bool permiteAgendarCancInut)
        => permiteAgendarCancInut ? CodigosErro.Erro039 : CodigosErro.Erro020;

    /// <inheritdoc cref="WorkerBase{CancelaNf, RetornoPadraoClient}.DefineIdProduto(DadosBase)"/>
    protected override void DefineIdProduto(CancelaNf payload)
    {
        if (payload is null) return;
        // A null key, or one that is not exactly 44 characters long, skips the model check and is
        // treated as an NFC-e cancellation.
        if (payload.ChNFe?.Length != 44)
        {
            payload.SetIdProduto(TipoProduto.CanNFCe);
            return;
        }

        // Only model "65" is accepted. Model "59" is rejected with Erro049, and any other model
        // with Erro061, whose message names the model.
        switch (payload.GetModeloNf())
        {
            case "65":
                payload.SetIdProduto(TipoProduto.CanNFCe);
                break;
            case "59":
                var retorno = GenerateRetornoPadraoHelper.DefaultResponse(CodigosErro.Erro049);
                GenerateExceptionResponsePadrao(retorno);
                break;
            default:
                retorno = GenerateRetornoPadraoHelper.DefaultResponse(CodigosErro.Erro061, null, $"Modelo inválido {payload.GetModeloNf()}");
                GenerateExceptionResponsePadrao(retorno);
                break;
        }
    }

    /// <inheritdoc cref="WorkerBase{CancelaNf, RetornoPadraoClient}.EndProcessingAsync(IWorkerContext{TRequest}, RetornoPadraoClient, Stopwatch)"/>
    protected override async Task EndProcessingAsync(IWorkerContext<CancelaNf> context, RetornoPadraoClient retornoPadraoClient, Stopwatch totalTime)
    {
        // The XML-return flag and the note key are set on the response before it is saved to disk,
        // so the stored file reflects both.
        SetDevolveXmlInRetorno(context, retornoPadraoClient);
        retornoPadraoClient.SetKeyNfe(context.Payload?.ChNFe);

        await SaveXmlInDirectoryAsync(retornoPadraoClient);

        // Runs after the XML is saved. The crash file is removed only for a final cancel or
        // inutilização status.
        RemoveCrashFile(retornoPadraoClient.cStat, context.Payload);

        DefineCentralContingencia(context, retornoPadraoClient);
    }

    /// <inheritdoc cref="WorkerBase{CancelaNf, RetornoPadraoClient}.ExecuteSapIntegrationAsync(IWorkerContext{TRequest}, RetornoPadraoClient)"/>
    protected override async Task ExecuteSapIntegrationAsync(IWorkerContext<CancelaNf> context, RetornoPadraoClient response)
    {
        await ExecuteSapIntegrationCancelamentoAsync(context, response);
    }

    /// <inheritdoc cref="WorkerBase{CancelaNf, RetornoPadraoClient}.FinishProcessExceptionAsync(IWorkerContext{TRequest}, string)"/>
    protected override async Task<RetornoPadraoClient> FinishProcessExceptionAsync(IWorkerContext<CancelaNf> context, string message)
    {
        // Builds an Erro020 response carrying the exception message. It is then passed through the
        // normal return processing so that it gets recorded.
        var retorno = GenerateRetornoPadraoHelper.DefaultResponse(CodigosErro.Erro020, context.UfCodeEmissor, message);
        try
        {
            // This call may rewrite retorno.cStat in place. Any failure is only logged, so the
            // caller still receives the response.
            await ValidateRetornoProcessamentoAsync(context, retorno, devolveXml: false);
        }
        catch (Exception ex)
        {
            _logger.LoggerError(ex, "Falha ao finalizar Retorno Padrão");
        }

        return retorno;
    }

    /// <inheritdoc cref="WorkerBase{CancelaNf, RetornoPadraoClient}.GenerateExceptionResponsePadrao(RetornoPadraoClient)"/>
    protected override void GenerateExceptionResponsePadrao(RetornoPadraoClient retornoPadraoClient)
    {
        throw new RetornoPadraoClientException(retornoPadraoClient);
    }

    /// <inheritdoc cref="WorkerBase{CancelaNf, RetornoPadraoClient}.GenerateIncompleteProcessAsync(IWorkerContext{TRequest}, string)"/>
    protected override async Task<bool> GenerateIncompleteProcessAsync(IWorkerContext<CancelaNf> context, string codStatus)
    {
        // Only statuses that CheckReturnMustGenerateProcessoIncompleto accepts add an
        // incomplete-process record. A true result tells the caller that one was added.
        if (!CheckReturnMustGenerateProcessoIncompleto(codStatus)) return false;

        await AddNotaProcessoIncompletoAsync(context);

        return true;
    }

    /// <inheritdoc cref="WorkerBase{CancelaNf, RetornoPadraoClient}.GenerateRetorno(CodigosErro, UfCode?, string)"/>
    protected override RetornoPadraoClient GenerateRetorno(CodigosErro codigosErro, UfCode? ufCodeEmissor, string descricao = "")
        => GenerateRetornoPadraoHelper.DefaultResponse(codigosErro, ufCodeEmissor, descricao);

    /// <inheritdoc cref="WorkerBase{CancelaNf, RetornoPadraoClient}.GetFileName(string)"/>
    protected override string GetFileName(string codStatus) => "Nfce-";

    /// <inheritdoc cref="WorkerBase{CancelaNf, RetornoPadraoClient}.GetTipoProcessamentoSap"/>
    protected override int GetTipoProcessamentoSap() => TipoProcessamento.Cancelamento.ToIntValue();

    /// <inheritdoc cref="WorkerBase{CancelaNf, RetornoPadraoClient}.GetValidCodesListForSapIntegration"/>
    protected override IEnumerable<string> GetValidCodesListForSapIntegration()
        => ConstsCommon.CodStatusFinalCancelamento;

    /// <inheritdoc cref="WorkerBase{CancelaNf, RetornoPadraoClient}.ReportProblemsToThePdvAsync(RetornoPadraoClient)"/>
    protected override async Task ReportProblemsToThePdvAsync(RetornoPadraoClient response)
    {
        await SetIndicaPdvAsync(response);
        await SetExcessoListAsync(response);
    }

    /// <inheritdoc cref="WorkerBase{CancelaNf, RetornoPadraoClient}.SendApiAsync(IWorkerContext{TRequest}, Stopwatch)"/>
    protected override async Task<RetornoPadraoClient> SendApiAsync(IWorkerContext<CancelaNf> context, Stopwatch broadcastTime)
    {
        // Runs before any request is sent.
        ExceptionBeforeAuthorization(context);

        var httpClientData = new HttpClientData
        {
            Api = "api/NFCWebApi/CancelaNFCe"
        };

        // Captured by the delegate so its value persists across runs of the policy. It starts
        // false.
        var mustReprocessInvalidDate = false;
        var result = await _resiliencePolicies.ExecuteAsync(async ctx =>
        {
            // Flips on every run, so it is true on the first run and false on the second. A second
            // invalid-date status therefore raises the server response instead of retrying again.
            mustReprocessInvalidDate = !mustReprocessInvalidDate;

            var retornoPadrao = await SendApiBaseAsync(context, httpClientData, broadcastTime);

            ExceptionAfterAuthorization(context);

            // Must come after ExceptionAfterAuthorization. It throws when the status is in the
            // invalid-date list, so the policy decides whether another run happens.
            CheckInvalidDateCode(context, retornoPadrao, mustReprocessInvalidDate);

            return retornoPadrao;
        }, _pollyContext);
        return result;
    }

    /// <inheritdoc cref="WorkerBase{CancelaNf, RetornoPadraoClient}.ValidatePayloadAsync(IWorkerContext{TRequest})"/>
    protected override async Task ValidatePayloadAsync(IWorkerContext<CancelaNf> context)
    {
        // Validation needs the emitter's environment, so DadosEmissor must already be loaded in
        // the context.
        var validationContext = CancelamentoNfValidationContext.Create(context.Payload, context.DadosEmissor.Ambiente);
        var validation = await _payloadValidator.ValidateAsync(validationContext);
        ValidationResult(context, validation);
    }

    /// <inheritdoc cref="WorkerBase{CancelaNf, RetornoPadraoClient}.ValidateRetornoProcessamentoAsync(IWorkerContext{TRequest}, RetornoPadraoClient, bool)"/>
    protected override async Task<RetornoPadraoClient> ValidateRetornoProcessamentoAsync(IWorkerContext<CancelaNf> context, RetornoPadraoClient retornoPadraoClient, bool devolveXml = false)
    {
        // Uses the response's change date to decide whether the emitter data must be refreshed
        // before anything is saved.
        await CheckGetDadosEmissorAsync(context, retornoPadraoClient.DataAlteracao);

        // When a record is added, the status is first set to M0020 and the scheduling rule is
        // read. permiteAgendar stays false when no record was added.
        var generateIncompleteProcess = await GenerateIncompleteProcessAsync(context, retornoPadraoClient.cStat);
        var permiteAgendar = false;
        if (generateIncompleteProcess)
        {
            retornoPadraoClient.cStat = "M0020";
            permiteAgendar = AllowsSchedulingProcessoIncompleto(context.Payload);
        }

        // With a record added, the final status comes from Erro039 when scheduling is allowed and
        // from Erro005 otherwise. Without a record, cStat keeps the server's value.
        if (generateIncompleteProcess && !permiteAgendar) retornoPadraoClient.cStat = GenerateRetornoPadraoHelper.DefineCodStatus(CodigosErro.Erro005);
        if (permiteAgendar) retornoPadraoClient.cStat = GenerateRetornoPadraoHelper.DefineCodStatus(CodigosErro.Erro039);

        await UpdateSettingsContingenciaAsync(retornoPadraoClient);

        // The incomplete-process flag is passed on so the saved authorization matches the remapped
        // status.
        await SaveReturnAuthorizationAsync(context, retornoPadraoClient, TipoProcessamento.Cancelamento, generateIncompleteProcess);
        return retornoPadraoClient;
    }

    /// <inheritdoc cref="WorkerBase{CancelaNf, RetornoPadraoClient}.ValidationDocumentAsync(IWorkerContext{TRequest})"/>
    protected override async Task ValidationDocumentAsync(IWorkerContext<CancelaNf> context)
    {
        // Returns with an error if an incomplete process already exists for this note.
        var hasIncompleteProcess = await CheckNotaProcessoIncompletoAsync(context.Payload, context.IdEmit, true);
        GenerateRetornoProcessoIncompleto(context, hasIncompleteProcess);

        // Non-ECF emissions keep the empty array, so the contingency check below returns at once.
        IEnumerable<AutorizacoesPendentes> contingency = Array.Empty<AutorizacoesPendentes>();
        if (context.Payload.GetTipoEmissao() == TipoEmissao.ECF)
            contingency = await SearchPendingNotesAsync(context, true);

        await CheckIfContingencyWasSentAsync(context, contingency);
    }

    /// <inheritdoc cref="WorkerBase{CancelaNf, RetornoPadraoClient}"/>
    public CancelamentoNfceWorker(
            IUnitOfWork unitOfWork,
            IScoppedLoggerClient<CancelamentoNfceWorker> logger,
            IWorkerCommunicationServices communication,
            IWorkerCacheServices cache,
            IWorkerSecurityServices security,
            IWorkerDanfeServices danfe,
            IWorkerTributarioServices tributario,
            AbstractValidator<CancelamentoNfValidationContext> payloadValidator,
            IFileIOWrapper fileIOWrapper
        ) : base(unitOfWork, logger, communication, cache, security, danfe, tributario)
    {
        // These names come from the base class and are used there. The worker name becomes
        // "cancelamentonfceworker".
        _fileIOWrapper = fileIOWrapper;
        _payloadValidator = payloadValidator;
        _payloadName = nameof(CancelaNf);
        _responseName = nameof(RetornoPadraoClient);
        _workerName = nameof(CancelamentoNfceWorker).ToLower();
    }
}
