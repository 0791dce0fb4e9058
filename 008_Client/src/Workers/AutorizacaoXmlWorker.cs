/*
 * Authorizes a fiscal note that arrives as XML by filling in the steps that WorkerBase invokes.
 * ValidationDocumentAsync builds and schema-checks the XML through the injected handler and stores
 * the result on the shared context. SendApiAsync posts the request to the NFC-e XML endpoint.
 * ValidateRetornoProcessamentoAsync saves the SEFAZ return and records whether the XML goes back
 * to the PDV. EndProcessingAsync then generates the DANFE and writes the files. The product id is
 * CfeNfce throughout, and failures surface as RetornoPadraoClient values or
 * RetornoPadraoClientException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Client.Common;
using Client.Common.Exceptions;
using Client.Common.Helpers;
using Client.Common.Models;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Interfaces;
using Client.Interfaces.DanfeGenerator;
using Client.Interfaces.Workers;
using Client.Interfaces.Workers.Services;
using Client.Models;
using Client.Models.RequestPayload;
using Client.Models.Validation;
using DanfeGenerator.Models;
using FluentValidation;
using FluentValidation.Results;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;

namespace Client.Workers
{
    /// <summary>
    /// Worker responsável por realizar o processamento de autorizaçăo de uma nota fiscal pelo Xml
    /// </summary>
    public class AutorizacaoXmlWorker : WorkerBase<AutorizaXml, RetornoPadraoClient>, IAutorizacaoXml
    {
        /// <summary>
        /// Builds and schema-validates the XML from the payload; ValidationDocumentAsync is its
        /// only user here.
        /// </summary>
        private readonly IGenerateXmlHandler<MidaZa.Domain.Models.RequestPayload.Autorizacao.DadosXml> _autorizacaoHandler;
        private readonly AbstractValidator<AutorizacaoXmlValidationContext> _payloadValidator;

        public AutorizacaoXmlWorker(
            IUnitOfWork unitOfWork,
            IScoppedLoggerClient<AutorizacaoXmlWorker> logger,
            IWorkerCommunicationServices communication,
            IWorkerCacheServices cache,
            IWorkerSecurityServices security,
            IWorkerDanfeServices danfe,
            IWorkerTributarioServices tributario,
            AbstractValidator<AutorizacaoXmlValidationContext> payloadValidator,
            IFileIOWrapper fileIOWrapper,
            IGenerateXmlHandler<MidaZa.Domain.Models.RequestPayload.Autorizacao.DadosXml> autorizacaoHandler
        ) : base(unitOfWork, logger, communication, cache, security, danfe, tributario)
        {
            _autorizacaoHandler = autorizacaoHandler;
            _fileIOWrapper = fileIOWrapper;
            _payloadValidator = payloadValidator;
            _payloadName = nameof(AutorizaXml);
            _responseName = nameof(RetornoPadraoClient);
            _workerName = nameof(AutorizacaoXmlWorker).ToLower();
        }

        /// <summary>
        /// Always asks for the product check, with the same CfeNfce id that DefineIdProduto stamps
        /// on the payload.
        /// </summary>
        protected override (bool check, int idProduto) CheckEmissorProduto()
        {
            return (true, TipoProduto.CfeNfce.ToIntValue());
        }

        protected override bool CheckStatusToGenerateDanfe(string codStatus)
        {
            return CheckStatusToGenerateDanfeNfce(codStatus);
        }

        protected override RetornoPadraoClient ConvertStandardReturnExceptionToTResponse(RetornoPadraoClient retornoPadraoClient)
        {
            return retornoPadraoClient;
        }

        protected override void DefineIdProduto(AutorizaXml payload)
        {
            // A null payload is skipped by the null-conditional call, so nothing is stamped.
            payload?.SetIdProduto(TipoProduto.CfeNfce);
        }

        /// <summary>
        /// The DANFE is generated before the URL and file steps that depend on it. DevolveXmlPdv
        /// reads the flag stored by ValidateRetornoProcessamentoAsync. Unlike the NFe worker, no
        /// access key is generated here.
        /// </summary>
        protected override async Task EndProcessingAsync(IWorkerContext<AutorizaXml> context, RetornoPadraoClient retornoPadraoClient, Stopwatch totalTime)
        {
            await GenerateDanfeAsync(context, retornoPadraoClient);
            
            SetDevolveXmlInRetorno(context, retornoPadraoClient);

            retornoPadraoClient.SetUlrDanfe(context.Payload?.DevolveXmlPdv());

            var extensionDanfe = DefineExtensionDanfe(context.Payload?.GetExtensaoDanfe());
            await SaveDanfeInDirectoryAsync(retornoPadraoClient, extensionDanfe);
            
            await SaveXmlInDirectoryAsync(retornoPadraoClient);
            DefineCentralContingencia(context, retornoPadraoClient);


        }

        protected override Task<RetornoPadraoClient> FinishProcessExceptionAsync(IWorkerContext<AutorizaXml> context, string message)
        {
            // Every exception message is reported with the XML-processing error code, carrying the
            // emitter's UF.
            return Task.FromResult(GenerateRetornoPadraoHelper.DefaultResponse(CodigosErro.GERACAO_XML_ERRO_PROCESSAMENTO_XMLNFCE, context.UfCodeEmissor, message));
        }

        protected override async Task GenerateDadosEmissorAsync(IWorkerContext<AutorizaXml> context)
        {
            // The certificate is checked before the emitter data is cached, so a certificate
            // failure stops caching.
            await CheckCertificadoAsync(context);
            await GenerateDadosEmissorInCacheAsync(context);
        }

        /// <summary>
        /// Năo será utilizado nesse worker, é necessário apenas para a classe abstrata
        /// </summary>
        /// <param name="retornoPadraoClient">Retorno padrăo contendo a exceçăo ocorrida para ser lançada novamente</param>
        protected override void GenerateExceptionResponsePadrao(RetornoPadraoClient retornoPadraoClient)
        {
            // ValidationDocumentAsync calls this to abort processing when schema validation
            // returns a standard response, wrapping it in RetornoPadraoClientException.
            throw new RetornoPadraoClientException(retornoPadraoClient);
        }
        protected override async Task<byte[]> GenerateFastReportDanfeAsync(DadosDanfe dadosDanfe, AutorizaXml payload, DadosEmissor dadosEmissor, RetornoPadraoClient retornoPadraoClient)
        {
            // Delegates to the base NFC-e DANFE generator with the same arguments.
            var byteArrayDanFe = await GenerateFastReportDanfeNfceAsync(dadosDanfe, payload, dadosEmissor, retornoPadraoClient);
            return byteArrayDanFe;
        }

        protected override RetornoPadraoClient GenerateRetorno(CodigosErro codigosErro, UfCode? ufCodeEmissor, string descricao = "")
        {
            return GenerateRetornoPadraoHelper.DefaultResponse(codigosErro, ufCodeEmissor, descricao);
        }

        protected override string GetFileName(string codStatus)
        {
            // Returns a fixed prefix, whatever the status code.
            return "Nfce-";
        }

        protected override int GetTipoProcessamentoSap()
        {
            return TipoProcessamento.Padrao.ToIntValue();
        }

        protected override IEnumerable<string> GetValidCodesListForSapIntegration()
        {
            // Only status codes listed in CodStatusFinalAutorizacao qualify for SAP integration.
            return ConstsCommon.CodStatusFinalAutorizacao;
        }

        protected override async Task<RetornoPadraoClient> SendApiAsync(IWorkerContext<AutorizaXml> context, Stopwatch broadcastTime)
        {

            // The request body is compacted and sent as form-urlencoded to the NFC-e XML endpoint.
            var httpClient = new HttpClientData
            {
                Api = "api/NFCWebApi/EnviaNFCeXmlCompactado",
                Compact = true,
                JsonMediaType = "application/x-www-form-urlencoded",
            };

            var retorno = await SendApiBaseAsync(context, httpClient, broadcastTime);

            return retorno;
        }
        
        protected override async Task ValidatePayloadAsync(IWorkerContext<AutorizaXml> context)
        {
            // Unlike the NFe validation context, no key generator is passed here.
            var validationContext = AutorizacaoXmlValidationContext.Create(
            context.Payload,
            context.DadosEmissor,
            context.UfCodeEmissor);

            // The base ValidationResult helper receives the outcome and acts on any failures.
            ValidationResult validationResult = await _payloadValidator.ValidateAsync(validationContext);

            ValidationResult(context, validationResult);
        }


        /// <param name="context"></param>
        /// <param name="retornoPadraoClient"></param>
        /// <param name="devolveXml">Quando true devolve o Xml, quando false năo devolve o Xml no response</param>
        protected override async Task<RetornoPadraoClient> ValidateRetornoProcessamentoAsync(IWorkerContext<AutorizaXml> context, RetornoPadraoClient retornoPadraoClient, bool devolveXml = false)
        {
            // The emitter data is checked against the return's DataAlteracao, and contingency
            // settings are refreshed from the return. Both happen before the authorization is
            // saved.
            await CheckGetDadosEmissorAsync(context, retornoPadraoClient.DataAlteracao);
            await UpdateSettingsContingenciaAsync(retornoPadraoClient);

            await SaveReturnAuthorizationAsync(context, retornoPadraoClient, TipoProcessamento.Padrao);

            // Stores the flag on the payload, where EndProcessingAsync reads it back through
            // DevolveXmlPdv.
            context.Payload.SetDevolveXmlPdv(devolveXml);

            return retornoPadraoClient;
        }

        protected override async Task ValidationDocumentAsync(IWorkerContext<AutorizaXml> context)
        {
            // Contingency and schema checking are always on. VersionNt is "1.30" only when the
            // emitter uses NT 2025.002 v1.30; otherwise it is null.
            var parameters = new ValidateSchemaParameters
            {
                IsContingencia = true,
                CheckSchema = true,
                UfCodeEmissor = context.UfCodeEmissor,
                VersionNt = context.DadosEmissor.Utiliza_NT_2025_002_v1_30 ? "1.30" : null
            };
            var (standardReturnValidation, xmlDocument, timeXml) = await _autorizacaoHandler.GenerateAndValidateXmlSchemaAsync(context.Payload, parameters);

            // The timing and the XML document are stored on the context before the failure check.
            // They are therefore set even when validation then throws.
            context.TimeXml = timeXml;

            context.Xml = xmlDocument;

            // A non-null standard return means generation or schema validation failed, so
            // processing is aborted with that return.
            if (standardReturnValidation is not null) GenerateExceptionResponsePadrao(standardReturnValidation);
        }
    }
}
