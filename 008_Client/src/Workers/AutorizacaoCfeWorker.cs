/*
 * Authorizes a sale document for a fiscal product by filling in the hooks of a generic worker that
 * takes an AutorizaNf payload and yields a RetornoPadraoClient. ProcessRequestAsync picks between
 * two paths using UseSatNetwork. With no network host, it sends straight through the injected
 * handler. Otherwise it forwards the payload to the host's "NFCe/Autoriza" endpoint with DANFE
 * generation switched off. After a "06000" status, the host record stores the returned SAT serial,
 * and EndProcessingAsync builds the DANFE and saves it with the XML. ValidationDocumentAsync
 * aborts by throwing when the protocol lookup returns a response.
 */
using Client.VALNENEX;
using Client.Common.Extensions;
using Client.Common.Helpers;
using Client.Common.Models;
using Client.Interfaces;
using Client.Interfaces.Workers;
using Client.Interfaces.Workers.Services;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Models;
using Client.Models.RequestPayload;
using Client.Models.Validation;
using DanfeGenerator;
using DanfeGenerator.Models;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using System.Diagnostics;
using FluentValidation;

namespace Client.Workers;

public class AutorizacaoCfeWorker : WorkerBase<AutorizaNf, RetornoPadraoClient>, IAutorizacaoCfe
{
    /// <summary>
    /// Shared by two steps: it sends data on the direct path and looks up protocols during document
    /// validation.
    /// </summary>
    private readonly ICfeHandler<DadosCfe> _cfeAutorizacaoHandler;
    private readonly AbstractValidator<ContextValidation<DadosCfe>> _payloadValidator;

    public AutorizacaoCfeWorker(IUnitOfWork unitOfWork, IScoppedLoggerClient<AutorizacaoCfeWorker> logger,
        IWorkerCommunicationServices communication, IWorkerCacheServices cache, IWorkerSecurityServices security,
        IWorkerDanfeServices danfe, IWorkerTributarioServices tributario,
        AbstractValidator<ContextValidation<DadosCfe>> payloadValidator, IFileIOWrapper fileIOWrapper,
        ICfeHandler<DadosCfe> cfeAutorizacaoHandler)
        : base(unitOfWork, logger, communication, cache, security, danfe, tributario)
    {
        _fileIOWrapper = fileIOWrapper;
        _payloadValidator = payloadValidator;
        _cfeAutorizacaoHandler = cfeAutorizacaoHandler;
        _payloadName = "AutorizaNf";
        _responseName = "RetornoPadraoClient";
        _workerName = "AutorizacaoCfeWorker".ToLower();
    }

    protected override async Task ChangeCnpjEmissorCfeHmlAsync(IWorkerContext<AutorizaNf> context)
    {
        var payload = context.Payload;
        
        // Overwrites the payload's CNPJ in place, so every later step that reads the payload sees
        // the replaced issuer CNPJ.
        payload.CNPJ = await ChangeCnpjEmissorCfeAsync(context);
    }

    protected override (bool, int) CheckEmissorProduto()
    {
        return (true, TipoProduto.AutorizacaoCfeSat.ToIntValue());
    }

    protected override bool CheckStatusToGenerateDanfe(string codStatus)
    {
        // Uses an ordinal string comparison, so only the exact "06000" passes and a null codStatus
        // gives false. The same code gates the SAT serial update in ProcessRequestAsync.
        return "06000".Equals(codStatus);
    }

    protected override RetornoPadraoClient ConvertStandardReturnExceptionToTResponse(RetornoPadraoClient retornoPadraoClient) => retornoPadraoClient;

    protected override DanfeWorkerType DanfeWorkerType => DanfeWorkerType.CFe;

    protected override void DefineIdProduto(AutorizaNf payload)
    {
        // With a null payload the call is skipped and no product id is set.
        payload?.SetIdProduto(TipoProduto.AutorizacaoCfeSat);
    }
    protected override async Task EndProcessingAsync(IWorkerContext<AutorizaNf> context, RetornoPadraoClient retornoPadraoClient, Stopwatch totalTime)
    {
        // The DANFE is generated before the return flags are set and before anything is written to
        // disk.
        await GenerateDanfeAsync(context, retornoPadraoClient);
        
        retornoPadraoClient.SetDevolveXml(context.Payload?.DevolveXml);
        retornoPadraoClient.SetUlrDanfe(context.Payload?.DevolveXml);
        
        // When the payload is null, DefineExtensionDanfe receives null.
        var extensaoDanfe = DefineExtensionDanfe(context.Payload?.GetExtensaoDanfe());
        await SaveDanfeInDirectoryAsync(retornoPadraoClient, extensaoDanfe);
        await SaveXmlInDirectoryAsync(retornoPadraoClient);
    }
    protected override async Task<RetornoPadraoClient> FinishProcessExceptionAsync(IWorkerContext<AutorizaNf> context, string message)
    {
        // Completes synchronously and always returns an ERRO_INTERNO response that carries the
        // issuer's UF and the given message.
        return GenerateRetornoPadraoHelper.DefaultResponse(CodigosErro.ERRO_INTERNO, context.UfCodeEmissor, message);
    }

