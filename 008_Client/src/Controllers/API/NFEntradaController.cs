/*
 * Exposes HTTP POST endpoints for incoming invoices, and each one hands its request body to an
 * Infrastructure.Services.NFEntrada instance built by this controller. Most endpoints call the
 * service and then ask Reenviar whether the service named an issuer to load. If the adapter loads
 * that issuer without error, the endpoint calls itself once more with the retry flag set to false,
 * so it repeats at most once. Reenviar and the endpoints share the result field, and that field is
 * how a failed load's error becomes the response. After each attempt, the service's RecarregarCnpj
 * is passed to the static DefaultAdapter.UpdateIssuerData.
 */
using Client.Common;
using Client.Common.External.Model;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Extensions;
using Client.Handler;
using Client.Infrastructure;
using Client.Infrastructure.Filters;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Services;
using Client.Interfaces;
using Microsoft.AspNetCore.Mvc;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using MidaZa.Domain.Models.RequestPayload.Cancelamento;

namespace Client.Controllers.API
{
    [ApiController]
    [Route("[controller]")]
    [ServiceFilter(typeof(WebApiFilters))]
    public class NFEntradaController : ControllerBase
    {
        private readonly IAdapter _defaultAdapter;
        private readonly Infrastructure.Services.NFEntrada _nFEntrada;
        /// <summary>
        /// Each endpoint writes this field, and Reenviar writes it when a load fails; endpoints
        /// return it after Reenviar, so a load error replaces the service answer.
        /// </summary>
        private RetornoPadrao result;

        /// constructor

        public NFEntradaController(
            IUnitOfWork unitOfWork,
            IAdapter defaultAdapter,
            ILogger<NFEntradaController> logger)
        {
            _defaultAdapter = defaultAdapter;
            // Runs on the logger before it is wrapped in LoggerDelegate and passed to the service.
            logger.InitializeContextId();
            var loggerDelegate = new LoggerDelegate(logger);

            _nFEntrada = new Infrastructure.Services.NFEntrada(unitOfWork, loggerDelegate);
        }

        /// <summary>
        /// Returns true only when retries are allowed, the service left a non-empty
        /// CarregarNovoEmissor and Carrega_EmissorAsync returned a null or empty message. A
        /// non-empty message becomes a SemEmissorParaEnviar error stored in result, and the method
        /// returns false.
        /// </summary>
        private async Task<bool> Reenviar(bool reenviarFaltaCnpj)
        {
            if (!reenviarFaltaCnpj)
                return false;

            if (string.IsNullOrEmpty(_nFEntrada.CarregarNovoEmissor))
                return false;

            Erros msgErros = new();
            var carregarNovoEmissor = _nFEntrada.CarregarNovoEmissor;
            // Cleared before the load, so a later check on this service instance does not act on
            // this value again, even if the load fails.
            _nFEntrada.CarregarNovoEmissor = "";

            string msgErro = await _defaultAdapter.Carrega_EmissorAsync(carregarNovoEmissor);

            if (string.IsNullOrEmpty(msgErro))
                return true;

            result = msgErros.RetornaErro(CodigosErro.SemEmissorParaEnviar, msgErro);

            return false;
        }

        /// Métodos

        [HttpPost]
        [Route("AlteraNFeEntradaStatusHubFiscal")]
        public async Task<DadosNfEntradaStatusHubFiscal> AlteraNFeEntradaStatusHubFiscal(DadosNfEntradaStatusHubFiscal dadosNfEntradaStatusHubFiscal)
        {
            // This local hides the result field; the endpoint does no issuer load and no retry.
            DadosNfEntradaStatusHubFiscal result = await _nFEntrada.AlteraNFeEntradaStatusHubFiscalAsync(dadosNfEntradaStatusHubFiscal);
            return result;
        }

        [HttpPost]
        [Route("AtorInteressado")]
        public async Task<RetornoPadrao> AtorInteressado(DadosCancelamento dadosEvento, bool bReenviar_Falta_CNPJ = true)
        {
            result = await _nFEntrada.AtorInteressadoAsync(dadosEvento);

            // The retry passes false, so the nested call runs the service again but can never
            // start another load; when a load fails, result already holds the SemEmissorParaEnviar
            // error.
            if (await Reenviar(bReenviar_Falta_CNPJ))
                result = await AtorInteressado(dadosEvento, false);

            // Also runs inside the nested call, so on the retry path UpdateIssuerData is called
            // twice, first by the inner call.
            DefaultAdapter.UpdateIssuerData(_nFEntrada.RecarregarCnpj);
            return result;
        }

        [HttpPost]
        [Route("ConsultaNFeEntradaLista")]
        public async Task<DadosNfEntradaRetorno> ConsultaNFeEntradaLista(DadosNfEntradaConsulta dadosNfEntradaConsulta)
        {
            DadosNfEntradaRetorno result = await _nFEntrada.ConsultaNFeEntradaListaAsync(dadosNfEntradaConsulta);
            return result;
        }

        [HttpPost]
        [Route("Manifesta")]
        public async Task<RetornoPadrao> Manifesta(DadosCancelamento dadosManifestacao, bool bReenviar_Falta_CNPJ = true)
        {
            result = await _nFEntrada.ManifestaAsync(dadosManifestacao);

            if (await Reenviar(bReenviar_Falta_CNPJ))
                result = await Manifesta(dadosManifestacao, false);

            DefaultAdapter.UpdateIssuerData(_nFEntrada.RecarregarCnpj);
            return result;
        }

        [HttpPost]
        [Route("ManifestaSemNFe")]
        public async Task<RetornoPadrao> ManifestaSemNFe(DadosCancelamento dadosManifestacao, bool bReenviar_Falta_CNPJ = true)
        {
            result = await _nFEntrada.ManifestaSemNFeAsync(dadosManifestacao);

            if (await Reenviar(bReenviar_Falta_CNPJ))
                result = await ManifestaSemNFe(dadosManifestacao, false);

            DefaultAdapter.UpdateIssuerData(_nFEntrada.RecarregarCnpj);
            return result;
        }

        [HttpPost]
        [Route("ManifestaXml")]
        public async Task<RetornoPadrao> ManifestaXml(DadosXml dadosXml, bool bReenviar_Falta_CNPJ = true)
        {
            result = await _nFEntrada.ManifestaXmlAsync(dadosXml);

            if (await Reenviar(bReenviar_Falta_CNPJ))
                result = await ManifestaXml(dadosXml, false);

            DefaultAdapter.UpdateIssuerData(_nFEntrada.RecarregarCnpj);
            return result;
        }

        [HttpPost]
        [Route("ManifestaXmlSemNFe")]
        public async Task<RetornoPadrao> ManifestaXmlSemNFe(DadosXml dadosXml, bool bReenviar_Falta_CNPJ = true)
        {
            result = await _nFEntrada.ManifestaXmlSemNFeAsync(dadosXml);

            if (await Reenviar(bReenviar_Falta_CNPJ))
                result = await ManifestaXmlSemNFe(dadosXml, false);

            DefaultAdapter.UpdateIssuerData(_nFEntrada.RecarregarCnpj);
            return result;
        }

        [HttpPost]
        [Route("RecebeNF")]
        public async Task<RetornoPadrao> RecebeNF(DadosXml dadosXML, bool bReenviar_Falta_CNPJ = true)
        {
            result = await _nFEntrada.RecebeNFAsync(dadosXML);

            if (await Reenviar(bReenviar_Falta_CNPJ))
                result = await RecebeNF(dadosXML, false);

            DefaultAdapter.UpdateIssuerData(_nFEntrada.RecarregarCnpj);
            return result;
        }
    }
}
