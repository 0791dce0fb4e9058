/*
 * Exposes NFC-e endpoints whose bodies arrive encrypted: each reads an EntradaCriptografada,
 * decrypts it with Criptografia over the unit of work, deserializes the JSON into the matching
 * request type and hands it to an injected worker, the NFCe service or an internally built
 * NFCeController. Most encrypted-body endpoints catch errors and answer with RetornoPadraoM9999,
 * while the contingency endpoints log and rethrow, wrapping the exception in ArgumentException.
 * Contingency sends first check that the SAT library is initialized. The screen variants store one
 * ComunicacoesHist row per attempt.
 */
using Client.VALNENEX;
using Client.Common.External.Model;
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Handler;
using Client.Infrastructure;
using Client.Infrastructure.Filters;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Security;
using Client.Infrastructure.Services;
using Client.Models;
using Client.Models.RequestPayload;
using DanfeGenerator.Interfaces;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.RequestPayload.Agendamento;
using MidaZa.Domain.Models.RequestPayload.Consulta;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Client.Helpers;
using Client.Interfaces.Workers;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using Client.Infrastructure.Services.Core;
using Client.Extensions;

namespace Client.Controllers.API
{
    [ApiController]
    [Route("[controller]")]
    public class NFCeCriptoController : ControllerBase
    {
        private readonly ILoggerAdapter _logger;
        private readonly NFCe _nfce;
        /// <summary>
        /// Built by hand rather than resolved through routing, so its filter and model binders do
        /// not run for forwarded calls; it keeps its own NFCe service and logger wrapper.
        /// </summary>
        private readonly NFCeController _nfceController;
        private readonly IUnitOfWork _unitOfWork;

        /// <summary>
        /// Both this controller and the nested NFCeController read the caller IP from the current
        /// HttpContext, and they share the logger typed for NFCeController.
        /// </summary>
        public NFCeCriptoController(IUnitOfWork unitOfWork, IHttpContextAccessor httpContextAccessor, ILogger<NFCeController> logger, IDanfeFactory danfeGeneratorFactory, IHttpClientEvo httpClientEvo)
        {
            _unitOfWork = unitOfWork;
            _nfceController = new NFCeController(_unitOfWork, httpContextAccessor, logger, danfeGeneratorFactory, httpClientEvo);

            logger.InitializeContextId();

            this._logger = new LoggerDelegate(logger);
            var strEnderecoIP = HttpRequestHelper.GetIPAdress(httpContextAccessor.HttpContext.Request);
            // This controller's NFCe service gets a null DANFE factory, unlike the nested
            // controller's instance.
            _nfce = new NFCe(_unitOfWork, strEnderecoIP, _logger, httpClientEvo, null);
        }

        /// <summary>
        /// Processa a autorização e retorna a nota
        /// </summary>
        [HttpPost]
        [Route("Autoriza")]
        public async Task<RetornoPadrao> AutorizaAsync(
            EntradaCriptografada entradaCriptografada,
            IAutorizacaoNfCe autorizacaoNfceWorker)
        {
            try
            {
                // The encrypted input is logged as received, before decryption.
                _logger.LogAsInformation(nameof(EntradaCriptografada), entradaCriptografada, memberName: nameof(AutorizaAsync));
                // Decryption failures arrive as ArgumentException from
                // RetornaConteudoDescriptografado and are turned into a RetornoPadraoM9999
                // response below.
                var dados = await RetornaConteudoDescriptografado(entradaCriptografada);
                var autorizaNf = JsonSerializerHelper.Deserialize<AutorizaNf>(dados);

                return await autorizacaoNfceWorker.ExecuteAsync(autorizaNf);
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Erro inesperado", nameof(AutorizaAsync));
                return UtilCommon.RetornoPadraoM9999(ex);
            }
        }

        /// <summary>
        /// Processa a autorização e retorna a nota
        /// </summary>
        [HttpPost]
        [Route("AutorizaCompactado")]
        public async Task<RetornoPadrao> AutorizaCompactado(
            EntradaCriptografada entradaCriptografada,
            IAutorizacaoNfCe autorizacaoNfceWorker)
        {
            try
            {
                _logger.LogAsInformation(nameof(EntradaCriptografada), entradaCriptografada, memberName: nameof(AutorizaCompactado));
                var dados = await RetornaConteudoDescriptografado(entradaCriptografada);

                // The decrypted text is a DadosNFCe whose JsonCompactado holds the packed payload;
                // the nested controller unpacks it and applies its 999 mapping, and null is passed
                // for the CF-e worker.
                var objeto = JsonSerializerHelper.Deserialize<DadosNFCe>(dados);

                return await _nfceController.AutorizaCompactadoAsync(objeto, autorizacaoNfceWorker, null);
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Erro inesperado", nameof(AutorizaCompactado));
                return UtilCommon.RetornoPadraoM9999(ex);
            }
        }

