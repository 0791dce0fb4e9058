/*
 * Processes a SAT integration return for a cancellation, following the same flow as the
 * authorization worker but with the cancellation handler, status "07000" and file name "ADC".
 * After the handler builds the response, ProcessRequestAsync also looks for the original
 * authorization. It reads the stored SAT XML of the record matched by protocol, takes its chCanc
 * attribute, drops "CFe", and finds the record whose authorization key matches. That record's
 * authorization URL is placed on the response, or a not-found message if the lookup fails.
 * GetUrlDanfe then returns both the cancellation and authorization links.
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
using MidaZa.Domain.Models.RequestPayload.Cancelamento;
using System.Diagnostics;

namespace Client.Workers;

public class TrataRetornoCfeCancelamentoWorker : WorkerBase<RetornoSatIntegracao, RetornoPadraoClient>, ITrataRetornoCfeCancelamento
{
    private readonly ICfeHandler<DadosCfeCancelamento> _cfeCancelamentoHandler;

    public TrataRetornoCfeCancelamentoWorker(IUnitOfWork unitOfWork, IScoppedLoggerClient<TrataRetornoCfeCancelamentoWorker> logger,
        IWorkerCommunicationServices communication, IWorkerCacheServices cache, IWorkerSecurityServices security, IWorkerDanfeServices danfe, IWorkerTributarioServices tributario,
        IFileIOWrapper fileIOWrapper, ICfeHandler<DadosCfeCancelamento> cfeCancelamentoHandler
        ) : base(unitOfWork, logger, communication, cache, security, danfe, tributario)
    {
        _fileIOWrapper = fileIOWrapper;
        _cfeCancelamentoHandler = cfeCancelamentoHandler;
        _payloadName = nameof(RetornoSatIntegracao);
        _responseName = nameof(RetornoPadraoClient);
        _workerName = nameof(TrataRetornoCfeCancelamentoWorker).ToLower();
    }

    protected override bool? UtilizaCfe(int utilizaCfe) => true;
    protected override Models.DanfeWorkerType DanfeWorkerType => Models.DanfeWorkerType.CFe;
    protected override void DefineIdProduto(RetornoSatIntegracao payload)
    {
        payload?.SetIdProduto(TipoProduto.SAT);
    }
    protected override (bool check, int idProduto) CheckEmissorProduto() => new(true, TipoProduto.SAT.ToIntValue());
    /// <summary>
    /// A DANFE is generated only when the status is exactly "07000"; a null or different status
    /// gives false.
    /// </summary>
    protected override bool CheckStatusToGenerateDanfe(string codStatus) => "07000".Equals(codStatus);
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
        // Saving below runs after DANFE generation and after the setters, which all act on the
        // same response object.
        await GenerateDanfeAsync(context, retornoPadraoClient);

        retornoPadraoClient.SetDevolveXml(context.Payload?.DevolveXml);
        retornoPadraoClient.SetUlrDanfe(context.Payload?.DevolveXml);

        var extensao = DefineExtensionDanfe(context.Payload?.GetExtensaoDanfe());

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
        RetornoSat retornoSat = _cfeCancelamentoHandler.ExecuteParse(context.Payload.Retorno);

        // The matched record is both passed to the handler and reused below to locate the
        // authorization.
        var jsonTable = await _unitOfWork.JsonRepository.FirstOrDefaultAsync(x => x.protocolo == context.Payload.ProtocoloSat);

        _cfeCancelamentoHandler.SetJsonTableIntegracao(jsonTable);

        RetornoPadraoClient retornoPadraoClient = await _cfeCancelamentoHandler.TreatsCfeReturnAsync(retornoSat.arquivoCFeBase64, retornoSat, context.Payload.Retorno, context.Payload.Cnpj, context.Payload.Email);

        // This text stays as the authorization URL unless every step of the lookup below succeeds.
        string urlAutorizacaoCfe = "Url de autorização não encontrada.";

        // The lookup is attempted only when the stored XML parses; when no record was found, a
        // null string is passed to TryParse.
        if (XDocumentHelper.TryParse(jsonTable?.xmlSAT, out var xDocumentCfe))
        {
            // Replace removes every "CFe" in the value, not only a prefix, so "CFeABC" becomes
            // "ABC" before it is compared to chave_Autorizacao.
            var chNfeAutorizacao = xDocumentCfe.GetFirstAttributeByName("chCanc").Value.Replace("CFe", "");

            var jsonAutorizacao = await _unitOfWork.JsonRepository.FirstOrDefaultAsync(x => x.chave_Autorizacao == chNfeAutorizacao);

            // When no authorization record matches the key, the default text is kept.
            if (jsonAutorizacao != null)
            {
                urlAutorizacaoCfe = jsonAutorizacao.URL_Autorizacao;
            }
        }

        // Set after TreatsCfeReturnAsync, so it replaces any value the handler put there.
        retornoPadraoClient.xURLDanfeAutorizacao = urlAutorizacaoCfe;

        return retornoPadraoClient;
    }
    protected override Task<byte[]> GenerateFastReportDanfeAsync(DadosDanfe dadosDanfe, RetornoSatIntegracao payload, DadosEmissor dadosEmissor, RetornoPadraoClient retornoPadraoClient)
        => GenerateFastReportDanfeCfeAsync(dadosDanfe, GetDanfeType(payload, dadosEmissor, retornoPadraoClient), payload);

    /// <summary>
    /// The file name value is fixed at "ADC" for every status.
    /// </summary>
    protected override string GetFileName(string codStatus) => "ADC";
    protected override int GetTipoProcessamentoSap() => TipoProcessamento.Cancelamento.ToIntValue();
    protected override IEnumerable<string> GetValidCodesListForSapIntegration()
    {
        // Only statuses in this final cancellation list are accepted for SAP integration.
        return ConstsCommon.CodStatusFinalCancelamento;
    }
    /// <summary>
    /// Pairs the cancellation DANFE link with the authorization link that ProcessRequestAsync
    /// filled in.
    /// </summary>
    protected override (string linkDanfe, string linkDanfeAutorizacao) GetUrlDanfe(RetornoPadraoClient response)
        => (response.xUrlDanfe, response.xURLDanfeAutorizacao);
}
