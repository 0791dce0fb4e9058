/*
 * Handles a SAT end-to-end test request by filling in the hooks of the shared worker base for a
 * TesteFimAFim payload, producing a RetornoPadraoClient. ProcessRequestAsync first lets
 * UseSatNetwork choose between an immediate answer, the local CFe handler, or an integration host.
 * For the integration host, it flags the payload, points the context's base address at that host,
 * and has SendApiAsync post to the Sat/TesteFimAFim route without authentication. Validation and
 * SAP-integration hooks do nothing, and the error hooks build or throw the standard response.
 */
using Client.VALNENEX;
using Client.Common.Exceptions;
using Client.Common.Helpers;
using Client.Common.Models;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Interfaces;
using Client.Interfaces.Workers;
using Client.Interfaces.Workers.Services;
using Client.Models.RequestPayload;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;
using System.Diagnostics;

namespace Client.Workers;

public class TesteFimAFimWorker : WorkerBase<TesteFimAFim, RetornoPadraoClient>, ITesteFimAFim
{
    /// <summary>
    /// Handler used only on the direct path, when UseSatNetwork does not choose integration.
    /// </summary>
    private readonly ICfeHandler<TesteFimAFim> _cfeTesteFimAFimHandler;

    public TesteFimAFimWorker(
        IUnitOfWork unitOfWork, IScoppedLoggerClient<TesteFimAFimWorker> logger,
        IWorkerCommunicationServices communication, IWorkerCacheServices cache, IWorkerSecurityServices security, IWorkerDanfeServices danfe, IWorkerTributarioServices tributario,
        ICfeHandler<TesteFimAFim> cfeTesteFimAFimHandler
        )
        : base(unitOfWork, logger, communication, cache, security, danfe, tributario)
    {
        _cfeTesteFimAFimHandler = cfeTesteFimAFimHandler;
        // These names are set for the base class to use; the worker name is lowercased, so it
        // becomes "testefimafimworker".
        _payloadName = nameof(TesteFimAFim);
        _responseName = nameof(RetornoPadraoClient);
        _workerName = nameof(TesteFimAFimWorker).ToLower();
    }

    protected override void DefineIdProduto(TesteFimAFim payload)
    {
        // The null-conditional call leaves a null payload untouched instead of throwing.
        payload?.SetIdProduto(TipoProduto.SAT);
    }

    protected override async Task GenerateDadosEmissorAsync(IWorkerContext<TesteFimAFim> context)
        => await GenerateDadosEmissorInCacheAsync(context);
    /// <summary>
    /// The emitter check always passes and reports the SAT product id, the same product
    /// DefineIdProduto stamps on the payload.
    /// </summary>
    protected override (bool check, int idProduto) CheckEmissorProduto() => new(true, TipoProduto.SAT.ToIntValue());
    protected override async Task ChangeCnpjEmissorCfeHmlAsync(IWorkerContext<TesteFimAFim> context)
    {
        // Overwrites the payload CNPJ with whatever the shared lookup returns, with no fallback
        // when it is empty.
        context.Payload.CNPJ = await ChangeCnpjEmissorCfeAsync(context);
    }
    protected override Task VerifySapIntegrationAsync(WorkerContext<TesteFimAFim> context, RetornoPadraoClient response)
        => Task.CompletedTask;
    protected override RetornoPadraoClient ConvertStandardReturnExceptionToTResponse(RetornoPadraoClient retornoPadraoClient)
        => retornoPadraoClient;
    protected override RetornoPadraoClient GenerateRetorno(CodigosErro codigosErro, UfCode? ufCodeEmissor, string descricao = "")
        => GenerateRetornoPadraoHelper.DefaultResponse(codigosErro, ufCodeEmissor, descricao);
    protected override void GenerateExceptionResponsePadrao(RetornoPadraoClient retornoPadraoClient)
    => throw new RetornoPadraoClientException(retornoPadraoClient);
    protected override Task<RetornoPadraoClient> FinishProcessExceptionAsync(IWorkerContext<TesteFimAFim> context, string message)
    => Task.FromResult(GenerateRetornoPadraoHelper.DefaultResponse(CodigosErro.ExceptionInterno, context.UfCodeEmissor, message));
    protected override Task ValidatePayloadAsync(IWorkerContext<TesteFimAFim> context)
    {
        return Task.CompletedTask;
    }
    protected override async Task<RetornoPadraoClient> ProcessRequestAsync(IWorkerContext<TesteFimAFim> context)
    {
        var configuracoes = GetConfiguracoes;

        // The route depends on the payload's integration flag and the host-check setting; a
        // non-null response here is an early answer and ends processing.
        var (retornoPadraoClient, useIntegration, hostComunicacaoSatIntegracao) = await UseSatNetwork(context.Payload.UsingIntegracao, configuracoes.CheckValidHost);
        if (retornoPadraoClient != null)
        {
            return retornoPadraoClient;
        }

        if (!useIntegration)
        {
            // On the direct path, the cash register number is passed as text and the handler's
            // response is returned unchanged.
            return await _cfeTesteFimAFimHandler.EnviarDadosCfeAsync(context.Payload, context.DadosEmissor, context.Payload.NumeroCaixa.ToString());
        }

        // On the integration path, the flag and the host url are put on the context before
        // SendApiAsync receives it.
        context.Payload.UsingIntegracao = true;
        context.BaseAdress = hostComunicacaoSatIntegracao.url;
        var broadcastTime = new Stopwatch();
        // The stopwatch is started here and passed to the send, while the reported time comes from
        // the context's TimeCommunication, copied as text.
        broadcastTime.Start();
        retornoPadraoClient = await SendApiAsync(context, broadcastTime);
        retornoPadraoClient.TimeCommunication = context.TimeCommunication.ToString();
        return retornoPadraoClient;
    }
    protected override async Task<RetornoPadraoClient> SendApiAsync(IWorkerContext<TesteFimAFim> context, Stopwatch broadcastTime)
    {
        var httpData = new HttpClientData()
        {
            Api = "Sat/TesteFimAFim",
            UseAuthentication = false
        };

        var response = await SendApiBaseAsync(context, httpData, broadcastTime);
        return response;
    }
    /// <summary>
    /// Yields true only when the code equals the integer value of the CFe sale request type,
    /// otherwise false; it never yields null.
    /// </summary>
    protected override bool? UtilizaCfe(int utilizaCfe) => utilizaCfe == TipoSolicitacaoVenda.CFe.ToIntValue();
}