        /// <summary>
        /// Envia o evento de contingência
        /// </summary>
        [HttpPost]
        [Route("AutorizaContingencia")]
        public async Task<RetornoPadrao> AutorizaContingencia(long idContingencia)
        {
            // Sat is created and its library loaded outside the try, so failures there propagate
            // as thrown, without the ArgumentException wrapping.
            var sat = new Sat(_unitOfWork, _logger, "Consulta_Protocolo", string.Empty);
            await sat.Carrega_DLLAsync("Consulta_Protocolo", string.Empty);

            // When the SAT is not initialized, no contingency is sent and the returned
            // retornoNaoInicializado becomes the response.
            var (isInitialized, retornoNaoInicializado) = sat.CheckIfIsInitialized();

            try
            {
                if (isInitialized)
                {
                    await _nfce.InitAsync();
                    RetornoPadrao retorno = await _nfce.AutorizaContingenciaAsync(idContingencia);
                    DefaultAdapter.UpdateIssuerData(_nfce.RecarregarCnpj);

                    return retorno;
                }
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Erro inesperado", nameof(AutorizaContingencia));
                // The full exception text, stack trace included, becomes the message of a new
                // ArgumentException.
                throw new ArgumentException(ex.ToString());
            }

            return retornoNaoInicializado;
        }

        /// <summary>
        /// Envia o evento de contingência SAT
        /// </summary>
        [HttpPost]
        [Route("AutorizaContingenciaSAT")]
        public async Task<RetornoPadrao> AutorizaContingenciaSAT(long idContingencia)
        {
            try
            {
                await _nfce.InitAsync();
                // Unlike the SAT route in NFCeController, this one does call the NFCe service.
                RetornoPadrao retorno = await _nfce.AutorizaContingenciaSATAsync(idContingencia);
                DefaultAdapter.UpdateIssuerData(_nfce.RecarregarCnpj);
                // The result is logged only after the issuer data update has succeeded.
                _logger.LogAsInformation(nameof(retorno), retorno, memberName: nameof(AutorizaContingenciaSAT));
                return retorno;
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Erro inesperado", nameof(AutorizaContingenciaSAT));
                throw new ArgumentException(ex.ToString());
            }
        }

        /// <summary>
        /// Envia o evento de contingência
        /// </summary>
        [HttpPost]
        [Route("AutorizaContingenciaSATTela")]
        public async Task<RetornoPadrao> AutorizaContingenciaSATTela(long idContingencia)
        {
            // The history row is typed as a CFe SAT contingency with one note, timed at request
            // start.
            var hist = new ComunicacoesHist
            {
                tipoComunicacao = "Contingência CFe SAT",
                data = DateTime.Now,
                qtdeNotas = 1
            };

            RetornoPadrao ret;
            try
            {
                // AutorizaContingenciaSAT already wraps its errors in ArgumentException, so the
                // rethrow below wraps them a second time.
                ret = await AutorizaContingenciaSAT(idContingencia);
                hist.dataRetorno = DateTime.Now;
                hist.sucesso = 1;
                // sucesso is 1 whenever the call returns, whatever cStat the result carries.
                await _unitOfWork.ComunicacoesHistRepository.SalvarAsync(hist);
            }
            catch (Exception ex)
            {
                hist.dataRetorno = DateTime.Now;
                hist.sucesso = 0;
                hist.erro = ex.Message;
                // This save in the catch is not guarded, so if it throws, that exception
                // propagates instead of the wrapped original.
                await _unitOfWork.ComunicacoesHistRepository.SalvarAsync(hist);

                _logger.LogAsError(ex, "Erro inesperado", nameof(AutorizaContingenciaSATTela));
                throw new ArgumentException(ex.ToString());
            }

            return ret;
        }