    protected override async Task GenerateDadosEmissorAsync(IWorkerContext<AutorizaNf> context)
    {
        await GenerateDadosEmissorInCacheAsync(context);
    }
    protected override void GenerateExceptionResponsePadrao(RetornoPadraoClient retornoPadraoClient)
    {
        // Turns a standard return into an exception instead of returning it.
        throw new Client.Common.Exceptions.RetornoPadraoClientException(retornoPadraoClient);
    }
    protected override async Task<byte[]> GenerateFastReportDanfeAsync(DadosDanfe dadosDanfe, AutorizaNf payload,
        DadosEmissor dadosEmissor, RetornoPadraoClient retornoPadraoClient)
    {
        var danfeType = GetDanfeType(payload, dadosEmissor, retornoPadraoClient);
        var pdf = await GenerateFastReportDanfeCfeAsync(dadosDanfe, danfeType, payload);
    
        return pdf;
    }
    protected override RetornoPadraoClient GenerateRetorno(CodigosErro codigosErro, UfCode? ufCodeEmissor, string descricao = "")
    {
        return GenerateRetornoPadraoHelper.DefaultResponse(codigosErro, ufCodeEmissor, descricao);
    }
    protected override string GetFileName(string codStatus)
    {
        // Returns "AD" whatever the status code is.
        return "AD";
    }
    protected override int GetTipoProcessamentoSap()
    {
        return TipoProcessamento.NFe.ToIntValue();
    }
    protected override IEnumerable<string> GetValidCodesListForSapIntegration()
    {
        return ConstsCommon.CodStatusFinalAutorizacao;
    }

    protected override async Task<RetornoPadraoClient> ProcessRequestAsync(IWorkerContext<AutorizaNf> context)
    {
        var configuracoes = GetConfiguracoes;
        // A non-null response from UseSatNetwork ends the request here. This happens before the
        // try block, so the host serial update never runs in that case.
        var (retornoPadraoClient, using_sat_network, host) = await UseSatNetwork(context.Payload.UsingIntegracao, configuracoes.CheckValidHost);
        if (retornoPadraoClient != null)
        {
            return retornoPadraoClient;
        }

        try
        {
            if (!using_sat_network)
            {
                // Direct path: the cash register number is passed as its string form.
                retornoPadraoClient = await _cfeAutorizacaoHandler.EnviarDadosCfeAsync(context.Payload, context.DadosEmissor, context.Payload.NumeroCaixa.ToString());
                return retornoPadraoClient;
            }

            // Evitando rederição cíclica
            var generateDanfe = context.Payload.GeraDanfe;
            var geraDanfe56mm = context.Payload.GeraDanfe56mm;
            context.Payload.GeraDanfe = false;
            context.Payload.GeraDanfe56mm = false;
            // UsingIntegracao stays true after the call and is not restored like the two DANFE
            // flags. BaseAdress points the relative API path at the selected host.
            context.Payload.UsingIntegracao = true;
            context.BaseAdress = host.url;
            var broadcastTime = new Stopwatch();
            broadcastTime.Start();

            retornoPadraoClient = await SendApiAsync(context, broadcastTime);

            //Retorno ao status original de geração Danfe
            context.Payload.GeraDanfe = generateDanfe;
            context.Payload.GeraDanfe56mm = geraDanfe56mm;
            // The communication time is copied from the context once the remote call returns.
            retornoPadraoClient.TimeCommunication = context.TimeCommunication.ToString();

            return retornoPadraoClient;
        }
        finally
        {
            // The finally block covers both paths. On the direct path host may be null. Example: a
            // remote reply with cStat "06000" and nSerieSAT set writes that serial to
            // host.nroSerieSAT and persists it, while any other status leaves the host untouched.
            if (host != null)
            {
                if (retornoPadraoClient?.cStat == "06000")
                {
                    host.nroSerieSAT = retornoPadraoClient.nSerieSAT;
                    await UpdateHostComunicacaoSatAsync(host);
                }
            }
        }
    }
    protected override async Task<RetornoPadraoClient> SendApiAsync(IWorkerContext<AutorizaNf> context, Stopwatch broadcastTime)
    {
        // The API path is relative to the context's base address, and no authentication is
        // requested.
        var httpClientData = new HttpClientData()
            { Api = "NFCe/Autoriza", UseAuthentication = false };
        var retorno = await SendApiBaseAsync(context, httpClientData, broadcastTime);

        return retorno;
    }
    protected override bool? UtilizaCfe(int utilizaCfe)
    {
        // Returns true only when the code equals the Mfe value, otherwise false, and never null.
        return utilizaCfe == TipoSolicitacaoVenda.Mfe.ToIntValue();
    }

    protected override async Task ValidatePayloadAsync(IWorkerContext<AutorizaNf> context)
    {
        
        // The layout version is forced to "1" before validation, so the validator always sees that
        // value.
        context.Payload.VersaoLayout = "1";
        var contextValidation = ContextValidation<DadosCfe>.Create(context.Payload);
        var result = await _payloadValidator.ValidateAsync(contextValidation);
        // The validation outcome is handed to ValidationResult together with the context.
        ValidationResult(context, result);
    }
    protected override async Task ValidationDocumentAsync(IWorkerContext<AutorizaNf> context)
    {
        var retornoPadraoClient = await _cfeAutorizacaoHandler.ConsultaProtocoloAsync(context.Payload.Protocolo);
        // A non-null lookup result means the protocol already has a response. Throwing it stops
        // processing, while null lets the request continue.
        if (retornoPadraoClient != null)
        {
            throw new Client.Common.Exceptions.RetornoPadraoClientException(retornoPadraoClient);
        }
    }
}
