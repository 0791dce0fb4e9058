/*
 * Cancels a SAT-issued CFe by filling in the SAT-specific hooks of WorkerBase.
 * ValidationDocumentAsync checks the protocol through the handler and looks up the stored coupon
 * with status "C". It keeps that coupon's serial and authorization URL in instance fields.
 * ProcessRequestAsync then reads those fields. It either hands the cancel to the CFe handler, or
 * forwards the payload to the SAT host's NFCe/Cancela route when that host is not locally
 * reachable. A "07000" status both triggers DANFE generation and receives the stored authorization
 * URL.
 */
using Client.VALNENEX;
using Client.Common.Exceptions;
using Client.Common.Models;
using Client.Infrastructure;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Interfaces;
using Client.Interfaces.Workers;
using Client.Interfaces.Workers.Services;
using Client.Models;
using Client.Models.RequestPayload;
using Client.Models.Validation;
using DanfeGenerator.Models;
using FluentValidation;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload;
using MidaZa.Domain.Models.RequestPayload.Cancelamento;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Security.Cryptography;
using static Client.Common.Helpers.GenerateRetornoPadraoHelper;
using static Client.Resources.ConfigurationMessages;

namespace Client.Workers
{
    public class CancelamentoCfeWorker : WorkerBase<CancelaNf, RetornoPadraoClient>, ICancelamentoCfe
    {
        private readonly ICfeHandler<DadosCfeCancelamento> _cfeCancelamentoHandler;
        private readonly AbstractValidator<ContextValidation<DadosCfeCancelamento>> _payloadValidator;
        /// <summary>
        /// These two fields are set only in ValidationDocumentAsync and read in
        /// ProcessRequestAsync, so ProcessRequestAsync depends on validation having run first on
        /// this instance.
        /// </summary>
        private string numeroSerie;
        private string urlAutorizacao;

        public CancelamentoCfeWorker(IUnitOfWork unitOfWork,
                                     IScoppedLoggerClient<CancelamentoCfeWorker> logger,
                                     AbstractValidator<ContextValidation<DadosCfeCancelamento>> payloadValidator,
                                     IWorkerCommunicationServices communication,
                                     IWorkerCacheServices cache,
                                     IWorkerSecurityServices security,
                                     IWorkerDanfeServices danfe,
                                     IWorkerTributarioServices tributario,
                                     IFileIOWrapper fileIOWrapper,
                                     ICfeHandler<DadosCfeCancelamento> cfeCancelamentoHandler) : base(unitOfWork, logger, communication, cache, security, danfe, tributario)
        {
            _fileIOWrapper = fileIOWrapper;
            _payloadValidator = payloadValidator;
            _cfeCancelamentoHandler = cfeCancelamentoHandler;
            _payloadName = nameof(CancelaNf);
            _responseName = nameof(RetornoPadraoClient);
            _workerName = nameof(CancelamentoCfeWorker).ToLower();
        }

        /// <summary>
        /// Returns an error response, whether the SAT must be reached over its own network, and
        /// that host's URL. In integration mode nothing is looked up, so the caller falls back to
        /// the handler.
        /// </summary>
        private async Task<(RetornoPadraoClient retornoPadraoClient, bool, string url)> UseSatNetwork(bool usingIntegracao, string numroSerie)
        {
            if (usingIntegracao) return (null, false, null);

            // Serials are matched left-padded with zeros to nine characters: "12345" becomes
            // "000012345", while a serial of nine or more characters is used unchanged.
            var hostSat = await _unitOfWork.HostComunicacaoSatRepository.FirstOrDefaultAsync(x => x.nroSerieSAT == numroSerie.PadLeft(9, '0'));

            if (null == hostSat)
                return (DefaultResponse(CodigosErro.ERROR, null, string.Format(CfeNotFound, numroSerie)), false, null);

            // If the URL allows local access, the handler can talk to the SAT directly, which is
            // why the second item is the negation.
            var urlLocal = PermiteAcessoLocal(hostSat.url);

            return (null, !urlLocal, hostSat.url);
        }

        protected override (bool, int) CheckEmissorProduto()
        {
            return (true, TipoProduto.SAT.ToIntValue());
        }

        /// <summary>
        /// Only status "07000" leads to a DANFE for the cancellation.
        /// </summary>
        protected override bool CheckStatusToGenerateDanfe(string codStatus)
        {
            return "07000".Equals(codStatus);
        }

