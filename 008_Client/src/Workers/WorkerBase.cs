/*
 * Runs each request through a fixed order of steps: product id and start time, settings and cloud
 * URL, environment, issuer data, station checks, payload and document checks, tax enrichment,
 * processing, integration row, DANFE and files, then the timing fields. Subclasses change behavior
 * only through the abstract and virtual steps. The protected helpers share the per-request
 * WorkerContext and the _configuracoes loaded at the start. By default processing posts to the
 * cloud, turns listed status codes into pending incomplete-process rows, and records every return
 * in RetornoAutorizacoes. Any step can end the run by throwing RetornoPadraoClientException with
 * the return to send.
 */
using Client.Common;
using Client.Common.Exceptions;
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Extensions;
using Client.Helpers;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Interfaces;
using Client.Interfaces.Workers;
using Client.Interfaces.Workers.Services;
using Client.Models;
using Client.Tools.ApplicationSettings;
using Client.Models.Validation;
using Client.Validators;
using Client.VALNENEX;
using DanfeGenerator.Models;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Interfaces.Calculos;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using Polly;
using System.Diagnostics;
using System.Net;
using System.Xml.Linq;

namespace Client.Workers;

/// <summary>
/// Per-request pipeline of every document worker: issuer and settings, payload and document
/// checks, processing (by default the cloud call and its return), then DANFE, files and SAP.
/// A RetornoPadraoClientException ends the run with its return; any other exception with
/// FinishProcessExceptionAsync.
/// </summary>
public abstract class WorkerBase<TRequest, TResponse>
    where TRequest : ICustomDataClient
    where TResponse : class
{
    /// <summary>
    /// A note with one of these statuses is stored as an incomplete process instead of a plain
    /// return; CheckReturnMustGenerateProcessoIncompleto compares the strings exactly.
    /// </summary>
    private static readonly string[] CodStatusProcessoIncompleto = ["M0020", "MC005", "MC023", "MC025", "MC026", "MC110"];

    protected readonly IUnitOfWork _unitOfWork;
    protected readonly IScoppedLoggerClient _logger;
    protected readonly ICache _cache;
    protected readonly ICacheInMemory _cacheInMemory;
    protected readonly IHttpClientEvo _httpClientEvo;
    protected readonly IWorkerDanfeServices _danfeServices;
    protected readonly IWorkerSecurityServices _securityServices;
    protected readonly IWorkerTributarioServices _tributarioServices;
    protected readonly IAsyncPolicy _resiliencePolicies;
    protected readonly Context _pollyContext;
    protected IFileIOWrapper _fileIOWrapper;
    protected string _payloadName;
    protected string _responseName;
    protected string _workerName;
    /// <summary>
    /// This is the cStat written in place of the cloud's when a return becomes an incomplete
    /// process.
    /// </summary>
    protected string _processoIncompleto = GenerateRetornoPadraoHelper.DefineCodStatus(CodigosErro.CodStatusProcessoIncompleto);
    protected string baseAdress;
    /// <summary>
    /// LoadSettingsAsync sets this at the start of each ExecuteAsync and it stays on the instance.
    /// Before that it is null, which is why several helpers read it with ?.
    /// </summary>
    private Configuracoes _configuracoes;

    /// <summary>
    /// The service bundles are unpacked into fields here. _fileIOWrapper and the three names are
    /// left for the subclass constructor to set.
    /// </summary>
    protected WorkerBase(IUnitOfWork unitOfWork, IScoppedLoggerClient logger, IWorkerCommunicationServices communication,
        IWorkerCacheServices cache, IWorkerSecurityServices security, IWorkerDanfeServices danfe, IWorkerTributarioServices tributario)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
        _httpClientEvo = communication.HttpClientEvo;
        _resiliencePolicies = communication.HttpConfigEvo.ResiliencePolicies;
        _pollyContext = communication.HttpConfigEvo.PollyContext;
        _cache = cache.Cache;
        _cacheInMemory = cache.CacheInMemory;
        _securityServices = security;
        _danfeServices = danfe;
        _tributarioServices = tributario;
    }

    protected Configuracoes GetConfiguracoes => _configuracoes;

    protected virtual DanfeWorkerType DanfeWorkerType => DanfeWorkerType.Default;

    /// <summary>
    /// Each call creates its own WorkerContext, which carries the issuer data, the built XML and
    /// the timings between the steps.
    /// </summary>
    public async Task<TResponse> ExecuteAsync(TRequest payload)
    {
        var totalTime = Stopwatch.StartNew();
        var context = new WorkerContext<TRequest>(payload);
        try
        {
            _logger.LoggerInformation($"{_workerName}: {_payloadName} recebido", payload, hasEncryptData: true);
            // This runs first because the payload's product id keys the incomplete-process, return
            // and integration rows written later.
            DefineIdProduto(payload);
            AddStartDateProcessing();
            // This must come before ValidateDataBaseAsync, which reads _configuracoes; it also
            // sets the cloud URL that SendApiBaseAsync posts to.
            await LoadSettingsAsync(context);
            context.IsHomologationEnvironment = await IndicatesHomologationEnvironmentAsync();
            // This fills IdEmit, DadosEmissor and UfCodeEmissor; error returns built before this
            // point carry no UF.
            await GenerateDadosEmissorAsync(context);
            // ValidateDataBaseAsync passes context.DadosEmissor to the validator, so it has to run
            // after the issuer data is loaded.
            await ValidateDataBaseAsync(context);
            await ChangeCnpjEmissorCfeHmlAsync(context);
            await NfceCrashValidateAsync(payload);
            await ValidatePayloadAsync(context);
            await ValidationDocumentAsync(context);
            // Tax enrichment runs after every check, so a refused payload is never enriched.
            await FillPayloadWithCalculableFieldsAsync(context);

            // Only a RetornoPadraoClient response gets the calculated data and the integration
            // step; other response types go straight to EndProcessingAsync.
            var response = await ProcessRequestAsync(context);
            if (response is RetornoPadraoClient retorno)
            {
                SetDadosCalculados(context, retorno);
                await VerifySapIntegrationAsync(context, retorno);
            }

            await EndProcessingAsync(context, response, totalTime);
            // The timings are copied after EndProcessingAsync so that TimeDanfe covers the DANFE
            // rendered there. totalTime is read while it is still running.
            if (response is IRetornoClient retornoClient)
            {
                retornoClient.SetTimeXml(context.TimeXml);
                retornoClient.SetTimeCommunication(context.TimeCommunication);
                retornoClient.SetTimeDanfe(context.TimeDanfe);
                retornoClient.SetTimeProcessing(totalTime.Elapsed);
            }

            _logger.LoggerInformation($"{_workerName}: {_responseName} devolvido", response, hasEncryptData: true);
            return response;
        }
        catch (RetornoPadraoClientException ex)
        {
            // Early returns thrown by any step end here and are answered as built, without an
            // error log.
            _logger.LoggerInformation($"{_workerName}: retorno antecipado", ex.RetornoPadraoClient);
            return ConvertStandardReturnExceptionToTResponse(ex.RetornoPadraoClient);
        }
        catch (Exception ex)
        {
            _logger.LoggerError(ex, $"{_workerName}: {ex.Message}");
            // Any other failure is answered by the subclass from the exception message. That
            // includes a failure in EndProcessingAsync, in which case the response already built
            // is dropped.
            return await FinishProcessExceptionAsync(context, ex.Message);
        }
    }

    #region Abstract and virtual steps

    protected abstract TResponse ConvertStandardReturnExceptionToTResponse(RetornoPadraoClient retornoPadraoClient);

    protected abstract Task<TResponse> FinishProcessExceptionAsync(IWorkerContext<TRequest> context, string message);

    protected abstract void GenerateExceptionResponsePadrao(TResponse response);

    protected abstract TResponse GenerateRetorno(CodigosErro codigosErro, UfCode? ufCodeEmissor, string descricao = "");

    protected abstract Task ValidatePayloadAsync(IWorkerContext<TRequest> context);

    protected virtual void AddStartDateProcessing()
    {
    }

    /// <summary>
    /// Returning false means the DefineCodigoErro override always receives false unless a subclass
    /// overrides this.
    /// </summary>
    protected virtual bool AllowsSchedulingProcessoIncompleto(TRequest payload) => false;

    protected virtual void BuildCustomization(DadosDanfe dadosDanfe, IWorkerContext<TRequest> context)
    {
    }

    protected virtual Task ChangeCnpjEmissorCfeHmlAsync(IWorkerContext<TRequest> context) => Task.CompletedTask;

    protected virtual (bool check, int idProduto) CheckEmissorProduto() => (false, 0);

    protected virtual bool CheckStatusToGenerateDanfe(string codStatus) => false;

    /// <summary>
    /// The flag says whether the pending note may be scheduled; the base ignores it and always
    /// answers ProcessoIncompleto.
    /// </summary>
    protected virtual CodigosErro DefineCodigoErro(bool permiteAgendarCancInut) => CodigosErro.ProcessoIncompleto;

    protected virtual void DefineIdProduto(TRequest payload)
    {
    }

    protected virtual Task EndProcessingAsync(IWorkerContext<TRequest> context, TResponse response, Stopwatch totalTime) => Task.CompletedTask;

    protected virtual async Task ExecuteSapIntegrationAsync(IWorkerContext<TRequest> context, RetornoPadraoClient response)
    {
        var payload = context.Payload;
        // This writes one IntegracaoSap row with status Gravada. GetHashCode on an enum yields its
        // underlying integer, so the column holds the enum number.
        await _unitOfWork.IntegracaoSapRepository.SalvarIntegracaoSapAsync(new IntegracaoSap
        {
            CNPJ = payload.GetCnpj(),
            Id_produto = payload.GetIdProduto(),
            NumeroNota = payload.GetNumeroNota(),
            Serie = payload.GetSerieInteger(),
            Tipo_Processamento = GetTipoProcessamentoSap(),
            data_inicio = DateTime.Now,
            // IntegracaoSapWorker takes rows whose data_fim has passed.
            data_fim = DateTime.Now,
            Cod_Status_Sefaz = response.cStat,
            // Zipped, as TransferDataToRepositoryResolve stores and reads integracaoSAP.xml.
            xml = response.XmlCompactado,
            StatusSincronizacaoSAP = StatusSincronizacaoSap.Gravada.GetHashCode()
        });
    }

    protected virtual Task FillPayloadWithCalculableFieldsAsync(WorkerContext<TRequest> context) => Task.CompletedTask;

    protected virtual Task GenerateDadosEmissorAsync(IWorkerContext<TRequest> context) => GenerateDadosEmissorInCacheAsync(context);

    protected virtual Task<byte[]> GenerateFastReportDanfeAsync(DadosDanfe dadosDanfe, TRequest payload, DadosEmissor dadosEmissor, RetornoPadraoClient retornoPadraoClient)
        => Task.FromResult<byte[]>(null);

    /// <summary>
    /// True is returned only after the pending row is saved, so a caller that rewrites cStat can
    /// rely on the row existing.
    /// </summary>
    protected virtual async Task<bool> GenerateIncompleteProcessAsync(IWorkerContext<TRequest> context, string codStatus)
    {
        if (!CheckReturnMustGenerateProcessoIncompleto(codStatus))
            return false;

        await AddNotaProcessoIncompletoAsync(context);
        return true;
    }

    protected virtual void GenerateRetornoProcessoIncompleto(IWorkerContext<TRequest> context, bool hasIncompleteProcess)
    {
        if (!hasIncompleteProcess)
            return;

        // A worker that returns true from AllowsSchedulingProcessoIncompleto passes true to its
        // own DefineCodigoErro; the base answers ProcessoIncompleto either way.
        var codigo = DefineCodigoErro(AllowsSchedulingProcessoIncompleto(context.Payload));
        throw new RetornoPadraoClientException(GenerateRetornoPadraoHelper.DefaultResponse(codigo, context.UfCodeEmissor));
    }

    protected virtual ICollection<IItemNFCe> GetCollectionItemsToCalculate(WorkerContext<TRequest> context) => null;

    protected virtual IDadosNFCeCalculator GetDadosNotaToCalculate(WorkerContext<TRequest> context) => null;

    protected virtual DadosNFCe GetDadosNotaToResponse(WorkerContext<TRequest> context) => null;

    protected virtual string GetFileName(string codStatus) => string.Empty;

    protected virtual int GetTipoProcessamentoSap() => TipoProcessamento.Autorizacao.ToIntValue();

    /// <summary>
    /// GenerateDanfeAsync puts the first link in UrlCancelamento and the second in UrlAutorizacao,
    /// so by default only xUrlDanfe reaches the DANFE.
    /// </summary>
    protected virtual (string linkDanfe, string linkDanfeAutorizacao) GetUrlDanfe(RetornoPadraoClient response)
        => (response.xUrlDanfe, null);

    /// <summary>
    /// The list is empty by default, so VerifySapIntegrationAsync writes nothing unless a subclass
    /// lists codes.
    /// </summary>
    protected virtual IEnumerable<string> GetValidCodesListForSapIntegration() => [];

    /// <summary>
    /// The environment chosen at login (Settings/appsettings.json).
    /// </summary>
    protected virtual Task<bool> IndicatesHomologationEnvironmentAsync()
        => Task.FromResult(ConfigurationAppSettings.Environment == "Homologacao");

    protected virtual Task NfceCrashValidateAsync(TRequest payload) => Task.CompletedTask;

    protected virtual async Task<TResponse> ProcessRequestAsync(IWorkerContext<TRequest> context)
    {
        // The stopwatch starts just before the post, and SendApiBaseAsync stops it whatever
        // happens.
        var broadcastTime = Stopwatch.StartNew();
        var response = await SendApiAsync(context, broadcastTime);
        // A last-number lookup names no note: the answer SendApiAsync built is final.
        if (context.Payload is Models.RequestPayload.UltimaNotaNf)
            return ConvertStandardReturnExceptionToTResponse(response);

        // The payload's own DevolveXmlPdv value goes in, so the override can store it again after
        // the return is handled.
        response = await ValidateRetornoProcessamentoAsync(context, response, context.Payload.DevolveXmlPdv());
        await ReportProblemsToThePdvAsync(response);

        return ConvertStandardReturnExceptionToTResponse(response);
    }

    protected virtual Task ReportProblemsToThePdvAsync(RetornoPadraoClient response) => Task.CompletedTask;

    protected virtual Task<RetornoPadraoClient> SendApiAsync(IWorkerContext<TRequest> context, Stopwatch broadcastTime)
        => SendApiBaseAsync(context, new HttpClientData(), broadcastTime);

    protected virtual void SetDadosCalculados(WorkerContext<TRequest> context, RetornoPadraoClient response)
    {
    }

    /// <summary>
    /// Null leaves open whether the station issues CF-e; DataBaseValidator receives the value as it
    /// is.
    /// </summary>
    protected virtual bool? UtilizaCfe(int utilizaCfe) => null;

    protected virtual async Task<RetornoPadraoClient> ValidateRetornoProcessamentoAsync(IWorkerContext<TRequest> context, RetornoPadraoClient retornoPadraoClient, bool devolveXml = false)
    {
        // The base records the return as TipoProcessamento.Padrao and never turns it into an
        // incomplete process.
        await CheckGetDadosEmissorAsync(context, retornoPadraoClient.DataAlteracao);
        await SaveReturnAuthorizationAsync(context, retornoPadraoClient);
        context.Payload.SetDevolveXmlPdv(devolveXml);

        return retornoPadraoClient;
    }

    protected virtual Task ValidationDocumentAsync(IWorkerContext<TRequest> context) => Task.CompletedTask;

    protected virtual async Task VerifySapIntegrationAsync(WorkerContext<TRequest> context, RetornoPadraoClient response)
    {
        // A missing DadosEmissor counts as having no integration address, so no row is written.
        if (string.IsNullOrWhiteSpace(context.DadosEmissor?.Endereco_API_SAP))
            return;

        if (!GetValidCodesListForSapIntegration().Contains(response.cStat))
            return;

        await ExecuteSapIntegrationAsync(context, response);
    }

    #endregion

    #region Settings and issuer

    private async Task LoadSettingsAsync(IWorkerContext<TRequest> context)
    {
        // A null result becomes a Z022 return, thrown at once because no later step can run
        // without settings.
        _configuracoes = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync()
            ?? throw new RetornoPadraoClientException(RetornoErro(CodigosErro.Z022));

        // Only the most recent communication row is used. Without one, baseAdress and
        // context.BaseAdress are null; the station check receives that null, and SendApiBaseAsync
        // answers ERRO_NUVEM_OFFLINE.
        var comunicacao = await _unitOfWork.ComunicacaoRepository.GetLastComunicacaoAsync();
        baseAdress = comunicacao?.URL;
        context.BaseAdress = baseAdress;
    }

    /// <summary>
    /// What this station must hold before any document: the cloud URL and credentials, the
    /// issuer (active, with the worker's product active), valid credentials and, for the CF-e
    /// workers, a SAT in the settings.
    /// </summary>
    private async Task ValidateDataBaseAsync(IWorkerContext<TRequest> context)
    {
        var autenticacao = await _unitOfWork.AutenticacaoRepository.GetAutenticacaoWithoutDecryptAsync();
        var emit = await _unitOfWork.EmitRepository.GetEmitByCNPJAsync(context.Payload.GetCnpj());
        // UtilizaCfe sees the raw utilizaSAT setting. CheckEmissorProduto tells the validator
        // whether to require an active product, and which one.
        var utilizaCfe = UtilizaCfe(_configuracoes.utilizaSAT);
        var (check, idProduto) = CheckEmissorProduto();

        var validationContext = DataBaseValidationContext.Create(autenticacao, baseAdress, emit, _configuracoes.UsuarioSenhaInvalidos, utilizaCfe, context.DadosEmissor);
        // A failure is raised through GenerateExceptionResponsePadrao with the first error's code.
        ValidationResult(context, await new DataBaseValidator(utilizaCfe, check, idProduto).ValidateAsync(validationContext));
    }

    /// <summary>
    /// The X, Y and Z codes of the client's own checks, as Erros spells them.
    /// </summary>
    private static RetornoPadraoClient RetornoErro(CodigosErro codigo, string descricao = "")
    {
        var retorno = GenerateRetornoPadraoHelper.DefaultResponse(codigo, null, descricao);
        // The cStat is overwritten with the code Erros gives, so these answers always carry that
        // code.
        retorno.cStat = new Erros().RetornaCodErro(codigo);
        return retorno;
    }

    protected async Task GenerateDadosEmissorInCacheAsync(IWorkerContext<TRequest> context)
    {
        var emit = await _unitOfWork.EmitRepository.GetEmitByCNPJAsync(context.Payload.GetCnpj());
        // A missing issuer row or empty dadosEmissor JSON leaves the context at its defaults.
        // Later returns then carry no UF, and timeouts come only from the settings.
        if (string.IsNullOrEmpty(emit?.dadosEmissor))
            return;

        var dadosEmissor = JsonSerializerHelper.Deserialize<DadosEmissor>(emit.dadosEmissor);
        context.IdEmit = emit.Id_emit;
        context.DadosEmissor = dadosEmissor;
        context.DataAlteracao = dadosEmissor.DataAlteracao;
        context.DataAlteracaoParametrosCalculoTributario = dadosEmissor.DataAlteracaoParametrosCalculoTributario;
        context.PublicKey = emit.PublicKey;
        context.IndicaAcessoServidor = dadosEmissor.Usuario_Servidor;
        // A CodUF value outside UfCode is skipped rather than cast, which leaves UfCodeEmissor
        // unset.
        if (Enum.IsDefined(typeof(UfCode), dadosEmissor.CodUF))
            context.UfCodeEmissor = (UfCode)dadosEmissor.CodUF;

        // The cache receives Tempo_Nova_Consulta times 60, so 5 becomes 300;
        // SaveReturnAuthorizationAsync adds the same field as minutes.
        await _cacheInMemory.GenerateDadosEmissorAsync(dadosEmissor, context.IndicaAcessoServidor, dadosEmissor.Tempo_Nova_Consulta * 60, true);
    }

    protected async Task CheckCertificadoAsync(IWorkerContext<TRequest> context)
    {
        var cnpj = context.Payload.GetCnpj();
        // Only the existence flag is used; a missing certificate ends the run with
        // CertificadoA1Ausente.
        var (exists, _, _, _) = await _cacheInMemory.CheckCertificadoAsync(cnpj, CacheKeyNameBuilder.GenerateCertificadoKey(cnpj));
        if (!exists)
            throw new RetornoPadraoClientException(GenerateRetornoPadraoHelper.DefaultResponse(CodigosErro.CertificadoA1Ausente, context.UfCodeEmissor));
    }

    /// <summary>
    /// A return newer than the issuer data held here queues the issuer for AtualizaEmissoresWorker.
    /// </summary>
    protected Task CheckGetDadosEmissorAsync(IWorkerContext<TRequest> context, DateTime? dataAlteracao)
    {
        // Example: with a held date T, a return dated T plus five minutes queues an update, while
        // an equal date or a null return date does not. A context with no held date queues
        // whenever the return has a date.
        if (dataAlteracao is not null && (context.DataAlteracao is null || dataAlteracao > context.DataAlteracao))
            Handler.DefaultAdapter.UpdateIssuerData(context.Payload.GetCnpj());

        return Task.CompletedTask;
    }

    /// <summary>
    /// In homologation the SAT emulators answer only for the CNPJ of the SAT settings.
    /// </summary>
    protected Task<string> ChangeCnpjEmissorCfeAsync(IWorkerContext<TRequest> context)
    {
        // Outside homologation, or when no SAT CNPJ is set, the payload's CNPJ is used.
        var cnpj = context.IsHomologationEnvironment && !string.IsNullOrWhiteSpace(_configuracoes?.cnpjContribuinteSAT)
            ? _configuracoes.cnpjContribuinteSAT
            : context.Payload.GetCnpj();

        return Task.FromResult(cnpj);
    }

    /// <summary>
    /// True only when Indica_Zalvirel is 1; with no settings loaded it is false.
    /// </summary>
    protected bool GetIsOnRenrilix() => _configuracoes?.Indica_Zalvirel == 1;

    /// <summary>
    /// A positive tempoTimeOut in the settings wins over the value passed. Zero, a negative value
    /// or missing settings keep the passed value, so a setting of 0 with 30 passed gives 30.
    /// </summary>
    protected int GetTimeOutDefault(int timeOut) => _configuracoes?.tempoTimeOut > 0 ? _configuracoes.tempoTimeOut : timeOut;

    #endregion

    #region Validation

    /// <summary>
    /// The first failure answers: its state holds the CodigosErro the rule names
    /// (WithErrorByResponseMessage), its message the text for the code's description.
    /// </summary>
    protected TResponse CreateResponse(IWorkerContext<TRequest> context, FluentValidation.Results.ValidationResult validationResult)
    {
        // Callers pass only invalid results, so Errors has at least one entry; only the first
        // failure reaches the point of sale.
        var erro = validationResult.Errors.First();
        // A CustomState of "12" becomes (CodigosErro)12; a null or non-numeric state falls back to
        // DadosPayloadInvalidos.
        var codigo = int.TryParse(erro.CustomState?.ToString(), out var valor) ? (CodigosErro)valor : CodigosErro.DadosPayloadInvalidos;
        return GenerateRetorno(codigo, context.UfCodeEmissor, erro.ErrorMessage?.Trim() ?? "");
    }

    protected void ValidationResult(IWorkerContext<TRequest> context, FluentValidation.Results.ValidationResult validationResult)
    {
        if (validationResult.IsValid)
            return;

        // The subclass decides how the return is raised; the NFC-e worker throws it as
        // RetornoPadraoClientException.
        GenerateExceptionResponsePadrao(CreateResponse(context, validationResult));
    }

    protected void ValidateInformedEmail(IWorkerContext<TRequest> context)
    {
        var email = context.Payload.GetEmail();
        // A blank e-mail is left untouched. Otherwise it is replaced by the list the helper
        // returns, and the helper's second result is discarded.
        if (string.IsNullOrWhiteSpace(email))
            return;

        var (emails, _) = ValidateEmailHelper.ValidateEmailList(email);
        context.Payload.SetEmail(emails);
    }

    #endregion

    #region Cloud communication

    protected async Task<RetornoPadraoClient> SendApiBaseAsync(IWorkerContext<TRequest> context, HttpClientData httpClientData, Stopwatch broadcastTime)
    {
        // A URL set by the subclass wins; otherwise the communication URL loaded with the settings
        // is used.
        httpClientData.FullUrl ??= context.BaseAdress;
        if (string.IsNullOrWhiteSpace(httpClientData.FullUrl))
            throw new RetornoPadraoClientException(GenerateRetornoPadraoHelper.DefaultResponse(CodigosErro.ERRO_NUVEM_OFFLINE, context.UfCodeEmissor));

        // The issuer can override the timeout through GetTimeOutComunicacao, which receives the
        // settings-based default; without issuer data that default is used directly.
        httpClientData.TimeOutSeconds = context.DadosEmissor?.GetTimeOutComunicacao(GetTimeOutDefault(httpClientData.TimeOutSeconds))
            ?? GetTimeOutDefault(httpClientData.TimeOutSeconds);

        RetornoPadraoClient retorno;
        try
        {
            var response = await _httpClientEvo.PostAsync(httpClientData, context.Payload);
            // A body that deserializes to null becomes an ErroRetorno return, with the raw body as
            // its description.
            retorno = JsonSerializerHelper.Deserialize<RetornoPadraoClient>(response)
                ?? GenerateRetornoPadraoHelper.DefaultResponse(CodigosErro.ErroRetorno, context.UfCodeEmissor, response);
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException)
        {
            // No answer from the cloud: the note is treated as an incomplete process (M0020).
            _logger.LoggerError(ex, "Falha de comunicação com a Nuvem");
            retorno = GenerateRetornoPadraoHelper.DefaultResponse(CodigosErro.CodStatusProcessoIncompleto, context.UfCodeEmissor);
        }
        finally
        {
            // This runs on success and on failure, so TimeCommunication is set even when an
            // exception of another type leaves this method.
            EndCommunicationTime(context, broadcastTime);
        }

        return retorno;
    }

    protected void EndCommunicationTime(IWorkerContext<TRequest> context, Stopwatch broadcastTime)
    {
        broadcastTime.Stop();
        context.TimeCommunication = broadcastTime.Elapsed;
    }

    /// <summary>
    /// A file the tests leave in the program folder makes the request fail before or after the
    /// authorization, so that both paths of the incomplete process can be run.
    /// </summary>
    protected void ExceptionBeforeAuthorization(IWorkerContext<TRequest> context)
    {
        // This fires only in homologation and only while the file exists; outside homologation the
        // file is ignored.
        if (context.IsHomologationEnvironment && _fileIOWrapper?.FileExceptionAuthorizationExists() == true)
            throw new HttpRequestException("Exceção simulada antes da autorização");
    }

    protected void ExceptionAfterAuthorization(IWorkerContext<TRequest> context)
    {
        // HttpRequestException and TaskCanceledException are the same two types that
        // SendApiBaseAsync catches.
        if (context.IsHomologationEnvironment && _fileIOWrapper?.FileExceptionAuthorizationExists() == true)
            throw new TaskCanceledException("Exceção simulada após a autorização");
    }

    protected bool PermiteAcessoLocal(string url)
    {
        // An address that does not parse as an absolute URI counts as local.
        if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
            return true;

        // Local means loopback or the machine's own host name, compared without regard to case.
        return uri.IsLoopback || string.Equals(uri.Host, Dns.GetHostName(), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Picks the SAT host of the network settings; a request that already came from another
    /// host, or a host that is this machine, is handled by the local device.
    /// </summary>
    protected async Task<(RetornoPadraoClient, bool, HostComunicacaoSat host)> UseSatNetwork(bool usingIntegracao, bool checkValidHost)
    {
        // An integration request never uses the network SAT.
        if (usingIntegracao)
            return (null, false, null);

        var hosts = await _unitOfWork.HostComunicacaoSatRepository.GetHostComunicacaoSatAsync();
        // With checkValidHost, hosts marked OcorreuErro are skipped and the lowest prioridade
        // wins. Example: with priority 1 in error and priority 2 working, checking picks host 2
        // and not checking picks host 1.
        var host = hosts?.Where(h => !checkValidHost || !h.OcorreuErro).OrderBy(h => h.prioridade).FirstOrDefault();
        if (host is null)
        {
            // When every host is in error, an ErroComunicacaoSat return comes back. Having no
            // hosts at all means local use, with no error.
            if (checkValidHost && hosts?.Any() == true)
                return (GenerateRetornoPadraoHelper.DefaultResponse(CodigosErro.ErroComunicacaoSat, null, "Nenhum host SAT válido"), false, null);

            return (null, false, null);
        }

        // The flag is true when the chosen host is not local as PermiteAcessoLocal judges it.
        return (null, !PermiteAcessoLocal(host.url), host);
    }

    protected async Task UpdateHostComunicacaoSatAsync(HostComunicacaoSat host)
        => await _unitOfWork.HostComunicacaoSatRepository.UpdateHostComunicacaoSatAsync(host);

    #endregion

    #region Incomplete process and pending notes

    protected bool CheckReturnMustGenerateProcessoIncompleto(string codStatus)
        => CodStatusProcessoIncompleto.Contains(codStatus);

    protected async Task AddNotaProcessoIncompletoAsync(IWorkerContext<TRequest> context)
    {
        var payload = context.Payload;
        // Number and series are stored as strings, the same conversion
        // CheckNotaProcessoIncompletoAsync compares with. xmlEnviado is the compact XML zipped, or
        // null when no XML was built.
        await _unitOfWork.NotaProcessoIncompletoRepository.SalvarNotaProcessoIncompletoAsync(new NotaProcessoIncompleto
        {
            id_produto = payload.GetIdProduto(),
            id_emit = context.IdEmit,
            Cnpj = payload.GetCnpj(),
            numeroNota = payload.GetNumeroNota().ToString(),
            serie = payload.GetSerieInteger().ToString(),
            tpAmb = (int)payload.GetTipoAmbiente(),
            Controle_Retorno_PDV = payload.GetControleRetornoPdv() ? 1 : 0,
            data = DateTime.Now,
            DataInclusao = DateTime.Now,
            lx_status_nota = StatusNotaProcessoIncompleto.Pendente.GetHashCode(),
            xmlEnviado = context.Xml?.ToString(SaveOptions.DisableFormatting).EncodeToZIP()
        });
    }

    protected async Task<bool> CheckNotaProcessoIncompletoAsync(TRequest payload, int idEmit, bool somentePendentes)
    {
        var numeroNota = payload.GetNumeroNota().ToString();
        var serie = payload.GetSerieInteger().ToString();
        var pendente = StatusNotaProcessoIncompleto.Pendente.GetHashCode();
        // With somentePendentes false any status matches, so settled rows count as well.
        var notas = await _unitOfWork.NotaProcessoIncompletoRepository.SearchListAsync(n =>
            n.id_emit == idEmit && n.numeroNota == numeroNota && n.serie == serie &&
            (!somentePendentes || n.lx_status_nota == pendente));

        return notas.Any();
    }

    protected async Task<IEnumerable<AutorizacoesPendentes>> SearchPendingNotesAsync(IWorkerContext<TRequest> context, bool somenteNota)
    {
        var numeroNota = context.Payload.GetNumeroNota().ToString();
        // Unlike the other lookups, this compares the series from GetSerie, not GetSerieInteger.
        var serie = context.Payload.GetSerie();
        var pendente = StatusContingencia.Pendente.GetHashCode();

        // With somenteNota false, every pending row of the issuer is returned.
        return await _unitOfWork.AutorizacoesPendentesRepository.SearchListAsync(a =>
            a.Id_emit == context.IdEmit && a.Lx_status == pendente &&
            (!somenteNota || (a.numeroNota == numeroNota && a.serie == serie)));
    }

    protected async Task<string> NfceCrashValidateFileExistsAsync(TRequest payload)
    {
        // Without a file wrapper no crash file is checked, and null is returned.
        if (_fileIOWrapper is null)
            return null;

        return await _fileIOWrapper.VerifyCrashFileAsync(payload.GetCnpj(), payload.GetNumeroNota(), payload.GetSerieInteger());
    }

    #endregion

    #region Return handling

    protected async Task SaveReturnAuthorizationAsync(IWorkerContext<TRequest> context, RetornoPadraoClient retorno,
        TipoProcessamento tipoProcessamento = TipoProcessamento.Padrao, bool incompleteProcess = false)
    {
        var payload = context.Payload;
        var idProduto = payload.GetIdProduto();
        var cnpj = payload.GetCnpj();
        var serie = payload.GetSerieInteger();
        var numeroNota = payload.GetNumeroNota();

        // The newest row (highest id_nota) for product, CNPJ, series and number is taken, or a new
        // one with an empty xml_enviado, so a repeated request updates the same note.
        var nota = (await _unitOfWork.RetornoAutorizacoesRepository.SearchListAsync(r =>
                r.id_produto == idProduto && r.cnpj == cnpj && r.serie == serie && r.numeroNota == numeroNota))
            .OrderByDescending(r => r.id_nota).FirstOrDefault()
            ?? new RetornoAutorizacoes { id_produto = idProduto, cnpj = cnpj, serie = serie, numeroNota = numeroNota, data_solicitacao = DateTime.Now, xml_enviado = "" };

        // The whole return is stored as zipped JSON in the column for its processing type; Padrao
        // and Autorizacao share jsonretornoAutorizacao.
        var json = JsonSerializerHelper.Serialize(retorno).EncodeToZIP();
        switch (tipoProcessamento)
        {
            case TipoProcessamento.Cancelamento:
                nota.jsonretornoCancelamento = json;
                break;
            case TipoProcessamento.Inutilizacao:
                nota.jsonretornoInutilizacao = json;
                break;
            case TipoProcessamento.Consulta:
                nota.jsonretornoConsulta = json;
                break;
            default:
                nota.jsonretornoAutorizacao = json;
                break;
        }

        // The sent XML is replaced only when this run built one, so a row's earlier XML survives a
        // later online attempt.
        if (context.Xml is not null)
            nota.xml_enviado = context.Xml.ToString(SaveOptions.DisableFormatting).EncodeToZIP();

        nota.CodStatus = retorno.cStat;
        nota.retorno = retorno.xMotivo;
        // A return without an authorization URL keeps the one already stored.
        nota.URL_Autorizacao = retorno.xURLDanfeAutorizacao ?? nota.URL_Autorizacao;
        // Example: a Tempo_Nova_Consulta of 5 sets the next query five minutes ahead, and without
        // issuer data it is set to now; an incomplete process clears it.
        nota.ProximaConsulta = incompleteProcess ? null : DateTime.Now.AddMinutes(context.DadosEmissor?.Tempo_Nova_Consulta ?? 0);
        nota.data_alteracao = DateTime.Now;

        // An id_nota of 0 marks the new row created by the fallback above.
        if (nota.id_nota == 0)
            await _unitOfWork.RetornoAutorizacoesRepository.SalvarAsync(nota);
        else
            await _unitOfWork.RetornoAutorizacoesRepository.AtualizarRetornoAutorizacoesAsync(nota);
    }

    protected void DefineCentralContingencia(IWorkerContext<TRequest> context, RetornoPadraoClient retorno)
    {
        if (context.DadosEmissor is null)
            return;

        // A Central_Contingencia of 1 switches the flag on and any other value switches it off; a
        // missing issuer leaves the return untouched.
        retorno.SetCentralContingencia(context.DadosEmissor.Central_Contingencia == 1);
    }

    protected void SetDevolveXmlInRetorno(IWorkerContext<TRequest> context, RetornoPadraoClient retorno)
        => retorno.SetDevolveXml(context.Payload?.DevolveXmlPdv());

    /// <summary>
    /// The cloud reports "consumo indevido" on the return; the block is kept in the settings until
    /// ProcessarWorker lifts it.
    /// </summary>
    protected async Task UpdateSettingsContingenciaAsync(RetornoPadraoClient retorno)
    {
        // Nothing happens when the return lacks the flag or no settings were loaded.
        if (!retorno.GetDesvioConsumoIndevido() || _configuracoes is null)
            return;

        _configuracoes.BloqueioConsumoIndevido = DateTime.Now;
        // The block is written to both the database and the cache, so it takes effect without a
        // reload.
        await _unitOfWork.ConfiguracaoRepository.UpdateConfiguracoesInDatabaseAndCacheAsync(_configuracoes);
    }

    /// <summary>
    /// What the point of sale does next for this status, as WebApiFilters adds it to a plain
    /// RetornoPadrao.
    /// </summary>
    protected async Task SetIndicaPdvAsync(RetornoPadraoClient retorno)
    {
        if (string.IsNullOrEmpty(retorno.cStat))
            return;

        // An unknown status leaves the three flags as they came.
        var statusSefaz = await _unitOfWork.StatusSefazRepository.GetStatusSefazAsync(retorno.cStat);
        if (statusSefaz is null)
            return;

        retorno.IndicaPDVAutorizacao = statusSefaz.autorizacao;
        retorno.IndicaPDVCancInut = statusSefaz.canc_inut;
        retorno.IndicaPDVConsulta = statusSefaz.consulta;
    }

    /// <summary>
    /// Tells the point of sale that notes wait in contingency, incomplete process, storage or SAP.
    /// </summary>
    protected async Task SetExcessoListAsync(RetornoPadraoClient retorno)
    {
        // Only the first Excesso row is read.
        var excesso = await _unitOfWork.ExcessoRepository.FirstOrDefaultAsync();
        if (excesso is null)
            return;

        // Any counter above zero adds one empty Excesso entry as a marker; the counts themselves
        // are not copied.
        if (excesso.Contingecia > 0 || excesso.ProcessoIncompleto > 0 || excesso.Guarda > 0 || excesso.IntegracaoSAP > 0)
            retorno.ExcessoList = [new MidaZa.Domain.Models.Excesso()];
    }

    protected async Task ExecuteSapIntegrationCancelamentoAsync(IWorkerContext<TRequest> context, RetornoPadraoClient response)
    {
        var payload = context.Payload;
        var cnpj = payload.GetCnpj();
        var numeroNota = payload.GetNumeroNota();
        var serie = payload.GetSerieInteger();
        // The lookup uses CNPJ, number and series, without the product id.
        var integracao = (await _unitOfWork.IntegracaoSapRepository.SearchListAsync(s =>
            s.CNPJ == cnpj && s.NumeroNota == numeroNota && s.Serie == serie)).FirstOrDefault();

        if (integracao is null)
        {
            // With no earlier row, a full row is written from this response, the same way
            // ExecuteSapIntegrationAsync does it.
            await ExecuteSapIntegrationAsync(context, response);
            return;
        }

        // An existing row keeps its note XML; it gets the event XML, and its event sync status
        // StatusSincronizacaoSAPEv is set to Gravada.
        integracao.Cod_Status_Sefaz = response.cStat;
        integracao.Tipo_Processamento = GetTipoProcessamentoSap();
        integracao.xmlEvento = response.XmlEventoCompactado;
        integracao.StatusSincronizacaoSAPEv = StatusSincronizacaoSap.Gravada.GetHashCode();
        await _unitOfWork.IntegracaoSapRepository.AtualizarIntegracaoSapAsync(integracao);
    }

    #endregion

    #region DANFE and files

    /// <summary>
    /// Qualifying statuses are the final authorization statuses plus the status for a note included
    /// for contingency.
    /// </summary>
    protected bool CheckStatusToGenerateDanfeNfce(string codStatus)
        => ConstsCommon.CodStatusFinalAutorizacao.Contains(codStatus) || codStatus == GenerateRetornoPadraoHelper.DefineCodStatus(CodigosErro.CodStatusNotaIncluidaParaContingencia);

    protected async Task GenerateDanfeAsync(IWorkerContext<TRequest> context, RetornoPadraoClient retorno)
    {
        var payload = context.Payload;
        // No DANFE is made when the payload declines one or the subclass does not accept the
        // status.
        if (payload is null || !payload.ShouldGenerateDanfe() || !CheckStatusToGenerateDanfe(retorno.cStat))
            return;

        // The return's zipped XML is preferred; when it was cleared or is absent, the XML built
        // here for contingency is used.
        var xml = retorno.XmlCompactado?.DecodeToZIP() ?? context.Xml?.ToString(SaveOptions.DisableFormatting);
        if (string.IsNullOrEmpty(xml))
            return;

        var danfeTime = Stopwatch.StartNew();
        var (linkDanfe, linkDanfeAutorizacao) = GetUrlDanfe(retorno);
        var dadosDanfe = new DadosDanfe
        {
            Xml = xml,
            ImpDestConsumidor = payload.GetDestaqueConsumidor(),
            RenderReportFormat = payload.GetExtensaoDanfe().ToString(),
            UrlAutorizacao = linkDanfeAutorizacao,
            UrlCancelamento = linkDanfe,
            NomeAppMobileUF = context.DadosEmissor?.NomeAppMobileUF,
            ImprimeInformacaoAdicionalProduto = context.DadosEmissor?.ImprimeInformacaoAdicionalProduto ?? false
        };
        // The subclass hook can change the data before rendering.
        BuildCustomization(dadosDanfe, context);

        // A rendering failure is logged and swallowed. Danfe then stays unset, so
        // SaveDanfeInDirectoryAsync skips it and the return still goes out.
        try
        {
            retorno.SetDanfe(await GenerateFastReportDanfeAsync(dadosDanfe, payload, context.DadosEmissor, retorno));
        }
        catch (Exception ex)
        {
            _logger.LoggerError(ex, "Falha ao gerar o DANFE");
        }

        // TimeDanfe also covers failed rendering attempts.
        danfeTime.Stop();
        context.TimeDanfe = danfeTime.Elapsed;
    }

    protected DanfeType GetDanfeType(TRequest payload, DadosEmissor dadosEmissor, RetornoPadraoClient retorno)
        => _danfeServices.DanfeTypeResolver.GetResolver<TRequest>(DanfeWorkerType).Resolve(payload, dadosEmissor, retorno);

    protected Task<byte[]> GenerateFastReportDanfeCfeAsync(DadosDanfe dadosDanfe, DanfeType danfeType, TRequest payload)
    {
        // CF-e always gets the strategy for no contingency.
        var strategy = _danfeServices.DanfeProvider.GetDanfeGeneratorStrategy(hasContingency: false, GetIsOnRenrilix());
        return strategy.GenerateDanfeAsync(danfeType, dadosDanfe, baseAdress);
    }

    protected async Task<byte[]> GenerateFastReportDanfeNfceAsync(DadosDanfe dadosDanfe, TRequest payload, DadosEmissor dadosEmissor, RetornoPadraoClient retorno)
    {
        var xml = XDocumentHelper.Parse(dadosDanfe.Xml);
        // The renderer receives only the NFe element, without protocol or signature.
        dadosDanfe.Xml = RemoveProtocolSignature(xml).ToString(SaveOptions.DisableFormatting);
        // The message is xMotivo when the issuer asks for it, otherwise null.
        dadosDanfe.Mensagem = PrintInterestMessage(dadosEmissor, retorno);

        var danfeType = GetDanfeType(payload, dadosEmissor, retorno);
        // Contingency payloads get the contingency strategy.
        var strategy = _danfeServices.DanfeProvider.GetDanfeGeneratorStrategy(payload.GetTipoEmissaoContingencia(), GetIsOnRenrilix());

        return await strategy.GenerateDanfeAsync(danfeType, dadosDanfe, baseAdress);
    }

    protected string PrintInterestMessage(DadosEmissor dadosEmissor, RetornoPadraoClient retorno)
    {
        if (dadosEmissor?.MensagemImpressao?.ImprimeMensagem != true)
            return null;

        return retorno.xMotivo;
    }

    protected XDocument RemoveProtocolSignature(XDocument xml)
    {
        // The method works on a copy, so the caller's document keeps its protocol and signature.
        // Example: an nfeProc holding NFe and protNFe yields a document rooted at NFe with no
        // Signature.
        var copia = new XDocument(xml);
        copia.Descendants().Where(e => e.Name.LocalName is "protNFe" or "Signature").ToList().ForEach(e => e.Remove());

        var nfe = copia.Descendants().FirstOrDefault(e => e.Name.LocalName == "NFe");
        // Without an NFe element, the stripped copy is returned whole.
        return nfe is null ? copia : new XDocument(nfe);
    }

    /// <summary>
    /// Null gives ".pdf"; any other format gives its name in lower case after a dot.
    /// </summary>
    protected string DefineExtensionDanfe(RenderReportFormat? renderReportFormat)
        => renderReportFormat is null ? ".pdf" : "." + renderReportFormat.ToString().ToLower();

    protected async Task SaveDanfeInDirectoryAsync(RetornoPadraoClient retorno, string extension)
    {
        // Saving needs a file wrapper, a rendered DANFE, a configured path and a non-zero
        // Permite_Salvar_XML_Danfe.
        if (_fileIOWrapper is null || retorno.Danfe is null || string.IsNullOrWhiteSpace(_configuracoes?.PathDanfe) || _configuracoes.Permite_Salvar_XML_Danfe == 0)
            return;

        // The name is GetFileName(cStat) plus chNFe plus the extension, e.g. "Nfce-", the key and
        // ".pdf". Arquivo_Danfe is set only when the write reports success.
        var saved = await _fileIOWrapper.SaveDanfeInDirectoryAsync(_configuracoes.PathDanfe, GetFileName(retorno.cStat) + retorno.chNFe + extension, retorno.Danfe);
        if (saved)
            retorno.Arquivo_Danfe = Path.Combine(_configuracoes.PathDanfe, GetFileName(retorno.cStat) + retorno.chNFe + extension);
    }

    protected async Task SaveXmlInDirectoryAsync(RetornoPadraoClient retorno)
    {
        // The note XML is preferred over the event XML; both are the compacted strings carried by
        // the return.
        var xml = retorno.XmlCompactado ?? retorno.XmlEventoCompactado;
        if (_fileIOWrapper is null || string.IsNullOrEmpty(xml) || string.IsNullOrWhiteSpace(_configuracoes?.PathXML) || _configuracoes.Permite_Salvar_XML_Danfe == 0)
            return;

        var saved = await _fileIOWrapper.SaveXmlInDirectoryAsync(_configuracoes.PathXML, GetFileName(retorno.cStat) + retorno.chNFe + ".xml", xml);
        if (saved)
            retorno.Arquivo_XML = Path.Combine(_configuracoes.PathXML, GetFileName(retorno.cStat) + retorno.chNFe + ".xml");
    }

    #endregion

    #region Tax calculation

    protected async Task FillPayloadWithCalculableFieldsBaseAsync(WorkerContext<TRequest> context)
    {
        // With no items, or none the helper marks as calculable for this issuer,
        // CalculoTributarioIsActive stays false and SetDadosCalculadosBase adds nothing.
        var items = GetCollectionItemsToCalculate(context);
        if (items is null || !_tributarioServices.Aliquota.HasAnyItemToCalculate(items, context.DadosEmissor))
            return;

        context.CalculoTributarioIsActive = true;
        // The parameters are fetched once per request, using the cloud URL and the issuer's public
        // key.
        var parametros = await _tributarioServices.ParametrosCalculoTributario.GetAsync(context.BaseAdress, context.PublicKey);
        // A non-numeric municipality code leaves codigoMunicipio at 0.
        int.TryParse(context.DadosEmissor.CodMunicipioIBge, out var codigoMunicipio);
        // Items are enriched one at a time, in collection order.
        foreach (var item in items)
            await _tributarioServices.Aliquota.EnrichAsync(parametros, item, context.DadosEmissor.UF, codigoMunicipio);
    }

    protected void SetDadosCalculadosBase(WorkerContext<TRequest> context, RetornoPadraoClient response)
    {
        // Calculated data is returned only when enrichment ran for this request.
        if (context.CalculoTributarioIsActive)
            response.SetDadosNfceCalculado(GetDadosNotaToResponse(context));
    }

    #endregion
}
