/*
 * Exposes HTTP POST endpoints for NFC-e emission: compressed authorization, contingency and
 * incomplete-process resending, financial reconciliation events, cancellation queries and storing
 * notes. Every endpoint that uses the NFCe service awaits its InitAsync before the operation call,
 * because the constructor only builds the instance from the unit of work, caller IP, logger, HTTP
 * client and DANFE factory. Authorization is handed to an injected worker instead of the NFCe
 * service. The screen variants (suffix Tela) wrap the base operations, catch exceptions and turn
 * them into an error RetornoPadrao, and the contingency one also writes a ComunicacoesHist row.
 */
using Client.VALNENEX;
using Client.VALNENEX.Model;
using Client.Common;
using Client.Common.External.Model;
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Handler;
using Client.Infrastructure;
using Client.Infrastructure.Filters;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Services;
using Client.Models.RequestPayload;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.RequestPayload.Agendamento;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using MidaZa.Domain.Models.RequestPayload.Consulta;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Threading.Tasks;
using Client.Helpers;
using DanfeGenerator.Interfaces;
using System;
using Client.Interfaces.Workers;
using MidaZa.Domain.Extensions;
using Client.Infrastructure.Services.Core;
using Client.Extensions;

namespace Client.Controllers.API
{
    /// <summary>
    /// Every action runs through the WebApiFilters service filter resolved from dependency
    /// injection; calls made into this class as plain method calls, rather than through routing, do
    /// not pass through it.
    /// </summary>
    [ApiController]
    [Route("[controller]")]
    [ServiceFilter(typeof(WebApiFilters))]
    public class NFCeController : ControllerBase
    {
        private readonly ILoggerAdapter _logger;
        private readonly Erros _msgErros;
        private readonly NFCe _nfce;
        private readonly IUnitOfWork _unitOfWork;

        /// <summary>
        /// Result slot written by several endpoints; ASP.NET Core creates a controller per request,
        /// so it only carries a value within one call, which is why GuardaNFCeIntegradorTelaAsync
        /// resets it to null first.
        /// </summary>
        private RetornoPadrao oRetorno;

        /// <summary>
        /// Reads the caller IP from the current request, so construction needs an active
        /// HttpContext; the NFCe service receives that IP, the wrapped logger, the HTTP client and
        /// the DANFE factory, but is not initialized here.
        /// </summary>
        public NFCeController(IUnitOfWork unitOfWork, IHttpContextAccessor httpContextAccessor, ILogger<NFCeController> logger, IDanfeFactory danfeGeneratorFactory, IHttpClientEvo httpClientEvo)
        {
            _unitOfWork = unitOfWork;
            _msgErros = new();
            var strEnderecoIP = HttpRequestHelper.GetIPAdress(httpContextAccessor.HttpContext.Request);

            // The context id is initialized on the raw logger before it is wrapped by
            // LoggerDelegate and handed to NFCe.
            logger.InitializeContextId();

            this._logger = new LoggerDelegate(logger);
            _nfce = new NFCe(_unitOfWork, strEnderecoIP, _logger, httpClientEvo, danfeGeneratorFactory);
        }



        /// <summary>
        /// Processa a autorização e retorna a nota
        /// </summary>
        [HttpPost]
        [Route("AutorizaCompactadox")]
        public async Task<RetornoPadraoClient> AutorizaCompactadoAsync(
            [ModelBinder(typeof(JsonBodyBinder<DadosNFCe>))] DadosNFCe dadosVendaCompactado,
            IAutorizacaoNfCe autorizacaoNfceWorker,
            IAutorizacaoCfe autorizacaoCfeWorker)
        {
            // Missing or blank JsonCompactado gives a null AutorizaNf, which is passed to the
            // worker as it is.
            var autorizaNf = UnpackPayload(dadosVendaCompactado?.JsonCompactado);
            var retorno = await autorizacaoNfceWorker.ExecuteAsync(autorizaNf);

            // A result whose cStat equals the code DefineCodStatus yields for
            // CodigosErro.Retorno99 is replaced by a fixed rejection with cStat 999; any other
            // result is returned unchanged, and a null result does not throw here.
            if (retorno?.cStat == GenerateRetornoPadraoHelper.DefineCodStatus(CodigosErro.Retorno99))
            {
                return new RetornoPadraoClient
                {
                    cStat = "999",
                    xMotivo = "Não é possível emitir CF-e. Data de início 01/01/2026."
                };
            }

            return retorno;
        }