        /// <summary>
        /// Envia o evento de contingência
        /// </summary>
        [HttpPost]
        [Route("AutorizaContingenciaTela")]
        public async Task<RetornoPadrao> AutorizaContingenciaTela(long idContingencia)
        {
            var hist = new ComunicacoesHist
            {
                tipoComunicacao = "Contingência NFC-e",
                data = DateTime.Now,
                qtdeNotas = 1
            };

            RetornoPadrao ret;
            try
            {
                // AutorizaContingencia can return the SAT not-initialized result without throwing,
                // and that path is also stored with sucesso 1.
                ret = await AutorizaContingencia(idContingencia);
                hist.dataRetorno = DateTime.Now;
                hist.sucesso = 1;
                await _unitOfWork.ComunicacoesHistRepository.SalvarAsync(hist);
            }
            catch (Exception ex)
            {
                hist.dataRetorno = DateTime.Now;
                hist.sucesso = 0;
                hist.erro = ex.Message;
                await _unitOfWork.ComunicacoesHistRepository.SalvarAsync(hist);

                _logger.LogAsError(ex, "Erro inesperado", nameof(AutorizaContingenciaTela));
                throw new ArgumentException(ex.ToString());
            }

            return ret;
        }

        /// <summary>
        /// Envia o evento de processo de emissão incompleto
        /// </summary>
        [HttpPost]
        [Route("AutorizaProcessoIncompleto")]
        public async Task<RetornoPadrao> AutorizaProcessoIncompleto(long idNota)
        {
            try
            {
                // Unlike NFCeController's version, this one also updates issuer data and logs the
                // result, and it rethrows errors unchanged.
                await _nfce.InitAsync();
                var retorno = await _nfce.AutorizaProcessoIncompletoAsync(idNota);
                DefaultAdapter.UpdateIssuerData(_nfce.RecarregarCnpj);

                _logger.LogAsInformation(nameof(retorno), retorno, memberName: nameof(AutorizaProcessoIncompleto));

                return retorno;
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Erro inesperado", nameof(AutorizaProcessoIncompleto));
                throw;
            }
        }

        /// <summary>
        /// The decrypted text is deserialized into CancelaNf and passed to the cancellation worker;
        /// any failure becomes a RetornoPadraoM9999 response.
        /// </summary>
        [HttpPost]
        [Route("Cancela")]
        public async Task<RetornoPadrao> CancelaAsync(
            EntradaCriptografada entradaCriptografada, 
            ICancelamentoNfce cancelamentoNfceWorker)
        {
            try
            {
                _logger.LogAsInformation(nameof(EntradaCriptografada), entradaCriptografada, memberName: nameof(CancelaAsync));
                var dados = await RetornaConteudoDescriptografado(entradaCriptografada);
                var cancelaNf = JsonSerializerHelper.Deserialize<CancelaNf>(dados);

                return await cancelamentoNfceWorker.ExecuteAsync(cancelaNf);
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Erro inesperado", nameof(CancelaAsync));
                return UtilCommon.RetornoPadraoM9999(ex);
            }
        }

        /// <summary>
        /// Same decrypt, deserialize and delegate flow, with ConsultaNf and the query worker.
        /// </summary>
        [HttpPost]
        [Route("Consulta")]
        public async Task<RetornoPadrao> ConsultaAsync(
            EntradaCriptografada entradaCriptografada,
            IConsultaNfce consultaNfceWorker)
        {
            try
            {
                _logger.LogAsInformation(nameof(EntradaCriptografada), entradaCriptografada, memberName: nameof(ConsultaAsync));
                var dados = await RetornaConteudoDescriptografado(entradaCriptografada);
                var consultaNf = JsonSerializerHelper.Deserialize<ConsultaNf>(dados);

                return await consultaNfceWorker.ExecuteAsync(consultaNf);
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Erro inesperado", nameof(ConsultaAsync));
                return UtilCommon.RetornoPadraoM9999(ex);
            }
        }

        [HttpPost]
        [Route("ConsultaMotivo")]
        public async Task<DadosAgendamentoCancelamento> ConsultaMotivo(EntradaCriptografada entradaCriptografada)
        {
            try
            {
                _logger.LogAsInformation(nameof(EntradaCriptografada), entradaCriptografada, memberName: nameof(ConsultaMotivo));
                var dados = await RetornaConteudoDescriptografado(entradaCriptografada);
                var objeto = JsonSerializerHelper.Deserialize<DadosConsulta>(dados);

                // This initializes this controller's NFCe service; ConsultaMotivoAsync on the
                // nested controller initializes its own instance as well.
                await _nfce.InitAsync();
                return await _nfceController.ConsultaMotivoAsync(objeto);
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Erro inesperado", nameof(ConsultaMotivo));
                // Errors return null instead of an error object, because the response type is
                // DadosAgendamentoCancelamento.
                return null;
            }
        }

