using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using Client.Common;
using Client.Common.Exceptions;
using Client.Common.Helpers;
using Client.Common.Models;
using Client.Extensions;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Interfaces;
using Client.Interfaces.DanfeGenerator;
using Client.Interfaces.Workers;
using Client.Interfaces.Workers.Services;
using Client.Models;
using Client.Models.RequestPayload;
using Client.Models.Validation;
using Client.Tools.Extensions;
using DanfeGenerator.Models;
using FluentValidation;
using FluentValidation.Results;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Interfaces.Calculos;
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using Serilog.Core;
using Client.Infrastructure.Services;
using XmlFactory;
using Microsoft.AspNetCore.Builder.Extensions;
using Client.VALNENEX;

namespace Client.Workers;

/// <summary>
/// Worker responsável por realizar o processamento de autorizaçăo de uma nota fiscal (NFe ou NFCe)
/// </summary>
public class AutorizacaoNfeWorker : WorkerBase<AutorizaNfe, RetornoPadraoClient>, IAutorizacaoNfe
{

    #region Fields

    private readonly IKeyGenerator<AutorizaNfe> _keyGenerator = new AutorizacaoKeyGenerator();
    private readonly AbstractValidator<AutorizacaoNfeValidationContext> _payloadValidator;

    #endregion

    #region Constructors