        protected override RetornoPadraoClient ConvertStandardReturnExceptionToTResponse(RetornoPadraoClient retornoPadraoClient)
        {
            return retornoPadraoClient;
        }

        protected override DanfeWorkerType DanfeWorkerType => DanfeWorkerType.CFe;

        /// <summary>
        /// A null payload is left untouched because of the null-conditional call.
        /// </summary>
        protected override void DefineIdProduto(CancelaNf payload)
        {
            payload?.SetIdProduto(TipoProduto.SAT);
        }

        protected override async Task EndProcessingAsync(IWorkerContext<CancelaNf> context, RetornoPadraoClient retornoPadraoClient, Stopwatch totalTime)
        {
            // The DANFE is generated before the flags are copied onto the response. The DANFE file
            // is saved before the XML file.
            await GenerateDanfeAsync(context, retornoPadraoClient);
            retornoPadraoClient.SetDevolveXml(context.Payload?.DevolveXml);
            retornoPadraoClient.SetUlrDanfe(context.Payload?.DevolveXml);

            var extensaoDanfe = DefineExtensionDanfe(context.Payload?.GetExtensaoDanfe());
            await SaveDanfeInDirectoryAsync(retornoPadraoClient, extensaoDanfe);
            await SaveXmlInDirectoryAsync(retornoPadraoClient);
        }

        protected override async Task ExecuteSapIntegrationAsync(IWorkerContext<CancelaNf> context, RetornoPadraoClient response)
        {
            await ExecuteSapIntegrationCancelamentoAsync(context, response);
        }

        /// <summary>
        /// Wraps the message in an ERROR response carrying the emitter's UF code.
        /// </summary>
        protected override async Task<RetornoPadraoClient> FinishProcessExceptionAsync(IWorkerContext<CancelaNf> context, string message)
        {
            return await Task.FromResult(DefaultResponse(CodigosErro.ERROR, context.UfCodeEmissor, message));
        }

        protected override async Task GenerateDadosEmissorAsync(IWorkerContext<CancelaNf> context)
        {
            await GenerateDadosEmissorInCacheAsync(context);
        }

        /// <summary>
        /// Always throws, carrying the given response inside the exception instead of returning it.
        /// </summary>
        protected override void GenerateExceptionResponsePadrao(RetornoPadraoClient retornoPadraoClient)
        {
            throw new RetornoPadraoClientException(retornoPadraoClient);
        }

        protected override async Task<byte[]> GenerateFastReportDanfeAsync(DadosDanfe dadosDanfe, CancelaNf payload, DadosEmissor dadosEmissor, RetornoPadraoClient retornoPadraoClient)
        {
            var danfeType = GetDanfeType(payload, dadosEmissor, retornoPadraoClient);

            return await GenerateFastReportDanfeCfeAsync(dadosDanfe, danfeType, payload);
        }

        protected override RetornoPadraoClient GenerateRetorno(CodigosErro codigosErro, UfCode? ufCodeEmissor, string descricao = "")
        {
            return DefaultResponse(codigosErro, ufCodeEmissor, descricao);
        }

        /// <summary>
        /// The same file name is used for every status, and codStatus is ignored.
        /// </summary>
        protected override string GetFileName(string codStatus)
        {
            return "ADC";
        }

        protected override int GetTipoProcessamentoSap()
        {
            return TipoProcessamento.Cancelamento.ToIntValue();
        }

        protected override (string, string) GetUrlDanfe(RetornoPadraoClient response)
        {
            return (response.xUrlDanfe, response.xURLDanfeAutorizacao);
        }

        protected override IEnumerable<string> GetValidCodesListForSapIntegration()
        {
            return ConstsCommon.CodStatusFinalCancelamento;
        }