        /// <summary>
        /// Envia o evento de contingência
        /// </summary>
        [HttpPost]
        [Route("AutorizaContingencia")]
        public async Task<RetornoPadrao> AutorizaContingenciaAsync(long idContingencia)
        {
            // InitAsync must complete before AutorizaContingenciaAsync; after the send, the
            // service's RecarregarCnpj value is passed to DefaultAdapter.UpdateIssuerData.
            await _nfce.InitAsync();
            oRetorno = await _nfce.AutorizaContingenciaAsync(idContingencia);
            DefaultAdapter.UpdateIssuerData(_nfce.RecarregarCnpj);

            return oRetorno;
        }

        /// <summary>
        /// Envia o evento de contingência SAT
        /// </summary>
        [HttpPost]
        [Route("AutorizaContingenciaSAT")]
        public async Task<RetornoPadrao> AutorizaContingenciaSATAsync(long idContingencia)
        {
            // Always answers with the fixed 999 rejection; no NFCe call is made for this route.
            return new RetornoPadrao
            {
                cStat = "999",
                xMotivo = "Não é possível emitir CF-e. Data de início 01/01/2026."
            };
        }

        /// <summary>
        /// Envia o evento de contingência SAT
        /// </summary>
        [HttpPost]
        [Route("AutorizaContingenciaSATTela")]
        public async Task<RetornoPadrao> AutorizaContingenciaSATTelaAsync(long idContingencia)
        {
            // Same fixed 999 rejection as AutorizaContingenciaSATAsync, with no service call.
            return new RetornoPadrao
            {
                cStat = "999",
                xMotivo = "Não é possível emitir CF-e. Data de início 01/01/2026."
            };
        }

        /// <summary>
        /// Envia o evento de contingência
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [Route("AutorizaContingenciaTela")]
        public async Task<RetornoPadrao> AutorizaContingenciaTelaAsync(long idContingencia)
        {
            // The history row starts with the request time and a note count of 1; sucesso,
            // dataRetorno and erro are filled in after the call.
            var hist = new ComunicacoesHist
            {
                tipoComunicacao = "Contingência NFC-e",
                data = DateTime.Now,
                qtdeNotas = 1
            };

            try
            {
                // Goes through this controller's own AutorizaContingenciaAsync, so initialization
                // and the issuer data update happen exactly as there.
                oRetorno = await AutorizaContingenciaAsync(idContingencia);

                hist.sucesso = 1;
                // SaveCommunicationHistoryAsync logs and swallows its own failures, so a failed
                // save never changes the returned result.
                await SaveCommunicationHistoryAsync(hist, null);
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Erro inesperado", nameof(AutorizaContingenciaTelaAsync));

                hist.sucesso = 0;
                await SaveCommunicationHistoryAsync(hist, ex.Message);

                // Any exception becomes a Retorno5 error with a fixed message; the exception text
                // only reaches the log and the history row.
                oRetorno = _msgErros.RetornaErro(CodigosErro.Retorno5, "Falha na integração");
            }

            return oRetorno;
        }

        /// <summary>
        /// Envia o evento de processo de emissão incompleto
        /// </summary>
        [HttpPost]
        [Route("AutorizaProcessoIncompleto")]
        public async Task<RetornoPadrao> AutorizaProcessoIncompletoAsync(long idNota)
        {
            await _nfce.InitAsync();
            oRetorno = await _nfce.AutorizaProcessoIncompletoAsync(idNota);
            return oRetorno;
        }

        /// <summary>
        /// Same flow as ConciliacaoFinanceiraAsync, with TipoConciliacaoFinanceira.Cancelamento in
        /// place of Geracao.
        /// </summary>
        [HttpPost]
        [Route("CancelaConciliacaoFinanceira")]
        public async Task<RetornoPadrao> CancelaConciliacaoFinanceiraAsync(DadosConciliacaoFinanceira dadosConciliacao)
        {
            await _nfce.InitAsync();
            var retorno = await _nfce.GeraEventoConciliacaoFinanceiraAsync(dadosConciliacao, TipoConciliacaoFinanceira.Cancelamento);
            return retorno;
        }

        [HttpPost]
        [Route("ConciliacaoFinanceira")]
        public async Task<RetornoPadrao> ConciliacaoFinanceiraAsync(DadosConciliacaoFinanceira dadosConciliacao)
        {
            await _nfce.InitAsync();
            var retorno = await _nfce.GeraEventoConciliacaoFinanceiraAsync(dadosConciliacao, TipoConciliacaoFinanceira.Geracao);
            return retorno;
        }

