/*
 * Handles the disabling (inutilização) of NFC-e numbers. After validation, the payload is posted
 * to the "api/NFCWebApi/InutilizaNFCe" endpoint, between the base hooks that run before and after
 * authorization. The returned status drives the post-processing. Depending on the status, an
 * incomplete process may be recorded, in which case the status becomes "M0020" or, when scheduling
 * is allowed, the scheduled-disabling code. Contingency settings are then updated and the return
 * is saved. EndProcessingAsync attaches the XML, writes it to a directory, removes the crash file
 * for final statuses and sets the central contingency. Failures inside FinishProcessExceptionAsync
 * are logged instead of rethrown, so a response is still returned.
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
using Client.Models.RequestPayload;
using Client.Models.Validation;
using FluentValidation;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;
using System.Diagnostics;

public class InutilizacaoNfceWorker : WorkerBase<InutilizaNf, RetornoPadraoClient>
	, IInutilizaNfce
{
	/// <summary>
	/// Validates an InutilizacaoNfValidationContext built from the payload and the emitter's
	/// environment.
	/// </summary>
	readonly AbstractValidator<InutilizacaoNfValidationContext> _payloadValidator;

	public InutilizacaoNfceWorker(IUnitOfWork unitOfWork, IScoppedLoggerClient<InutilizacaoNfceWorker> logger, IWorkerCommunicationServices communication, IWorkerCacheServices cache, IWorkerSecurityServices security, IWorkerDanfeServices danfe, IWorkerTributarioServices tributario,
		AbstractValidator<InutilizacaoNfValidationContext> payloadValidator, IFileIOWrapper fileIOWrapper) : base(unitOfWork, logger, communication, cache, security, danfe, tributario)
	{
		// The file wrapper is what RemoveCrashFile uses to delete crash files.
		_fileIOWrapper = fileIOWrapper;
		_payloadValidator = payloadValidator;
		_payloadName = "InutilizaNf";
		_responseName = nameof(RetornoPadraoClient);
		_workerName = nameof(InutilizacaoNfceWorker).ToLower();
	}

	/// <summary>
	/// Deletes the crash file identified by CNPJ, note number and series, but only when the status
	/// is in the final-disabling list. For any other status the file is kept.
	/// </summary>
	void RemoveCrashFile(string codStatus, InutilizaNf payload)
	{
		if (!ConstsCommon.CodStatusFinalInutilizacao.Contains(codStatus))
		{
			return;
		}

		_fileIOWrapper.DeleteCrashFile(payload.GetCnpj(), payload.GetNumeroNota(), payload.GetSerieInteger());
	}

	/// <summary>
	/// Scheduling is allowed only when the PDV does not control the return itself.
	/// </summary>
	protected override bool AllowsSchedulingProcessoIncompleto(InutilizaNf payload)
	{
		return !payload.GetControleRetornoPdv();
	}

	protected override RetornoPadraoClient ConvertStandardReturnExceptionToTResponse(RetornoPadraoClient retornoPadraoClient)
	{
		return retornoPadraoClient;
	}

	/// <summary>
	/// Chooses the scheduled-disabling code when scheduling is allowed, and the disabled-note code
	/// otherwise.
	/// </summary>
	protected override CodigosErro DefineCodigoErro(bool permiteAgendarCancInut)
	{
		return permiteAgendarCancInut ? CodigosErro.AgendamentoInut : CodigosErro.NotaInutilizada;
	}

	protected override void DefineIdProduto(InutilizaNf payload)
	{
		payload?.SetIdProduto(TipoProduto.NFCe);
	}

	/// <summary>
	/// These steps run in order: the XML is attached to the return before it is saved to the
	/// directory, and the crash file is removed based on the status at that point.
	/// </summary>
	protected override async Task EndProcessingAsync(IWorkerContext<InutilizaNf> context, RetornoPadraoClient retornoPadraoClient, Stopwatch totalTime)
	{
		SetDevolveXmlInRetorno(context, retornoPadraoClient);
		await SaveXmlInDirectoryAsync(retornoPadraoClient);
		RemoveCrashFile(retornoPadraoClient.cStat, context.Payload);
		DefineCentralContingencia(context, retornoPadraoClient);
	}

	/// <summary>
	/// Builds a disabled-note response carrying the message, then runs the same post-processing as
	/// a normal return. Any failure there is logged and swallowed, so the caller still receives the
	/// response.
	/// </summary>
	protected override async Task<RetornoPadraoClient> FinishProcessExceptionAsync(IWorkerContext<InutilizaNf> context, string message)
	{
		RetornoPadraoClient retornoPadraoClient = GenerateRetornoPadraoHelper.DefaultResponse(CodigosErro.NotaInutilizada, context.UfCodeEmissor, message);

		try
		{
			await ValidateRetornoProcessamentoAsync(context, retornoPadraoClient);
		}
		catch (Exception e)
		{
			_logger.LoggerError(e, $"Falha ao finalizar Retorno Padrão");
		}

		return retornoPadraoClient;
	}

	protected override void GenerateExceptionResponsePadrao(RetornoPadraoClient retornoPadraoClient)
	{
		throw new RetornoPadraoClientException(retornoPadraoClient);
	}

	/// <summary>
	/// Records an incomplete process only when the base check accepts the status. It returns true
	/// when the record was added, and the caller uses that to rewrite the status.
	/// </summary>
	protected override async Task<bool> GenerateIncompleteProcessAsync(IWorkerContext<InutilizaNf> context, string codStatus)
	{
		bool mustGenerateProcessoIncompleto = CheckReturnMustGenerateProcessoIncompleto(codStatus);

		if (!mustGenerateProcessoIncompleto)
		{
			return false;
		}

		await AddNotaProcessoIncompletoAsync(context);

		return true;
	}

	protected override RetornoPadraoClient GenerateRetorno(CodigosErro codigosErro, UfCode? ufCodeEmissor, string descricao = "")
	{
		return GenerateRetornoPadraoHelper.DefaultResponse(codigosErro, ufCodeEmissor, descricao);
	}

	/// <summary>
	/// Ignores the status and always returns the same prefix.
	/// </summary>
	protected override string GetFileName(string codStatus)
	{
		return $"Nfce-";
	}

	protected override int GetTipoProcessamentoSap()
	{
		return TipoProcessamento.DFe.ToIntValue();
	}

	/// <summary>
	/// The same final-status list also decides whether RemoveCrashFile deletes the crash file.
	/// </summary>
	protected override IEnumerable<string> GetValidCodesListForSapIntegration()
	{
		return ConstsCommon.CodStatusFinalInutilizacao;
	}

	/// <summary>
	/// Sets the PDV indication first, then the excess list, for the same response.
	/// </summary>
	protected override async Task ReportProblemsToThePdvAsync(RetornoPadraoClient response)
	{
		await SetIndicaPdvAsync(response);
		await SetExcessoListAsync(response);
	}

	/// <summary>
	/// The before- and after-authorization hooks surround the HTTP call. If one of them throws, the
	/// call is skipped or its response is not returned.
	/// </summary>
	protected override async Task<RetornoPadraoClient> SendApiAsync(IWorkerContext<InutilizaNf> context, Stopwatch broadcastTime)
	{
		ExceptionBeforeAuthorization(context);

		HttpClientData httpClientData = new()
		{
			Api = "api/NFCWebApi/InutilizaNFCe"
		};
		RetornoPadraoClient response = await SendApiBaseAsync(context, httpClientData, broadcastTime);

		ExceptionAfterAuthorization(context);

		return response;
	}

	protected override async Task ValidatePayloadAsync(IWorkerContext<InutilizaNf> context)
	{
		// The emitter's environment is part of the validation context, so the rules can take the
		// environment into account.
		InutilizacaoNfValidationContext validationContext = InutilizacaoNfValidationContext.Create(context.Payload, context.DadosEmissor.Ambiente);
		var validationResult = await _payloadValidator.ValidateAsync(validationContext);
		ValidationResult(context, validationResult);
	}

	protected override async Task<RetornoPadraoClient> ValidateRetornoProcessamentoAsync(IWorkerContext<InutilizaNf> context, RetornoPadraoClient retornoPadraoClient, bool devolveXml = false)
	{
		// Emitter data is checked first against the return's DataAlteracao, before any
		// status-based decisions are made.
		await CheckGetDadosEmissorAsync(context, retornoPadraoClient.DataAlteracao);

		// Trace of the status rewrite: if the status qualifies and GetControleRetornoPdv is false,
		// cStat ends as the scheduled-disabling code. If it qualifies and GetControleRetornoPdv is
		// true, cStat stays "M0020". If it does not qualify, cStat is left unchanged.
		var generateIncompleteProcess = await GenerateIncompleteProcessAsync(context, retornoPadraoClient.cStat);

		var permiteAgendar = false;

		if (generateIncompleteProcess)
		{
			retornoPadraoClient.cStat = "M0020";
			permiteAgendar = AllowsSchedulingProcessoIncompleto(context.Payload);
		}

		if (permiteAgendar)
		{
			retornoPadraoClient.cStat = GenerateRetornoPadraoHelper.DefineCodStatus(CodigosErro.AgendamentoInut);
		}

		// Both the contingency update and the saved return see the final, possibly rewritten,
		// cStat.
		await UpdateSettingsContingenciaAsync(retornoPadraoClient);
		await SaveReturnAuthorizationAsync(context, retornoPadraoClient, TipoProcessamento.DFe, generateIncompleteProcess);

		return retornoPadraoClient;
	}

	protected override async Task ValidationDocumentAsync(IWorkerContext<InutilizaNf> context)
	{
		// Checks whether this payload already has an incomplete process for the emitter, then lets
		// the base method build the matching response from that result.
		var existeNotaProcessoIncompleto = await CheckNotaProcessoIncompletoAsync(context.Payload, context.IdEmit, true);
		GenerateRetornoProcessoIncompleto(context, existeNotaProcessoIncompleto);
	}
}