        protected override async Task<RetornoPadraoClient> ProcessRequestAsync(IWorkerContext<CancelaNf> context)
        {
            var (retornoPadraoClient, usaPropriaRede, url) = await UseSatNetwork(context.Payload.UsingIntegracao, numeroSerie);

            // Only a missing SAT host produces a response at this point. That error is returned
            // without sending anything.
            if (null != retornoPadraoClient) return retornoPadraoClient;

            try
            {
                // Covers integration mode or a locally reachable SAT. The result is assigned to
                // retornoPadraoClient so the finally block sees it.
                if (!usaPropriaRede)
                    return retornoPadraoClient = await _cfeCancelamentoHandler.EnviarDadosCfeAsync(context.Payload, context.DadosEmissor, numeroSerie);

                // The caller's DANFE flags are saved and switched off so the remote host does not
                // build a DANFE. They are restored after the call so the later local steps see the
                // caller's values. UsingIntegracao stays true, which makes UseSatNetwork skip its
                // lookup for this payload from now on.
                var geraDanfeSalvo = context.Payload.GeraDanfe;
                var geraDanfe56FormatoSalvo = context.Payload.GeraDanfe56mm;
                context.Payload.GeraDanfe = false;
                context.Payload.GeraDanfe56mm = false;
                context.Payload.UsingIntegracao = true;
                // The host URL found for the serial becomes the target of the forwarded request.
                context.BaseAdress = url;

                var broadcastTime = new Stopwatch();
                broadcastTime.Start();

                retornoPadraoClient = await SendApiAsync(context, broadcastTime);

                context.Payload.GeraDanfe = geraDanfeSalvo;
                context.Payload.GeraDanfe56mm = geraDanfe56FormatoSalvo;

                // The response records the communication time measured during the forwarded call.
                retornoPadraoClient.TimeCommunication = context.TimeCommunication.ToString();

                return retornoPadraoClient;
            }
            finally
            {
                // Runs on both send paths. It attaches the URL stored during validation only when
                // the final status is "07000"; the null-conditional covers a null response.
                if ("07000".Equals(retornoPadraoClient?.cStat))
                    retornoPadraoClient.xURLDanfeAutorizacao = urlAutorizacao;
            }
        }

        protected override async Task<RetornoPadraoClient> SendApiAsync(IWorkerContext<CancelaNf> context, Stopwatch broadcastTime)
        {
            var httpClientData = new HttpClientData()
            {
                Api = "NFCe/Cancela", //Indepedente se emissao SAT/NFCe para cancelamento será usado a rota NFCe/Cancela, pois ela e que sabe tratar as duas situacoes (SAT/NFCe)
                UseAuthentication = false
            };

            return await SendApiBaseAsync(context, httpClientData, broadcastTime);
        }

        protected override async Task ValidatePayloadAsync(IWorkerContext<CancelaNf> context)
        {
            // The layout version is forced to "1" before validation, overwriting whatever the
            // caller sent.
            context.Payload.VersaoLayout = "1";
            var contextValidation = ContextValidation<DadosCfeCancelamento>.Create(context.Payload);
            var validatorResult = await _payloadValidator.ValidateAsync(contextValidation);
            ValidationResult(context, validatorResult);
        }

        protected override async Task ValidationDocumentAsync(IWorkerContext<CancelaNf> context)
        {
            // The protocol query runs first, but its result is acted on only after the coupon
            // check below. So a missing coupon reports its own error even when the query also
            // returned a response.
            var retornoPadraoClient = await _cfeCancelamentoHandler.ConsultaProtocoloAsync(context.Payload.Protocolo);

            // Only a coupon with this access key and status "C" qualifies.
            JsonTable cupom = await _unitOfWork.JsonRepository.FirstOrDefaultAsync(x => x.chave_Autorizacao == context.Payload.ChNFe && x.status == "C");

            if (null == cupom)
            {
                // The error names the access key that could not be found, and no UF code is set.
                retornoPadraoClient = DefaultResponse(CodigosErro.ERROR, null, $"chNFe[{context.Payload.ChNFe}] para cancelamento não localizada");
                throw new RetornoPadraoClientException(retornoPadraoClient);
            }

            // A non-null query response ends validation. That response is delivered as an
            // exception, with the coupon's authorization URL attached.
            if (null != retornoPadraoClient)
            {
                retornoPadraoClient.xURLDanfeAutorizacao = cupom.URL_Autorizacao;
                throw new RetornoPadraoClientException(retornoPadraoClient);
            }

            // Reached only when the coupon exists and the query returned null. These values feed
            // the SAT lookup and the "07000" URL in ProcessRequestAsync.
            this.numeroSerie = cupom.serie;
            this.urlAutorizacao = cupom.URL_Autorizacao;
        }
    }
}
