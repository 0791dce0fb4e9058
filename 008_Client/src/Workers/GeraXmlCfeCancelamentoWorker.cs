/*
 * Builds the XML that cancels a CFe (SAT fiscal coupon) for a CancelaNf payload by overriding the
 * WorkerBase hooks. The payload is validated through the injected validator, and the protocol
 * being cancelled is queried through the cancellation handler. ProcessRequestAsync stamps the
 * software-house CNPJ and the SAT signature onto the payload, then has the handler generate the
 * XML and check it against the schema. When that succeeds, it also gets a session number, zips the
 * XML and stores a JsonTable row. Responses are EnvioSat objects whose status is held in Retorno;
 * some hooks also copy it to the top-level cStat and xMotivo, and EndProcessingAsync clears those
 * copies.
 */
namespace Client.Workers;

using Client.VALNENEX;
using Client.Common.Exceptions;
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
using FluentValidation;
using FluentValidation.Results;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.RequestPayload.Cancelamento;
using System.Diagnostics;
using System.Xml.Linq;

public class GeraXmlCfeCancelamentoWorker : WorkerBase<CancelaNf, EnvioSat>
	, IGeraXmlCfeCancelamento
{
	/// <summary>
	/// Handler used for three things: generating and schema-checking the cancellation XML, getting
	/// the SAT session number, and querying the protocol being cancelled.
	/// </summary>
	readonly ICfeHandler<DadosCfeCancelamento> _cfeCancelamentoHandler;
	readonly AbstractValidator<ContextValidation<DadosCfeCancelamento>> _payloadValidator;

	public GeraXmlCfeCancelamentoWorker(IUnitOfWork unitOfWork, IScoppedLoggerClient<GeraXmlCfeCancelamentoWorker> logger, IWorkerCommunicationServices communication, IWorkerCacheServices cache, IWorkerSecurityServices security, IWorkerDanfeServices danfe, IWorkerTributarioServices tributario, AbstractValidator<ContextValidation<DadosCfeCancelamento>> payloadValidator, ICfeHandler<DadosCfeCancelamento> cfeAutorizacaoHandler) : base(unitOfWork, logger, communication, cache, security, danfe, tributario)
	{
		_payloadValidator = payloadValidator;
		_cfeCancelamentoHandler = cfeAutorizacaoHandler;
		_payloadName = "CancelaNf";
		_responseName = nameof(EnvioSat);
		_workerName = nameof(GeraXmlCfeCancelamentoWorker).ToLower();
	}

	/// <summary>
	/// The signature from Configuracoes takes precedence. If it is null or empty, the emitter's
	/// signature is used instead; for example, ("", "ABC") returns "ABC" and ("XYZ", "ABC") returns
	/// "XYZ".
	/// </summary>
	static string DefineAssinaturaSat(string assinaturaCfeConfiguracoes, string assinaturaCfeEmissor)
	{
		return string.IsNullOrEmpty(assinaturaCfeConfiguracoes)
			? assinaturaCfeEmissor
			: assinaturaCfeConfiguracoes;
	}

	/// <summary>
	/// Always answers true, paired with the integer code of the CFe product type.
	/// </summary>
	protected override (bool, int) CheckEmissorProduto()
	{
		return (true, TipoProduto.CFe.ToIntValue());
	}

	/// <summary>
	/// EnvioSat carries the standard return inside Retorno rather than being a RetornoPadraoClient
	/// itself, so the exception result is wrapped here.
	/// </summary>
	protected override EnvioSat ConvertStandardReturnExceptionToTResponse(RetornoPadraoClient retornoPadraoClient)
	{
		return new EnvioSat
		{
			Retorno = retornoPadraoClient
		};
	}

	protected override void DefineIdProduto(CancelaNf payload)
	{
		payload?.SetIdProduto(TipoProduto.CFe);
	}

	/// <summary>
	/// Clears only the top-level status copies on the outgoing response; the status inside Retorno
	/// is left as it is.
	/// </summary>
	protected override async Task EndProcessingAsync(IWorkerContext<CancelaNf> context, EnvioSat retornoPadraoClient, Stopwatch totalTime)
	{
		retornoPadraoClient.cStat = null;
		retornoPadraoClient.xMotivo = null;
		await Task.CompletedTask;
	}

	/// <summary>
	/// Sets only Retorno to the internal-error response, leaving the top-level cStat and xMotivo
	/// unset, unlike GenerateRetorno.
	/// </summary>
	protected override async Task<EnvioSat> FinishProcessExceptionAsync(IWorkerContext<CancelaNf> context, string message)
	{
		EnvioSat envioSat = new()
		{
			Retorno = GenerateRetornoPadraoHelper.DefaultResponse(CodigosErro.ErroInternoApi, context.UfCodeEmissor, message)
		};
		return envioSat;
	}

	protected override async Task GenerateDadosEmissorAsync(IWorkerContext<CancelaNf> context)
	{
		await GenerateDadosEmissorInCacheAsync(context);
	}

	/// <summary>
	/// Copies the top-level status into a new standard return and throws it, so this method never
	/// returns normally.
	/// </summary>
	protected override void GenerateExceptionResponsePadrao(EnvioSat envioSat)
	{
		RetornoPadraoClient retornoPadrao = new()
		{
			cStat = envioSat.cStat,
			xMotivo = envioSat.xMotivo
		};

		throw new RetornoPadraoClientException(retornoPadrao);
	}

	/// <summary>
	/// Builds Retorno first and then mirrors its cStat and xMotivo onto the EnvioSat, so both
	/// places carry the same status.
	/// </summary>
	protected override EnvioSat GenerateRetorno(CodigosErro codigosErro, UfCode? ufCodeEmissor, string descricao = "")
	{
		EnvioSat envioSat = new()
		{
			Retorno = GenerateRetornoPadraoHelper.DefaultResponse(codigosErro, ufCodeEmissor, descricao),
		};

		envioSat.cStat = envioSat.Retorno.cStat;
		envioSat.xMotivo = envioSat.Retorno.xMotivo;

		return envioSat;
	}

	protected override async Task<EnvioSat> ProcessRequestAsync(IWorkerContext<CancelaNf> context)
	{
		// An inactive emitter short-circuits before any XML is generated, and the inactivation
		// reason becomes the response description.
		if (context.DadosEmissor.GetIsInative())
		{
			return GenerateRetorno(CodigosErro.InativoAuto, context.UfCodeEmissor, context.DadosEmissor.MotivoInativacao);
		}

		Configuracoes configuracoes = GetConfiguracoes;
		var assinaturaSat = DefineAssinaturaSat(configuracoes.assinaturaSAT, context.DadosEmissor.SignAC);

		// Both values must be set on the payload before generation, because the handler receives
		// only the payload.
		context.Payload.SetCnpjSoftwareHouse(context.DadosEmissor.CNPJ_Software_House);
		context.Payload.SetSignAC(assinaturaSat);

		// The handler returns a non-null response when generation or schema validation fails,
		// together with the XML and the time taken to generate it.
		var (response, xml, timeXml) = await _cfeCancelamentoHandler.GenerateAndValidateXmlSchemaAsync(context.Payload, SefazActionSchema.Autorizacao);

		_logger.LoggerInformation("Xml Gerado", xml?.ToString(SaveOptions.DisableFormatting));

		EnvioSat envioSat = new()
		{
			TimeXml = timeXml.ToString(),
			Retorno = response
		};

		// On failure, only TimeXml and Retorno are returned; no session number is fetched and no
		// record is stored.
		if (response is not null)
		{
			return envioSat;
		}

		// The session number is requested only after the XML has been generated without errors.
		var numeroSessao = await _cfeCancelamentoHandler.GetSessionAsync();

		envioSat.NumeroSessao = numeroSessao;
		// The XML is serialized without formatting, and the zipped form is built from that same
		// string.
		envioSat.Xml = xml.ToString(SaveOptions.DisableFormatting);
		envioSat.XmlCompactado = envioSat.Xml.EncodeToZIP();

		// The row stores the generated SAT XML with an empty jsonRecebido, status "E", the local
		// time and the cancelled document's protocol, linked to the session number returned to the
		// caller.
		JsonTable jsonTable = new()
		{
			jsonRecebido = string.Empty,
			xmlSAT = envioSat.Xml,
			data = DateTime.Now,
			API = _workerName,
			status = "E",
			Session = numeroSessao,
			protocolo = context.Payload.Protocolo,
		};
		await _unitOfWork.JsonRepository.AddAsync(jsonTable);
		return envioSat;
	}

	/// <summary>
	/// Ignores its argument and always answers true.
	/// </summary>
	protected override bool? UtilizaCfe(int utilizaCfe)
	{
		return true;
	}

	/// <summary>
	/// Wraps the payload in a ContextValidation before validating it; the base ValidationResult
	/// method decides what to do with any failures.
	/// </summary>
	protected override async Task ValidatePayloadAsync(IWorkerContext<CancelaNf> context)
	{
		ContextValidation<DadosCfeCancelamento> validationContext = ContextValidation<DadosCfeCancelamento>.Create(context.Payload);
		var validationResult = await _payloadValidator.ValidateAsync(validationContext);
		ValidationResult(context, validationResult);
	}

	/// <summary>
	/// Looks up the protocol of the document being cancelled before processing; this method
	/// discards the call's result.
	/// </summary>
	protected override async Task ValidationDocumentAsync(IWorkerContext<CancelaNf> context)
	{
		await _cfeCancelamentoHandler.ConsultaProtocoloAsync(context.Payload.Protocolo);
	}
}