        /// <summary>
        /// The body is bound through JsonBodyBinder, and the result comes straight from
        /// ConsultaNFCeCanceladaAsync after initialization.
        /// </summary>
        [HttpPost]
        [Route("ConsultaMotivo")]
        public async Task<DadosAgendamentoCancelamento> ConsultaMotivoAsync([ModelBinder(typeof(JsonBodyBinder<DadosConsulta>))] DadosConsulta dadosConsulta)
        {
            await _nfce.InitAsync();
            var retorno = await _nfce.ConsultaNFCeCanceladaAsync(dadosConsulta);
            return retorno;
        }

        [HttpPost]
        [Route("GetByStatusAlteracao")]
        public async Task<IEnumerable<NotaDetalheRetorno>> GetByStatusAlteracaoAsync(
            [ModelBinder(typeof(JsonBodyBinder<DadosConsulta>))] DadosConsulta dadosConsulta)
        {
            try
            {
                // The CNPJ check runs before InitAsync, so a blank CNPJ fails without initializing
                // the service; a null dadosConsulta also throws here, and both cases are logged
                // and rethrown rather than converted to a RetornoPadrao.
                if (string.IsNullOrWhiteSpace(dadosConsulta.Cnpj))
                    throw new ArgumentException("É necessário informar o CNPJ.");

                await _nfce.InitAsync();
                return await _nfce.GetByStatusAlteracaoAsync(dadosConsulta);
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Erro inesperado", nameof(GetByStatusAlteracaoAsync));
                throw;
            }
        }

        /// <summary>
        /// Guarda nota sem autorizacao
        /// </summary>
        [HttpPost]
        [Route("GuardaNFCe")]
        public async Task<RetornoPadrao> GuardaNFCeAsync(GuardaXml guardaXML)
        {
            await _nfce.InitAsync();
            oRetorno = await _nfce.GuardaNFCeAsync(guardaXML);
            return oRetorno;
        }

        /// <summary>
        /// Guarda a nota no banco para o integrador
        /// </summary>
        [HttpPost]
        [Route("GuardaNFCeIntegradorTela")]
        public async Task<RetornoPadrao> GuardaNFCeIntegradorTelaAsync(long idNota)
        {
            oRetorno = null;

            try
            {
                // The note is loaded by id_nota before InitAsync, so an unknown id fails fast with
                // an ArgumentException that lands in the catch below.
                var nota = await _unitOfWork.RetornoAutorizacoesRepository
                    .FirstOrDefaultAsync(o => o.id_nota == idNota);

                if (nota is null)
                    throw new ArgumentException($"Não foi encontrada a nota {idNota}");

                await _nfce.InitAsync();
                oRetorno = await _nfce.GuardaNFCeIntegradorAsync(nota);
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Erro inesperado", nameof(GuardaNFCeIntegradorTelaAsync));
                // The error keeps the Retorno5 code, but xMotivo is overwritten with the exception
                // message, e.g. "Não foi encontrada a nota 42" for idNota 42.
                oRetorno = _msgErros.RetornaErro(CodigosErro.Retorno5);
                oRetorno.xMotivo = ex.Message;
            }

            return oRetorno;
        }

        /// <summary>
        /// Deserializa o payload no formato Base64 String para um objeto AutorizaNf
        /// </summary>
        private static AutorizaNf UnpackPayload(string dadosNfce)
        {
            // Null, empty or whitespace input returns null instead of throwing.
            if (string.IsNullOrWhiteSpace(dadosNfce))
                return null;

            // The string is decoded with DecodeToZIP, and the result is deserialized as JSON into
            // AutorizaNf.
            var dados = dadosNfce.DecodeToZIP();
            return JsonSerializerHelper.Deserialize<AutorizaNf>(dados);
        }

        /// <summary>
        /// Salva o histórico da comunicação no banco de dados
        /// </summary>
        private async Task SaveCommunicationHistoryAsync(ComunicacoesHist hist, string message)
        {
            try
            {
                // dataRetorno is stamped at save time, so it marks the end of the call; erro is
                // only set for a non-blank message, so successful rows keep it empty.
                hist.dataRetorno = DateTime.Now;
                if (!string.IsNullOrWhiteSpace(message))
                    hist.erro = message;

                await _unitOfWork.ComunicacoesHistRepository.SalvarAsync(hist);
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Erro inesperado", nameof(SaveCommunicationHistoryAsync));
            }
        }
    }
}
