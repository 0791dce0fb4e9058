/*
 * Finds the last document number used for a product, CNPJ and series by comparing the highest
 * number in three local repositories with the number a remote API returns, and answers with the
 * larger in a success response. These members are overrides of WorkerBase hooks.
 * ValidatePayloadAsync checks the payload with the injected validator and throws on failure.
 * SendApiAsync reads the local maximum before the HTTP call, stops the communication timer once
 * the response arrives, and accepts only an all-digit response. The remaining overrides turn
 * errors into the standard response type.
 */
using Client.VALNENEX;
using Client.Common.Exceptions;
using Client.Common.Helpers;
using Client.Common.Models;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Interfaces.Workers;
using Client.Interfaces.Workers.Services;
using Client.Models.RequestPayload;
using Client.Models.Validation;
using FluentValidation;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;
using Polly;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Client.Workers
{
    public class UltimoDocumentoWorker
        : WorkerBase<UltimaNotaNf, RetornoPadraoClient>
        , IUltimoDocumento
    {
        /// <summary>
        /// Validates the UltimaNotaNf payload wrapped in a ContextValidation.
        /// </summary>
        private readonly AbstractValidator<ContextValidation<UltimaNotaNf>> _payloadValidator;

        public UltimoDocumentoWorker(IUnitOfWork unitOfWork,
            IScoppedLoggerClient<UltimoDocumentoWorker> logger,
            IWorkerCommunicationServices communication,
            IWorkerCacheServices cache,
            IWorkerSecurityServices security,
            IWorkerDanfeServices danfe,
            IWorkerTributarioServices tributario,
            AbstractValidator<ContextValidation<UltimaNotaNf>> payloadValidator
            ) : base(unitOfWork, logger, communication, cache, security, danfe, tributario)
        {
            _payloadValidator = payloadValidator;

            // These names are stored in base-class fields; the worker name is lowercased, giving
            // "ultimodocumentoworker".
            _payloadName = nameof(UltimaNotaNf);
            _responseName = nameof(RetornoPadraoClient);
            _workerName = nameof(UltimoDocumentoWorker).ToLower();
        }

        /// <summary>
        /// Busca o documento que foi realizado por ultimo, com base nas consultas nos bancos
        /// AutorizacoesPendentes - NotaProcessoIncompleto - NotasSolicitadas
        /// </summary>
        /// <param name="context">Payload onde contem as informações</param>
        /// <returns>retorna o o maior valor dos documentos buscados</returns>
        private async Task<long> MaiorDocumentoInDataBaseClientAsync(IWorkerContext<UltimaNotaNf> context)
        {
            // The series is compared as a string in the first two repositories but converted with
            // int.Parse for the third, so a series that is not an integer throws a FormatException
            // there.
            string serie = context.Payload.Serie;
            int idEmit = context.IdEmit;

            var aut = await _unitOfWork.AutorizacoesPendentesRepository.SearchListAsync(f => f.Id_produto == context.Payload.IdProduto
                                                                          && f.Id_emit == idEmit
                                                                          && f.serie == serie);

            // DefaultIfEmpty(0) makes an empty result give 0 instead of making Max throw; each
            // stored numeroNota must parse as a long.
            var maxAut = aut.Select(f => long.Parse(f.numeroNota)).DefaultIfEmpty(0).Max();

            var proc = await _unitOfWork.NotaProcessoIncompletoRepository.SearchListAsync(f => f.id_produto == context.Payload.IdProduto
                                                                                               && f.id_emit == idEmit
                                                                                               && f.serie == serie);

            var maxProc = proc.Select(f => long.Parse(f.numeroNota)).DefaultIfEmpty(0).Max();

            // This repository is filtered by the payload's CNPJ rather than the emitter id.
            var sol = await _unitOfWork.NotasSolicitadasRepository.SearchListAsync(f => f.id_produto == context.Payload.IdProduto
                                                                                               && f.cnpj == context.Payload.Cnpj
                                                                                               && f.serie == int.Parse(serie));

            var maxSol = sol.Select(f => f.numeroNota).DefaultIfEmpty(0).Max();

            // Example: maxAut 120, maxProc 0 and maxSol 118 give 120.
            long[] values = [maxAut, maxProc, maxSol];

            return values.Max();
        }

        /// <summary>
        /// The standard return already has the response type, so it is passed through unchanged.
        /// </summary>
        protected override RetornoPadraoClient ConvertStandardReturnExceptionToTResponse(RetornoPadraoClient retornoPadraoClient)
        {
            return retornoPadraoClient;
        }

        /// <summary>
        /// Wraps the error message in an ErroNaoMapeado response carrying the emitter's UF code.
        /// </summary>
        protected override async Task<RetornoPadraoClient> FinishProcessExceptionAsync(IWorkerContext<UltimaNotaNf> context, string message) =>
            await Task.FromResult(GenerateRetornoPadraoHelper.DefaultResponse(CodigosErro.ErroNaoMapeado, context.UfCodeEmissor, message));

        /// <summary>
        /// Throws instead of returning, so the response is raised as a
        /// RetornoPadraoClientException.
        /// </summary>
        protected override void GenerateExceptionResponsePadrao(RetornoPadraoClient retornoPadraoClient)
        {
            throw new RetornoPadraoClientException(retornoPadraoClient);
        }

        protected override RetornoPadraoClient GenerateRetorno(CodigosErro codigosErro, UfCode? ufCodeEmissor, string descricao = "")
        {
            return GenerateRetornoPadraoHelper.DefaultResponse(codigosErro, ufCodeEmissor, descricao);
        }

        protected override async Task<bool> IndicatesHomologationEnvironmentAsync()
        {
            // Returns true on every call.
            return await Task.FromResult(true);
        }

        protected override async Task<RetornoPadraoClient> SendApiAsync(IWorkerContext<UltimaNotaNf> context, Stopwatch broadcastTime)
        {
            var largestDocumentInDataBaseClient = await MaiorDocumentoInDataBaseClientAsync(context);

            string pathApi = $"api/MIDWebApi/GetUltimaNota?IdProduto={context.Payload.IdProduto}&Cnpj={context.Payload.Cnpj}&Serie={context.Payload.Serie}";

            // The value 30 is passed to GetTimeOutDefault, and the emitter's data then resolves
            // the final timeout from that result.
            var baseTimeOut = GetTimeOutDefault(30);

            var resolvedTimeOutSeconds = context.DadosEmissor.GetTimeOutComunicacao(baseTimeOut);

            HttpClientData httpClientData = new() { Api = pathApi, FullUrl = context.BaseAdress, TimeOutSeconds = resolvedTimeOutSeconds };

            string response = await _httpClientEvo.GetAsync(httpClientData);

            // Communication time ends as soon as the response text arrives, before it is checked
            // or parsed.
            EndCommunicationTime(context, broadcastTime);

            // All is true for an empty string, so an empty response passes this check and then
            // fails in long.Parse.
            var responseIsValid = response.All(char.IsDigit);

            // Any non-digit character, such as a sign, space or quote, rejects the response; the
            // exception message includes the raw text.
            if (!responseIsValid)
            {
                throw new ArgumentNullException("Retorno da Api é invalido " + response);
            }

            // A digit string too long for a long throws an OverflowException.
            var maxDocumentConsutedInApi = long.Parse(response);

            string lastDocumentWorker;

            // On a tie the local value wins. Local 120 against API 118 returns "120"; local 100
            // against API 105 returns "105".
            if (largestDocumentInDataBaseClient >= maxDocumentConsutedInApi)
            {
                lastDocumentWorker = largestDocumentInDataBaseClient.ToString();
            }
            else
            {
                lastDocumentWorker = maxDocumentConsutedInApi.ToString();
            }

            var retorno = GenerateRetornoPadraoHelper.DefaultResponse(CodigosErro.Sucesso, context.UfCodeEmissor);

            retorno.UltimoDocumento = lastDocumentWorker;

            return retorno;
        }

        protected override async Task ValidatePayloadAsync(IWorkerContext<UltimaNotaNf> context)
        {
            // The payload is wrapped in a ContextValidation because the validator's type expects
            // that wrapper.
            var contextValidation = ContextValidation<UltimaNotaNf>.Create(context.Payload);

            var validation = await _payloadValidator.ValidateAsync(contextValidation);

            if (validation.IsValid)
            {
                return;
            }

            // Builds the error response from the failed validation result, and the next call
            // throws it.
            var retornoPadraoClient = CreateResponse(context, validation);

            GenerateExceptionResponsePadrao(retornoPadraoClient);
        }
    }
}
