/*
 * Handles an NFC-e status query as a WorkerBase specialization. The payload is first checked with
 * an injected FluentValidation validator. The document is then refused early if an incomplete
 * process, a stored final status or a pending authorization exists for it. The query itself goes
 * to the api/NFCWebApi/ConsultaNFCe path through SendApiBaseAsync, and the returned
 * RetornoPadraoClient is normalised, stored as a Consulta authorization and finished with DANFE
 * and XML output. Refusals throw a RetornoPadraoClientException that carries the response to give
 * back, so a failing check stops the rest of the method it runs in.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Client.VALNENEX;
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
using DanfeGenerator.Models;
using FluentValidation;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload;

namespace Client.Workers;

public class ConsultaNfceWorker : WorkerBase<ConsultaNf, RetornoPadraoClient>, IConsultaNfce
{
    /// <summary>
    /// Injected FluentValidation rules for the query payload; being private, it is read only by
    /// ValidatePayloadAsync.
    /// </summary>
    private readonly AbstractValidator<ContextValidation<ConsultaNf>> _payloadValidator;

    public ConsultaNfceWorker(IUnitOfWork unitOfWork,
        IScoppedLoggerClient<ConsultaNfceWorker> logger,
        IWorkerCommunicationServices communication,
        IWorkerCacheServices cache,
        IWorkerSecurityServices security,
        IWorkerDanfeServices danfe,
        IWorkerTributarioServices tributario,
        AbstractValidator<ContextValidation<ConsultaNf>> payloadValidator,
        IFileIOWrapper fileIOWrapper)
        : base(unitOfWork, logger, communication, cache, security, danfe, tributario)
    {
        // These fields are not declared here; _workerName is stored lower-cased, giving
        // "consultanfceworker".
        _fileIOWrapper = fileIOWrapper;
        _payloadValidator = payloadValidator;
        _payloadName = nameof(ConsultaNf);
        _responseName = nameof(RetornoPadraoClient);
        _workerName = nameof(ConsultaNfceWorker).ToLower();
    }

    #region IPayloadWorker

    protected override async Task ValidatePayloadAsync(IWorkerContext<ConsultaNf> context)
    {
        var payloadValidation = ContextValidation<ConsultaNf>.Create(context.Payload);

        var validationResult = await _payloadValidator.ValidateAsync(payloadValidation);

        // The validation outcome is handed to ValidationResult with the context and is not
        // inspected here.
        ValidationResult(context, validationResult);
    }


    #endregion


    #region Métodos Abstratos

    protected override async Task ValidationDocumentAsync(IWorkerContext<ConsultaNf> context)
    {
        // The true argument is forwarded to CheckNotaProcessoIncompletoAsync; a positive result
        // makes GenerateRetornoProcessoIncompleto throw, so the later checks run only when no
        // incomplete process exists.
        var hasIncompleteProcess = await CheckNotaProcessoIncompletoAsync(context.Payload, context.IdEmit, true);

        GenerateRetornoProcessoIncompleto(context, hasIncompleteProcess);

        // Throws the stored response when the note's saved status forbids a new query; see
        // CheckNoteAllowsQueryAsync.
        await CheckNoteAllowsQueryAsync(context.Payload);

        // Busca notas pendentes
        var autorizacoesPendentes = await SearchPendingNotesAsync(context, true);

        // Verifica se existem pendentes
        if (autorizacoesPendentes.Any())
        {
            // Any pending authorization aborts the query with NotaPendenteAutorizacao, because
            // GenerateExceptionResponsePadrao always throws.
            var retornoP = GenerateRetorno(CodigosErro.NotaPendenteAutorizacao, context.UfCodeEmissor);
            GenerateExceptionResponsePadrao(retornoP);
        }
    }

    // Main process
    protected override async Task EndProcessingAsync(IWorkerContext<ConsultaNf> context,
        RetornoPadraoClient retornoPadraoClient, System.Diagnostics.Stopwatch totalTime)
    {
        // The steps run in sequence on the same retornoPadraoClient: the DANFE is generated first,
        // then the XML return, DANFE URL, saved files and contingency setting are applied to it.
        await GenerateDanfeAsync(context, retornoPadraoClient);

        SetDevolveXmlInRetorno(context, retornoPadraoClient);

        retornoPadraoClient.SetUlrDanfe(context.Payload?.DevolveXmlPdv());

        // The payload may be null here, in which case DefineExtensionDanfe receives null.
        var extensaoDanfe = DefineExtensionDanfe(context.Payload?.GetExtensaoDanfe());
        await SaveDanfeInDirectoryAsync(retornoPadraoClient, extensaoDanfe);

        await SaveXmlInDirectoryAsync(retornoPadraoClient);

        DefineCentralContingencia(context, retornoPadraoClient);
    }

    /// <summary>
    /// Returns the same prefix for every status; codStatus is ignored.
    /// </summary>
    protected override string GetFileName(string codStatus)
        => "Nfce-";

    protected override Task<byte[]> GenerateFastReportDanfeAsync(DadosDanfe dadosDanfe,
        ConsultaNf payload,
        DadosEmissor dadosEmissor, RetornoPadraoClient retornoPadraoClient)
        => GenerateFastReportDanfeNfceAsync(dadosDanfe, payload, dadosEmissor, retornoPadraoClient);

    protected override bool CheckStatusToGenerateDanfe(string codStatus)
        => CheckStatusToGenerateDanfeNfce(codStatus);

    /// <summary>
    /// Sets the PDV indication first, then the excess list, on the same response.
    /// </summary>
    protected override async Task ReportProblemsToThePdvAsync(RetornoPadraoClient response)
    {
        await SetIndicaPdvAsync(response);
        await SetExcessoListAsync(response);
    }

    /// <summary>
    /// An unhandled failure becomes a ProcessoIncompleto response carrying the message, returned
    /// rather than thrown.
    /// </summary>
    protected override Task<RetornoPadraoClient> FinishProcessExceptionAsync(
        IWorkerContext<ConsultaNf> context, string message)
    {
        return Task.FromResult(GenerateRetornoPadraoHelper
            .DefaultResponse(CodigosErro.ProcessoIncompleto, context.UfCodeEmissor, message)
        );
    }


    protected override async Task<RetornoPadraoClient> ValidateRetornoProcessamentoAsync(
        IWorkerContext<ConsultaNf> context,
        RetornoPadraoClient retornoPadraoClient, bool devolveXml = false)
    {
        // Grava status ultima atualizacao do Emissor
        await CheckGetDadosEmissorAsync(context, retornoPadraoClient.DataAlteracao);

        // When the returned cStat calls for an incomplete process, the status is replaced by M0020
        // and the compressed XML is dropped, and the same flag is passed to
        // SaveReturnAuthorizationAsync.
        var generateIncompleteProcess = CheckReturnMustGenerateProcessoIncompleto(retornoPadraoClient.cStat);
        if (generateIncompleteProcess)
        {
            retornoPadraoClient.cStat = "M0020";
            retornoPadraoClient.XmlCompactado = null;
        }

        // Receives the response after any M0020 rewrite, so it sees the replaced status.
        await UpdateSettingsContingenciaAsync(retornoPadraoClient);

        // Salva Autorização
        await SaveReturnAuthorizationAsync(
            context,
            retornoPadraoClient,
            TipoProcessamento.Consulta,
            generateIncompleteProcess
        );

        return retornoPadraoClient;
    }

    /// <summary>
    /// Always throws, carrying the given response unchanged.
    /// </summary>
    protected override void GenerateExceptionResponsePadrao(RetornoPadraoClient retornoPadraoClient)
        => throw new RetornoPadraoClientException(retornoPadraoClient);

    /// <summary>
    /// Returns its input as is, because this worker's response type is already RetornoPadraoClient.
    /// </summary>
    protected override RetornoPadraoClient ConvertStandardReturnExceptionToTResponse(RetornoPadraoClient retornoPadraoClient)
        => retornoPadraoClient;

    protected override RetornoPadraoClient GenerateRetorno(CodigosErro codigosErro, UfCode? ufCodeEmissor,
        string descricao = "")
        => GenerateRetornoPadraoHelper.DefaultResponse(codigosErro, ufCodeEmissor, descricao);

    protected override void GenerateRetornoProcessoIncompleto(IWorkerContext<ConsultaNf> context,
        bool hasIncompleteProcess)
    {
        // Returns silently when there is no incomplete process; otherwise it throws a
        // ProcessoIncompleto response.
        if (!hasIncompleteProcess) return;

        var retornoP = GenerateRetorno(CodigosErro.ProcessoIncompleto, context.UfCodeEmissor,
            "Processo Incompleto pendente");

        throw new RetornoPadraoClientException(retornoP);
    }

    protected override async Task<RetornoPadraoClient> SendApiAsync(IWorkerContext<ConsultaNf> context,
        System.Diagnostics.Stopwatch broadcastTime)
    {
        // Only the API path is set here; SendApiBaseAsync makes the call and receives
        // broadcastTime.
        var httpClienteData = new HttpClientData()
        {
            Api = "api/NFCWebApi/ConsultaNFCe"
        };

        var response = await SendApiBaseAsync(context, httpClienteData, broadcastTime);

        return response;
    }

    protected override void DefineIdProduto(ConsultaNf payload)
    {
        // A null payload is left untouched.
        if (payload == null) return;

        // With a protocol, the stored configuration decides: SAT mode is rejected as XMLInvalido,
        // otherwise NFCe is set and the SerieSat check below is skipped.
        if (!string.IsNullOrWhiteSpace(payload.Protocolo))
        {
            // Tipo Produto tem relação com o tipo de nota VENDA, nesse caso deixamos ir para a nota identificar status    
            DefineTipoProdutoConsultaFromDatabase();
            payload.SetIdProduto(TipoProduto.NFCe);
            return;
        }

        // Without a protocol, a non-zero SerieSat such as 5 is rejected as XMLInvalido, while zero
        // falls through to NFCe.
        if (payload.SerieSat != 0)
        {
            var retornoP = GenerateRetornoPadraoHelper.DefaultResponse(CodigosErro.XMLInvalido, null);
            GenerateExceptionResponsePadrao(retornoP);
        }

        payload.SetIdProduto(TipoProduto.NFCe);
    }

    protected override async Task NfceCrashValidateAsync(ConsultaNf payload)
    {
        // A non-empty result holds a serialized RetornoPadraoClient, which is given back through
        // the thrown exception instead of querying again.
        var retornoCrash = await NfceCrashValidateFileExistsAsync(payload);
        if (string.IsNullOrEmpty(retornoCrash)) return;

        _logger.LogInformation("Arquivo de Crash ainda não processado", retornoCrash);

        var retornoP = JsonSerializerHelper.Deserialize<RetornoPadraoClient>(retornoCrash);

        throw new RetornoPadraoClientException(retornoP);
    }

    #endregion

    #region Métodos Privados

    private async Task CheckNoteAllowsQueryAsync(ConsultaNf payload)
    {
        // Looks up the stored authorization by product, CNPJ, note number and series.
        var retornoAutorizacoes = await _unitOfWork.RetornoAutorizacoesRepository.FirstOrDefaultAsync(f =>
            f.id_produto == payload.IdProduto &&
            f.cnpj == payload.Cnpj &&
            f.numeroNota == payload.NNF &&
            f.serie == payload.Serie);

        // No stored record, or no stored JSON, means nothing blocks the query.
        if (retornoAutorizacoes == null) return;

        if (string.IsNullOrEmpty(retornoAutorizacoes.jsonretornoAutorizacao)) return;

        // The stored JSON is zip-encoded and is decoded before deserializing; this happens even
        // when no status check below throws.
        var retornoPadraoNf = JsonSerializerHelper
            .Deserialize<RetornoPadraoClient>(retornoAutorizacoes.jsonretornoAutorizacao.DecodeToZIP());

        // Cancelamento
        if (ConstsCommon.CodStatusFinalCancelamento.Contains(retornoAutorizacoes.CodStatus))
        {
            // A final cancellation status rejects the query with the stored response; since this
            // throws, the denegation check is never reached for such records.
            GenerateExceptionResponsePadrao(retornoPadraoNf);
        }

        // Denegacao
        if (ConstsCommon.CodStatusFinalDenegacao.Contains(retornoAutorizacoes.CodStatus))
        {
            GenerateExceptionResponsePadrao(retornoPadraoNf);
        }

        // Autorização (antes da próxima consulta não permite a consulta)
        if (!ConstsCommon.CodStatusFinalAutorizacao.Contains(retornoAutorizacoes.CodStatus)) return;
        // An authorized note may be queried again only once ProximaConsulta is at or before now.
        // For example, a ProximaConsulta of 10:05 checked at 10:00 throws the stored response,
        // while the same check at 10:05 returns.
        if (retornoAutorizacoes.ProximaConsulta <= DateTime.Now) return;
        GenerateExceptionResponsePadrao(retornoPadraoNf);
    }

    private void DefineTipoProdutoConsultaFromDatabase()
    {
        var configuracoes = GetConfiguracoes;

        // Rejects with XMLInvalido when configuracoes.utilizaSAT equals GetHashCode of
        // TipoSolicitacaoVenda.Sat.
        if (configuracoes.utilizaSAT == TipoSolicitacaoVenda.Sat.GetHashCode())
        {
            var retornoP = GenerateRetornoPadraoHelper.DefaultResponse(CodigosErro.XMLInvalido, null);
            GenerateExceptionResponsePadrao(retornoP);
        }
    }

    #endregion
}