    public AutorizacaoNfeWorker(
        IUnitOfWork uow,
        IScoppedLoggerClient<AutorizacaoNfeWorker> logger,
        IWorkerCommunicationServices communication,
        IWorkerCacheServices cache,
        IWorkerSecurityServices security,
        IWorkerDanfeServices danfe,
        IWorkerTributarioServices tributario,
        AbstractValidator<AutorizacaoNfeValidationContext> payloadValidator,
        IFileIOWrapper fileIOWrapper
    ) : base(uow, logger, communication, cache, security, danfe, tributario)
    {
        _payloadValidator = payloadValidator;
        _fileIOWrapper = fileIOWrapper;
        _payloadName = nameof(AutorizaNfe);
        _responseName = nameof(RetornoPadraoClient);
        _workerName = nameof(AutorizacaoNfeWorker).ToLower();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Copies every non-null DanfeParams property onto the same-named writable property of the
    /// target, matched by name only; a null source value never clears what the target already
    /// holds, and a name match with a different property type throws at SetValue.
    /// </summary>
    private static void MapDanfeParamsToPayload<T>(DanfeParams parametros, T classe)
    {
        if (parametros is null || classe is null)
            return;

        var propriedadesDestino = typeof(T).GetProperties();
        var propriedadesOrigem = typeof(DanfeParams).GetProperties();

        foreach (var propriedade in propriedadesOrigem)
        {
            // Linear search per property, so the cost grows with both property counts; properties
            // absent on T are skipped.
            var propriedadeClasse = Array.Find(propriedadesDestino, p => p.Name == propriedade.Name);
            if (propriedadeClasse is { CanWrite: true })
            {
                var valor = propriedade.GetValue(parametros);
                if (valor != null)
                {
                    propriedadeClasse.SetValue(classe, valor);
                }
            }
        }
    }

    /// <summary>
    /// Novo fluxo para gerar chave de NFe ou NFCe
    /// </summary>
    /// <param name="payload">Payload recebido</param>
    /// <param name="retornoPadraoClient">Retorno padrao que recebe a chave</param>
    private async Task GenerateChaveNFAsync(AutorizaNfe payload, RetornoPadraoClient retornoPadraoClient)
    {
        // A key already present in the response wins over both the payload key and a generated
        // one, so this step never overwrites it.
        var existeChaveRetorno = !string.IsNullOrEmpty(retornoPadraoClient.chNFe);
        if (existeChaveRetorno)
            return;

        if (payload is null)
            return;
        
        // A key sent by the caller is echoed back as is instead of being regenerated from the
        // issuer data.
        var existeChaveNaPayload = !string.IsNullOrEmpty(payload.chNFe);
        if (existeChaveNaPayload)
        {
            retornoPadraoClient.chNFe = payload.chNFe;
            return;
        }

        // Reached only when neither the response nor the payload carries a key.
        await GenerateKeyNfAsync(payload, retornoPadraoClient);
    }

    /// <summary>
    /// Gera a chave da NF-e a partir dos dados do emissor em cache
    /// </summary>
    /// <param name="nf">Payload que contém o CNPJ da empresa cujos dados do emissor estăo salvos</param>
    /// <param name="retornoPadraoClient">Retorno padrao que recebe a chave gerada</param>
    private async Task GenerateKeyNfAsync(AutorizaNfe nf, RetornoPadraoClient retornoPadraoClient)
    {
        try
        {

            var nomeChaveDataEmissor = CacheKeyNameBuilder.GenerateDataEmissorKey(nf.CNPJ);

            // Without cached issuer data no key can be built, so the response keeps an empty chNFe
            // instead of failing the request.
            var dadosEmissor = await _cache.GetAsAsync<DataEmissor>(nomeChaveDataEmissor);
            if (dadosEmissor is null)
                return;

            retornoPadraoClient.chNFe = _keyGenerator.GenerateKeyNF(nf, dadosEmissor);
        }
        catch (Exception ex)
        {
            _logger.LoggerError(ex, $"Não foi possível gerar chave NFe {ex.Message}", nameof(GenerateKeyNfAsync));
        }
    }

    protected override void AddStartDateProcessing()
    {
        UtilCommon.DtInicioAutorizacao = DateTime.Now;
    }

    /// <summary>
    /// Customiza geraçăo do DANFE-NFC-e
    /// </summary>
    /// <param name="dadosDanfe">Dados para geraçăo</param>
    /// <param name="context">Contexto de processamento</param>
    protected override void BuildCustomization(DadosDanfe dadosDanfe, IWorkerContext<AutorizaNfe> context)
    {
        var personalizacao = context?.Payload?.DanfeParams?.Personalizacao;
        
        dadosDanfe.ImprimeVlrNfe = true;

        // A Canhoto of zero, negative or absent falls back to CustomizacaoCanhoto.Nenhum (0); only positive
        // values are passed through.
        dadosDanfe.Customizacao = new CustomizacaoDanfe
        {
            Canhoto = (personalizacao?.Canhoto ?? 0) > 0 ? personalizacao.Canhoto : (int)CustomizacaoCanhoto.Nenhum,
            OcultarValorTotal = personalizacao?.OcultarValorTotal ?? false
        };
    }

    /// <summary>
    /// Năo faz nada somente para manter assinatura do método
    /// </summary>
    /// <param name="context"></param>
    protected override async Task ChangeCnpjEmissorCfeHmlAsync(IWorkerContext<AutorizaNfe> context)
    {
        // Deliberately empty: this worker keeps the issuer CNPJ unchanged.
        await Task.CompletedTask;
    }

    /// <summary>
    /// Indica se deve checar tabela de produto para gravar ultimo id de processamento e o retorna
    /// </summary>
    protected override (bool, int) CheckEmissorProduto()
    {
        return (true, TipoProduto.Nfe.ToIntValue());
    }

    /// <summary>
    /// Checa o código de retorno do serviço para possível geraçăo do Danfe
    /// </summary>
    /// <param name="codStatus">Código de retorno da SEFAZ</param>
    protected override bool CheckStatusToGenerateDanfe(string codStatus)
    {
        return CheckStatusToGenerateDanfeNfce(codStatus);
    }

    /// <summary>
    /// Năo é utilizado para converter o retorno padrăo do cliente para o TResponse, visto que TResponse já é RetornoPadraoClient
    /// </summary>
    protected override RetornoPadraoClient ConvertStandardReturnExceptionToTResponse(RetornoPadraoClient retornoPadraoClient)
    {
        return retornoPadraoClient;
    }

    protected override DanfeWorkerType DanfeWorkerType => DanfeWorkerType.NFe;

    /// <summary>
    /// Define id produto para Nfe (Nota fiscal eletronica)
    /// </summary>
    protected override void DefineIdProduto(AutorizaNfe payload)
    {
        payload?.SetIdProduto(TipoProduto.Nfe);
    }

    /// <inheritdoc />
    protected override async Task EndProcessingAsync(IWorkerContext<AutorizaNfe> context, RetornoPadraoClient retornoPadraoClient, Stopwatch totalTime)
    {
        // The DANFE is generated before the key step below, so it relies on the key already in the
        // response or the XML, not on one generated here.
        await GenerateDanfeAsync(context, retornoPadraoClient);
        
        SetDevolveXmlInRetorno(context, retornoPadraoClient);

        retornoPadraoClient.SetUlrDanfe(context.Payload?.DevolveXmlPdv());

        // Runs before the files are saved so that the saved DANFE and XML can use the key,
        // including one generated from cache.
        await GenerateChaveNFAsync(context.Payload, retornoPadraoClient);

        var extensionDanfe = DefineExtensionDanfe(context.Payload?.GetExtensaoDanfe());
        await SaveDanfeInDirectoryAsync(retornoPadraoClient, extensionDanfe);
        
        await SaveXmlInDirectoryAsync(retornoPadraoClient);
        DefineCentralContingencia(context, retornoPadraoClient);



    }

    /// <summary>
    /// Preenche o payload com os campos calculáveis
    /// </summary>
    /// <param name="context"></param>
    protected override async Task FillPayloadWithCalculableFieldsAsync(WorkerContext<AutorizaNfe> context)
    {
        await FillPayloadWithCalculableFieldsBaseAsync(context);
    }

    protected override async Task<RetornoPadraoClient> FinishProcessExceptionAsync(IWorkerContext<AutorizaNfe> context, string message)
    {
        // Every exception path is reported to the caller with EXCECAO_WORKER_CLIENT, whatever the
        // original cause.
        var retornoPadraoClient = GenerateRetorno(CodigosErro.EXCECAO_WORKER_CLIENT, context.UfCodeEmissor, message);
        _logger.LogInformation("Erro no processamento NFe: {ErrorMessage}", message);

        return await Task.FromResult(retornoPadraoClient);
    }

    /// <summary>
    /// Năo será utilizado nesse worker, é necessário apenas para a classe abstrata
    /// </summary>
    /// <param name="retornoPadraoClient">Retorno padrăo contendo a exceçăo ocorrida para ser lançada novamente</param>
    protected override void GenerateExceptionResponsePadrao(RetornoPadraoClient retornoPadraoClient)
    {
        throw new RetornoPadraoClientException(retornoPadraoClient);
    }

    protected override async Task<byte[]> GenerateFastReportDanfeAsync(DadosDanfe dadosDanfe, AutorizaNfe payload, DadosEmissor dadosEmissor, RetornoPadraoClient retornoPadraoClient)
    {
        var xml = XDocumentHelper.Parse(dadosDanfe.Xml);

        // The DANFE is rendered from the XML with the protocol and signature removed, and written
        // without formatting.
        var xmlSemAssinaturaProtocolo = RemoveProtocolSignature(xml).ToString(SaveOptions.DisableFormatting);

        var msgInteresse = PrintInterestMessage(dadosEmissor, retornoPadraoClient);
        dadosDanfe.Mensagem = msgInteresse;
        dadosDanfe.Xml = xmlSemAssinaturaProtocolo;
        
        var danfeTypes = GetDanfeType(payload, dadosEmissor, retornoPadraoClient);
        
        var isOnRenrilix = GetIsOnRenrilix();

        // forceDanfeNfceConfig is false here, so the strategy is chosen from the provider's own
        // configuration and the Renrilix flag.
        var danfeGeneratorStrategy = _danfeServices.DanfeProvider.GetDanfeGeneratorStrategy(hasContingency: false, isOnRenrilix);


        var byteArrayDanFe = await danfeGeneratorStrategy.GenerateDanfeAsync(danfeTypes, dadosDanfe, baseAdress);

        return byteArrayDanFe;
    }

    protected override RetornoPadraoClient GenerateRetorno(CodigosErro codigosErro, UfCode? ufCodeEmissor, string descricao = "")
    {
        return GenerateRetornoPadraoHelper.DefaultResponse(codigosErro, ufCodeEmissor, descricao);
    }

    protected override ICollection<IItemNFCe> GetCollectionItemsToCalculate(WorkerContext<AutorizaNfe> context)
    {
        return context.Payload.ItemNFCeList;
    }

    protected override IDadosNFCeCalculator GetDadosNotaToCalculate(WorkerContext<AutorizaNfe> context)
    {
        return context.Payload;
    }

    protected override DadosNFCe GetDadosNotaToResponse(WorkerContext<AutorizaNfe> context)
    {
        return context.Payload;
    }

    protected override async Task ReportProblemsToThePdvAsync(RetornoPadraoClient response)
    {
        await SetIndicaPdvAsync(response);
        await SetExcessoListAsync(response);
    }

    /// <summary>
    /// Mando o request ao service
    /// </summary>
    /// <param name="context"></param>
    /// <param name="broadcastTime">Contabiliza tempo do cliente</param>
    /// <returns>Retorno vindo da API</returns>
    protected override async Task<RetornoPadraoClient> SendApiAsync(IWorkerContext<AutorizaNfe> context, Stopwatch broadcastTime)
    {
        // The payload is sent compressed as a form-urlencoded body to the NF-e JSON endpoint.
        var httpClientData = new HttpClientData
        {
            Api = "api/NFWebApi/EnviaNFeJsonCompactado",
            Compact = true,
            JsonMediaType = "application/x-www-form-urlencoded",
        };

        var retorno = await SendApiBaseAsync(context, httpClientData, broadcastTime);
        return retorno;
    }

    protected override void SetDadosCalculados(WorkerContext<AutorizaNfe> context, RetornoPadraoClient response)
    {
        SetDadosCalculadosBase(context, response);
    }

    /// <summary>
    /// Validaçăo do payload de entrada contra todas as regras
    /// </summary>
    /// <returns></returns>
    protected override async Task ValidatePayloadAsync(IWorkerContext<AutorizaNfe> context)
    {
        var validationContext = AutorizacaoNfeValidationContext.Create(
            context.Payload,
            context.DadosEmissor,
            context.UfCodeEmissor,
            _keyGenerator);

        ValidationResult validationResult = await _payloadValidator.ValidateAsync(validationContext);

        ValidationResult(context, validationResult);
    }

    /// <summary>
    /// Validaçăo da resposta da sefaz
    /// </summary>
    /// <param name="context"></param>
    /// <param name="retornoPadraoClient"></param>
    /// <param name="devolveXml">Quando true devolve o Xml, quando false năo devolve o Xml no response</param>
    protected override async Task<RetornoPadraoClient> ValidateRetornoProcessamentoAsync(IWorkerContext<AutorizaNfe> context, RetornoPadraoClient retornoPadraoClient, bool devolveXml = false)
    {
        await CheckGetDadosEmissorAsync(context, retornoPadraoClient.DataAlteracao);
        
        // An incomplete process replaces the authority status with _processoIncompleto and drops
        // the compressed XML, so that XML is not returned or stored as authorized.
        var incompleteProcess = await GenerateIncompleteProcessAsync(context, retornoPadraoClient.cStat);
        if (incompleteProcess)
        {
            retornoPadraoClient.cStat = _processoIncompleto;
            retornoPadraoClient.XmlCompactado = null;
        }
        
        // Saved after the status override so that the stored outcome matches what the caller
        // receives.
        await SaveReturnAuthorizationAsync(context, retornoPadraoClient, TipoProcessamento.Padrao, incompleteProcess);
        
        context.Payload.SetDevolveXmlPdv(devolveXml);

        return retornoPadraoClient;
    }

    protected override Task ValidationDocumentAsync(IWorkerContext<AutorizaNfe> context)
    {
        ValidateInformedEmail(context);

        // A TpAmb of 0 means not informed; the environment configured for the issuer is used
        // instead.
        if (context.Payload.TpAmb == (byte)SefazEnvironment.None) context.Payload.TpAmb = context.DadosEmissor.Ambiente;

        // Runs after the TpAmb default, so a TpAmb value in DanfeParams, if present and not null,
        // overrides it.
        MapDanfeParamsToPayload(context.Payload.DanfeParams, context.Payload);

        return Task.CompletedTask;
    }
    #endregion
}
