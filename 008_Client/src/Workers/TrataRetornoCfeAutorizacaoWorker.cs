/*
 * Processes a SAT integration return for an authorization. ProcessRequestAsync parses the raw
 * return with the authorization handler and loads the stored JSON record whose protocol matches
 * the payload's SAT protocol. It gives that record to the handler, which then builds the response
 * from the base64 CFe file, the parsed return, the raw text, the CNPJ and the e-mail.
 * EndProcessingAsync then generates the DANFE, applies the payload's DevolveXml to the response
 * and saves the DANFE and XML files. The handler receives the record through
 * SetJsonTableIntegracao before TreatsCfeReturnAsync, so that order must be kept.
 */
using Client.VALNENEX;
using Client.Common.Exceptions;
using Client.Common.External.Model;
using Client.Common.Helpers;
using Client.Common.Models;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Interfaces;
using Client.Interfaces.Workers;
using Client.Interfaces.Workers.Services;
using Client.Models;
using DanfeGenerator.Models;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using System.Diagnostics;

namespace Client.Workers;

public class TrataRetornoCfeAutorizacaoWorker :
    WorkerBase<RetornoSatIntegracao, RetornoPadraoClient>, ITrataRetornoCfeAutorizacao
{
    private readonly ICfeHandler<DadosCfe> _cfeAutorizacaoHandler;

    public TrataRetornoCfeAutorizacaoWorker(IUnitOfWork unitOfWork, IScoppedLoggerClient<TrataRetornoCfeAutorizacaoWorker> logger,
        IWorkerCommunicationServices communication, IWorkerCacheServices cache, IWorkerSecurityServices security, IWorkerDanfeServices danfe, IWorkerTributarioServices tributario,
        IFileIOWrapper fileIOWrapper, ICfeHandler<DadosCfe> cfeAutorizacaoHandler
        ) : base(unitOfWork, logger, communication, cache, security, danfe, tributario)
    {
        // Assigns the file wrapper field declared in the base class.
        _fileIOWrapper = fileIOWrapper;
        _cfeAutorizacaoHandler = cfeAutorizacaoHandler;
        _payloadName = nameof(RetornoSatIntegracao);
        _responseName = nameof(RetornoPadraoClient);
        _workerName = nameof(TrataRetornoCfeAutorizacaoWorker).ToLower();
    }

    /// <summary>
    /// Every request is treated as CFe, whatever code is passed in.
    /// </summary>
    protected override bool? UtilizaCfe(int utilizaCfe) => true;
    protected override Models.DanfeWorkerType DanfeWorkerType => Models.DanfeWorkerType.CFe;
    protected override void DefineIdProduto(RetornoSatIntegracao payload)
    {
        payload?.SetIdProduto(TipoProduto.SAT);
    }
    protected override (bool check, int idProduto) CheckEmissorProduto() => new(true, TipoProduto.SAT.ToIntValue());
    /// <summary>
    /// A DANFE is generated only when the status is exactly "06000"; a null or different status
    /// gives false.
    /// </summary>
    protected override bool CheckStatusToGenerateDanfe(string codStatus) => "06000".Equals(codStatus);
    /// <summary>
    /// Prefers the CNPJ from the shared lookup; when it is null or empty, it falls back to the
    /// first main-emitter record.
    /// </summary>
    protected override async Task ChangeCnpjEmissorCfeHmlAsync(IWorkerContext<RetornoSatIntegracao> context)
    {
        var cnpj = await ChangeCnpjEmissorCfeAsync(context);

        if (!string.IsNullOrEmpty(cnpj))
        {
            context.Payload.SetCnpj(cnpj);

            return;
        }

        var entidadeEmissor = await _unitOfWork.EmissorPrincipalRepository.FirstAsync();
        context.Payload.SetCnpj(entidadeEmissor.CNPJ);
    }
    protected override async Task EndProcessingAsync(IWorkerContext<RetornoSatIntegracao> context, RetornoPadraoClient retornoPadraoClient, Stopwatch totalTime)
    {
        await GenerateDanfeAsync(context, retornoPadraoClient);

        // The null-conditional access passes null through when there is no payload.
        retornoPadraoClient.SetDevolveXml(context.Payload?.DevolveXml);
        retornoPadraoClient.SetUlrDanfe(context.Payload?.DevolveXml);

        // The extension comes from the payload and is used only for saving the DANFE file below.
        var extensao = DefineExtensionDanfe(context.Payload?.GetExtensaoDanfe());

        // Saving runs after GenerateDanfeAsync and the setters above, which all act on the same
        // response object.
        await SaveDanfeInDirectoryAsync(retornoPadraoClient, extensao);
        await SaveXmlInDirectoryAsync(retornoPadraoClient);
    }
    protected override RetornoPadraoClient ConvertStandardReturnExceptionToTResponse(RetornoPadraoClient retornoPadraoClient)
        => retornoPadraoClient;
    protected override RetornoPadraoClient GenerateRetorno(CodigosErro codigosErro, UfCode? ufCodeEmissor, string descricao = "")
        => GenerateRetornoPadraoHelper.DefaultResponse(codigosErro, ufCodeEmissor, descricao);
    protected override Task<RetornoPadraoClient> FinishProcessExceptionAsync(IWorkerContext<RetornoSatIntegracao> context, string message)
        => Task.FromResult(GenerateRetornoPadraoHelper.DefaultResponse(CodigosErro.ExceptionInterno, context.UfCodeEmissor, message));
    protected override void GenerateExceptionResponsePadrao(RetornoPadraoClient retornoPadraoClient)
        => throw new RetornoPadraoClientException(retornoPadraoClient);
    protected override Task ValidatePayloadAsync(IWorkerContext<RetornoSatIntegracao> context)
    {
        // Performs no validation; it returns an already completed task whose value is unused.
        return Task.FromResult<RetornoPadraoClient>(default);
    }
    protected override async Task<RetornoPadraoClient> ProcessRequestAsync(IWorkerContext<RetornoSatIntegracao> context)
    {
        RetornoSat retornoSat = _cfeAutorizacaoHandler.ExecuteParse(context.Payload.Retorno);

        // FirstOrDefaultAsync gives null when no record has this protocol, and that null is still
        // handed to the handler.
        var jsonTable = await _unitOfWork.JsonRepository.FirstOrDefaultAsync(x => x.protocolo == context.Payload.ProtocoloSat);

        _cfeAutorizacaoHandler.SetJsonTableIntegracao(jsonTable);

        // The base64 file is taken from the parsed return, while the raw return text is passed
        // alongside it.
        RetornoPadraoClient retornoPadraoClient = await _cfeAutorizacaoHandler.TreatsCfeReturnAsync(retornoSat.arquivoCFeBase64, retornoSat, context.Payload.Retorno, context.Payload.Cnpj, context.Payload.Email);
        return retornoPadraoClient;
    }
    protected override Task<byte[]> GenerateFastReportDanfeAsync(DadosDanfe dadosDanfe, RetornoSatIntegracao payload, DadosEmissor dadosEmissor, RetornoPadraoClient retornoPadraoClient)
        => GenerateFastReportDanfeCfeAsync(dadosDanfe, GetDanfeType(payload, dadosEmissor, retornoPadraoClient), payload);

    /// <summary>
    /// The file name value is fixed at "AD" for every status.
    /// </summary>
    protected override string GetFileName(string codStatus) => "AD";
    protected override int GetTipoProcessamentoSap() => TipoProcessamento.Autorizacao.ToIntValue();
    protected override IEnumerable<string> GetValidCodesListForSapIntegration()
    {
        // Only statuses in this final authorization list are accepted for SAP integration.
        return ConstsCommon.CodStatusFinalAutorizacao;
    }
}
