/*
 * Generates and schema-checks NFC-e authorization XML for an AutorizaNf payload without sending it
 * anywhere. ProcessRequestAsync stops early for an inactive emitter; otherwise it asks the handler
 * for the XML in contingency mode with schema checking on. The XML and its generation time are
 * stored on the worker context. The response is a RetornoPadraoClient carrying the note's access
 * key and the zipped XML, whether it holds the handler's error or the success code. Error paths
 * either return or throw standard returns.
 */
namespace Client.Workers;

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
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using System.Xml.Linq;

public class GeraXmlWorker : WorkerBase<AutorizaNf, RetornoPadraoClient>
    , IGeraXml
{
    /// <summary>
    /// Produces the NFC-e XML from the payload and validates it according to the given schema
    /// parameters.
    /// </summary>
    readonly IGenerateXmlHandler<DadosNFCe> _autorizacaoHandler;

    public GeraXmlWorker(IUnitOfWork unitOfWork, IScoppedLoggerClient<GeraXmlWorker> logger, IWorkerCommunicationServices communication, IWorkerCacheServices cache, IWorkerSecurityServices security, IWorkerDanfeServices danfe, IWorkerTributarioServices tributario,
        IGenerateXmlHandler<DadosNFCe> autorizacaoHandler
        ) : base(unitOfWork, logger, communication, cache, security, danfe, tributario)
    {
        _autorizacaoHandler = autorizacaoHandler;
        _payloadName = "AutorizaNf";
        _responseName = nameof(RetornoPadraoClient);
        _workerName = nameof(GeraXmlWorker).ToLower();
    }

    /// <summary>
    /// The response type is already the standard return, so it is passed through unchanged.
    /// </summary>
    protected override RetornoPadraoClient ConvertStandardReturnExceptionToTResponse(RetornoPadraoClient retornoPadraoClient)
    {
        return retornoPadraoClient;
    }

    protected override async Task<RetornoPadraoClient> FinishProcessExceptionAsync(IWorkerContext<AutorizaNf> context, string message)
    {
        return GenerateRetornoPadraoHelper.DefaultResponse(CodigosErro.ErroInternoApi, context.UfCodeEmissor, message);
    }

    protected override async Task GenerateDadosEmissorAsync(IWorkerContext<AutorizaNf> context)
    {
        await GenerateDadosEmissorInCacheAsync(context);
    }

    /// <summary>
    /// Always throws, wrapping the given return in RetornoPadraoClientException.
    /// </summary>
    protected override void GenerateExceptionResponsePadrao(RetornoPadraoClient retornoPadraoClient)
    {
        throw new RetornoPadraoClientException(retornoPadraoClient);
    }

    protected override RetornoPadraoClient GenerateRetorno(CodigosErro codigosErro, UfCode? ufCodeEmissor, string descricao = "")
    {
        return GenerateRetornoPadraoHelper.DefaultResponse(codigosErro, ufCodeEmissor, descricao);
    }

    protected override async Task<RetornoPadraoClient> ProcessRequestAsync(IWorkerContext<AutorizaNf> context)
    {
        if (context.DadosEmissor.GetIsInative())
        {
            return GenerateRetorno(CodigosErro.InativoAuto, context.UfCodeEmissor, context.DadosEmissor.MotivoInativacao);
        }

        // Contingency mode and schema checking are both switched on, and the emitter's UF is
        // passed along with them.
        ValidateSchemaParameters schemaParameters = new()
        {
            IsContingencia = true,
            CheckSchema = true,
            UfCodeEmissor = context.UfCodeEmissor
        };

        var (response, xml, timeXml) = await _autorizacaoHandler.GenerateAndValidateXmlSchemaAsync(context.Payload, schemaParameters);

        _logger.LoggerInformation("Xml Gerado", xml?.ToString(SaveOptions.DisableFormatting));

        // The generation time and XML are kept on the context so that later steps can read them.
        context.TimeXml = timeXml;
        context.Xml = xml;

        // A null response means success, so a response is still created here to carry the access
        // key and XML; XmlGeradoComSucesso is the code returned in that case.
        response ??= GenerateRetorno(CodigosErro.XmlGeradoComSucesso, context.UfCodeEmissor);

        // The access key is read from the XML's Id attribute, and is null when no XML was
        // produced. The key is set even when the response holds a handler error.
        response.chNFe = xml is not null
            ? xml.GetChaveNotaFromIdAttribute()
            : null;
        // Zips the default ToString() output, which keeps indentation, unlike the unformatted
        // string written to the log above. The result is null when there is no XML.
        response.XmlCompactado = context.Xml?.ToString().EncodeToZIP();

        return response;
    }

    /// <summary>
    /// No payload validation is done for this operation; the method only awaits an
    /// already-completed task.
    /// </summary>
    protected override async Task ValidatePayloadAsync(IWorkerContext<AutorizaNf> context)
    {
        await Task.FromResult((RetornoPadraoClient)null);
    }
}
