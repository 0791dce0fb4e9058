/*
 * Builds the CF-e (SAT) authorization XML for an AutorizaNf payload instead of sending it. After
 * validation and a protocol check by the injected ICfeHandler, ProcessRequestAsync sets the
 * software-house CNPJ and signature and has the handler generate and schema-validate the XML. On
 * success it attaches a handler session plus plain and zip-encoded XML, and records a JsonTable
 * row with status E. The product is fixed to CFe, and UtilizaCfe ignores its input and always
 * answers true. Error responses are EnvioSat envelopes wrapping a RetornoPadraoClient in Retorno.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Xml.Linq;
using Client.Common.Exceptions;
using Client.VALNENEX;
using Client.Common.Helpers;
using Client.Common.Models;
using Client.Common.Models.CFe;
using Client.Extensions;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Interfaces;
using Client.Interfaces.Workers;
using Client.Interfaces.Workers.Services;
using Client.Models.RequestPayload;
using Client.Models.Validation;
using DanfeGenerator.Models;
using FluentValidation;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;

namespace Client.Workers;

public class GeraXmlCfeAutorizacaoWorker : WorkerBase<AutorizaNf, EnvioSat>, IGeraXmlCfeAutorizacao
{
    /// <summary>
    /// Handler that checks the protocol, generates and validates the XML, and supplies the session
    /// number.
    /// </summary>
    private readonly ICfeHandler<DadosCfe> _cfeAutorizacaoHandler;
    private readonly AbstractValidator<ContextValidation<DadosCfe>> _payloadValidator;

    public GeraXmlCfeAutorizacaoWorker(IUnitOfWork unitOfWork,
        IScoppedLoggerClient<GeraXmlCfeAutorizacaoWorker> logger,
        IWorkerCommunicationServices communication,
        IWorkerCacheServices cache,
        IWorkerSecurityServices security,
        IWorkerDanfeServices danfe,
        IWorkerTributarioServices tributario,
        AbstractValidator<ContextValidation<DadosCfe>> payloadValidator,
        ICfeHandler<DadosCfe> cfeAutorizacaoHandler)
        : base(unitOfWork, logger, communication, cache, security, danfe, tributario)
    {
        _payloadValidator = payloadValidator;
        _cfeAutorizacaoHandler = cfeAutorizacaoHandler;
        _payloadName = nameof(AutorizaNf);
        _responseName = nameof(EnvioSat);
        _workerName = nameof(GeraXmlCfeAutorizacaoWorker).ToLower();
    }

    #region Métodos Abstratos

    protected override async Task ValidatePayloadAsync(IWorkerContext<AutorizaNf> context)
    {
        // Validation runs against DadosCfe rules, with the AutorizaNf payload wrapped through
        // ContextValidation<DadosCfe>.Create.
        var payloadValidation = ContextValidation<DadosCfe>.Create(context.Payload);

        var validationResult = await _payloadValidator.ValidateAsync(payloadValidation);

        ValidationResult(context, validationResult);
    }

    #endregion



    /// <summary>
    /// Prioridade para Assinatura Parametro do Emissor Depois Configurações
    /// </summary>
    private static string DefineAssinaturaSat(string assinaturaCfeConfiguracoes, string assinaturaCfeEmissor)
    {
        // The configuration value wins whenever it is non-empty. For example, a null configuration
        // with emitter value A yields A, while a configuration value B yields B whatever the
        // emitter holds.
        if (!string.IsNullOrEmpty(assinaturaCfeConfiguracoes)) return assinaturaCfeConfiguracoes;

        return assinaturaCfeEmissor;
    }

    #region Métodos Protegidos

    protected override async Task ValidationDocumentAsync(IWorkerContext<AutorizaNf> context)
    {
        // Validações específicas da NF-e em relação a verificação de Pendencia na SEFAZ
        await _cfeAutorizacaoHandler.ConsultaProtocoloAsync(context.Payload.Protocolo);
    }


    protected override async Task ChangeCnpjEmissorCfeHmlAsync(IWorkerContext<AutorizaNf> context)
    {
        var payload = context.Payload;
        // Overwrites the payload CNPJ in place with the value from ChangeCnpjEmissorCfeAsync, so
        // later steps see the replaced CNPJ.
        payload.CNPJ = await ChangeCnpjEmissorCfeAsync(context);
    }

    /// <summary>
    /// Always reports that the emitter product check applies, with CFe as the product id.
    /// </summary>
    protected override (bool, int) CheckEmissorProduto()
        => (true, (int)TipoProduto.CFe);

    protected override void DefineIdProduto(AutorizaNf payload)
        => payload?.SetIdProduto(TipoProduto.CFe);

    // Main process
    protected override async Task EndProcessingAsync(IWorkerContext<AutorizaNf> context,
        EnvioSat retornoPadraoClient, Stopwatch totalTime)
    {
        // Clears cStat and xMotivo on the envelope, so a successful response carries only the
        // generated data and Retorno.
        retornoPadraoClient.cStat = null;
        retornoPadraoClient.xMotivo = null;
        await Task.CompletedTask;
    }


    protected override bool? UtilizaCfe(int utilizaCfe)
        => true;

    protected override Task GenerateDadosEmissorAsync(IWorkerContext<AutorizaNf> context)
        => GenerateDadosEmissorInCacheAsync(context);


    protected override async Task<EnvioSat> ProcessRequestAsync(IWorkerContext<AutorizaNf> context)
    {
        // An inactive emitter gets an InativacaoDesenvolvedor response with its inactivation
        // reason, returned rather than thrown, before any XML is generated.
        if (context.DadosEmissor.GetIsInative())
        {
            var retornoP = GenerateRetorno(CodigosErro.InativacaoDesenvolvedor, context.UfCodeEmissor,
                context.DadosEmissor.MotivoInativacao);
            return retornoP;
        }

        var configuracoes = GetConfiguracoes;
        // Prioridade para Assinatura Parametro do Emissor Depois Configurações
        var signAc = DefineAssinaturaSat(configuracoes.assinaturaSAT, context.DadosEmissor.SignAC);
        // Both values must be set on the payload before generation, because the handler receives
        // only the payload.
        context.Payload.SetCnpjSoftwareHouse(context.DadosEmissor.CNPJ_Software_House);
        context.Payload.SetSignAC(signAc);

        var (retornoIntegration, xml, span) = await _cfeAutorizacaoHandler
            .GenerateAndValidateXmlSchemaAsync(context.Payload, SefazActionSchema.Autorizacao);

        _logger.LoggerInformation("Xml Gerado", xml?.ToString(SaveOptions.DisableFormatting));

        var envioSat = new EnvioSat
        {
            TimeXml = span.ToString(),
            Retorno = retornoIntegration
        };

        // A non-null retornoIntegration is returned at once, so the envelope holds only TimeXml
        // and Retorno, with no session, no XML and no stored row.
        if (retornoIntegration != null)
        {
            return envioSat;
        }

        var session = await _cfeAutorizacaoHandler.GetSessionAsync();
        envioSat.NumeroSessao = session;
        envioSat.Xml = xml.ToString(SaveOptions.DisableFormatting);
        // The plain and zip-encoded XML come from the same string.
        envioSat.XmlCompactado = envioSat.Xml.EncodeToZIP();

        // Records the generated XML with its session and protocol, using status E and an empty
        // jsonRecebido.
        var jsonTable = new JsonTable
        {
            jsonRecebido = string.Empty,
            xmlSAT = envioSat.Xml,
            data = DateTime.Now,
            API = _workerName,
            Session = session,
            status = "E",
            protocolo = context.Payload.Protocolo
        };

        await _unitOfWork.JsonRepository.AddAsync(jsonTable);

        return envioSat;
    }


    protected override async Task<EnvioSat> FinishProcessExceptionAsync(
        IWorkerContext<AutorizaNf> context, string message)
    {
        // Unlike GenerateRetorno, only Retorno is filled here; the envelope's own cStat and
        // xMotivo stay unset.
        var envioSat = new EnvioSat
        {
            Retorno = GenerateRetornoPadraoHelper.DefaultResponse(CodigosErro.Exception, context.UfCodeEmissor, message)
        };

        return envioSat;
    }

    /// <summary>
    /// Wraps the response unchanged in the Retorno of a new envelope.
    /// </summary>
    protected override EnvioSat ConvertStandardReturnExceptionToTResponse(RetornoPadraoClient retornoPadraoClient) =>
        new()
        {
            Retorno = retornoPadraoClient
        };

    protected override EnvioSat GenerateRetorno(CodigosErro codigosErro, UfCode? ufCodeEmissor,
        string descricao = "")
    {
        var envioSat = new EnvioSat
        {
            Retorno = GenerateRetornoPadraoHelper.DefaultResponse(codigosErro, ufCodeEmissor, descricao)
        };

        // Copied onto the envelope because GenerateExceptionResponsePadrao reads the envelope's
        // own cStat and xMotivo, not those in Retorno.
        envioSat.cStat = envioSat.Retorno.cStat;
        envioSat.xMotivo = envioSat.Retorno.xMotivo;

        return envioSat;
    }

    protected override void GenerateExceptionResponsePadrao(EnvioSat envioSat)
    {
        // Builds a new response from only the envelope's cStat and xMotivo and always throws it.
        var retornoPadraoClient = new RetornoPadraoClient
        {
            cStat = envioSat.cStat,
            xMotivo = envioSat.xMotivo
        };

        throw new RetornoPadraoClientException(retornoPadraoClient);
    }

    #endregion
}