        /// <summary>
        /// Criptografa texto simétrico
        /// </summary>
        /// <param name="entradaCriptografada">Texto a ser criptografado.</param>
        [HttpPost]
        [Route("Criptografa")]
        public async Task<string> Criptografa(EntradaCriptografada entradaCriptografada)
        {
            // Returns the ciphertext of entradaCriptografada.Texto, produced with the Indice from
            // the same input, as the response body.
            var texto = await RetornaConteudoCriptografado(entradaCriptografada);
            return texto;
        }

        /// <summary>
        /// Descriptografa texto simétrico
        /// </summary>
        /// <param name="entradaCriptografada">Texto a ser descriptografado.</param>
        [HttpPost]
        [Route("Decriptografa")]
        public async Task<string> Decriptografa(EntradaCriptografada entradaCriptografada)
        {
            // Returns the decrypted plaintext directly; failures propagate as the
            // ArgumentException thrown by the helper.
            var texto = await RetornaConteudoDescriptografado(entradaCriptografada);
            return texto;
        }

        [HttpPost]
        [Route("GetByStatusAlteracao")]
        public async Task<IEnumerable<NotaDetalheRetorno>> GetByStatusAlteracao(
            DadosConsulta dadosConsulta)
        {
            // Same CNPJ check as in NFCeController, but the body is bound normally and errors are
            // neither logged nor converted here.
            if (string.IsNullOrWhiteSpace(dadosConsulta.Cnpj))
                throw new ArgumentException("É necessário informar o CNPJ.");

            await _nfce.InitAsync();
            return await _nfce.GetByStatusAlteracaoAsync(dadosConsulta);
        }

        /// <summary>
        /// Retorna a última nota emitida.
        /// </summary>
        [HttpGet]
        [Route("GetUltimaNota")]
        public async Task<RetornoPadrao> GetUltimaNotaAsync(
            [FromQuery] UltimaNotaNf ultimaNotaNfce,
            IUltimoDocumento ultimoDocumentoWorker)
        {
            // Tags the query as NFCe before the worker runs; a null query skips tagging and
            // reaches the worker as null.
            ultimaNotaNfce?.SetIdProduto(TipoProduto.NFCe);
            return await ultimoDocumentoWorker.ExecuteAsync(ultimaNotaNfce);
        }

        /// <summary>
        /// Inutiliza nota
        /// </summary>
        [HttpPost]
        [Route("Inutiliza")]
        public async Task<RetornoPadrao> InutilizaAsync(
            EntradaCriptografada entradaCriptografada, 
            IInutilizaNfce inutiizacaoNfceWorker)
        {
            try
            {
                // Same decrypt, deserialize and delegate flow, with InutilizaNf and the voiding
                // worker.
                _logger.LogAsInformation(nameof(EntradaCriptografada), entradaCriptografada, memberName: nameof(InutilizaAsync));
                var dados = await RetornaConteudoDescriptografado(entradaCriptografada);
                var inutilizaNf = JsonSerializerHelper.Deserialize<InutilizaNf>(dados);

                return await inutiizacaoNfceWorker.ExecuteAsync(inutilizaNf);
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Erro inesperado", nameof(InutilizaAsync));
                return UtilCommon.RetornoPadraoM9999(ex);
            }
        }

        private async Task<string> RetornaConteudoCriptografado(EntradaCriptografada entradaCriptografada)
        {
            try
            {
                // A new Criptografia is built per call over the unit of work; Texto and Indice
                // come from the request, and the third argument is always true, in both
                // directions.
                var encryptedText = await new Criptografia(_unitOfWork)
                                        .EncryptAsync(entradaCriptografada.Texto, entradaCriptografada.Indice, true);

                return encryptedText;
            }
            catch (Exception ex)
            {
                // The original exception survives only as text appended after the fixed message,
                // so its type is lost to callers.
                throw new ArgumentException("Não foi possível criptografar o conteúdo da mensagem! \n" + ex.ToString());
            }
        }

        private async Task<string> RetornaConteudoDescriptografado(EntradaCriptografada entradaCriptografada)
        {
            try
            {
                var decryptedText = await new Criptografia(_unitOfWork)
                                        .DecryptAsync(entradaCriptografada.Texto, entradaCriptografada.Indice, true);

                return decryptedText;
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Não foi possível descriptografar o conteúdo da mensagem! \n" + ex.ToString());
            }
        }
    }
}
