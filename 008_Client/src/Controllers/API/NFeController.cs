/*
 * Exposes HTTP endpoints for outgoing invoices, such as signing, authorization, cancellation,
 * correction, events and queries. Each endpoint delegates to an Infrastructure.Services.NFe built
 * by this controller from the unit of work, a wrapped logger, a DANFE factory and an HTTP client.
 * Endpoints that take a retry flag call the service, then let Reenviar load any issuer the service
 * asked for, and on success they call themselves once with the flag set to false. All of those
 * endpoints except ConsultaCadastro then pass RecarregarCnpj to DefaultAdapter.UpdateIssuerData.
 * Endpoints without the flag call the service once and skip UpdateIssuerData.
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
using DanfeGenerator.Interfaces;
using Microsoft.AspNetCore.Mvc;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using MidaZa.Domain.Models.RequestPayload.Cancelamento;
using MidaZa.Domain.Models.RequestPayload.Consulta;
using MidaZa.Domain.Models.RequestPayload.Inutilizacao;

namespace Client.Controllers.API
{
    [ApiController]
    [Route("[controller]")]
    [ServiceFilter(typeof(WebApiFilters))]
    public class NFeController : ControllerBase
    {
        private readonly IAdapter _defaultAdapter;
        private readonly Infrastructure.Services.NFe _nfe;
        /// <summary>
        /// Shared with Reenviar. ConsultaCadastro, Envia_EFD_Reinf, GetChaves_Manifestacao and
        /// GetUltimaNota keep their answer in a local variable and return that local, not this
        /// field.
        /// </summary>
        private RetornoPadrao result;

        /// constructor

        public NFeController(
            IUnitOfWork unitOfWork,
            IAdapter defaultAdapter,
            ILogger<NFeController> logger,
            DanfeGenerator.Interfaces.IDanfeFactory danfeGeneratorFactory,
            IHttpClientEvo httpClientEvo)
        {
            _defaultAdapter = defaultAdapter;
            logger.InitializeContextId();
            var loggerDelegate = new LoggerDelegate(logger);

            // Each controller has its own service instance, so the CarregarNovoEmissor and
            // RecarregarCnpj values read below are the ones left by this controller's service
            // calls.
            _nfe = new Infrastructure.Services.NFe(unitOfWork, loggerDelegate, danfeGeneratorFactory, httpClientEvo);
        }

        /// <summary>
        /// Returns true only when retries are allowed, the service left a non-empty
        /// CarregarNovoEmissor and Carrega_EmissorAsync came back with a null or empty message.
        /// </summary>
        private async Task<bool> Reenviar(bool reenviarFaltaCnpj)
        {
            if (!reenviarFaltaCnpj)
                return false;

            if (string.IsNullOrEmpty(_nfe.CarregarNovoEmissor))
                return false;

            Erros msgErros = new();
            var carregarNovoEmissor = _nfe.CarregarNovoEmissor;
            // Cleared before the load, so this value is not acted on again, even when the load
            // fails.
            _nfe.CarregarNovoEmissor = "";

            string msgErro = await _defaultAdapter.Carrega_EmissorAsync(carregarNovoEmissor);

            if (string.IsNullOrEmpty(msgErro))
                return true;

            // A failed load puts its error in the field rather than in the return value; because
            // false stops the retry, callers that return result hand back this error.
            result = msgErros.RetornaErro(CodigosErro.SemEmissorParaEnviar, msgErro);

            return false;
        }

        /// Métodos

        [HttpPost]
        [Route("AssinarXML")]
        public async Task<RetornoPadrao> AssinarXML(DadosXml dadosXml, bool reenviarFaltaCnpj = true)
        {
            result = await _nfe.AssinarXMLAsync(dadosXml);

            if (await Reenviar(reenviarFaltaCnpj))
                result = await AssinarXML(dadosXml, false);

            DefaultAdapter.UpdateIssuerData(_nfe.RecarregarCnpj);
            return result;
        }

        [HttpPost]
        [Route("AtorInteressado")]
        public async Task<RetornoPadrao> AtorInteressado(DadosCancelamento dadosEvento, bool reenviarFaltaCnpj = true)
        {
            result = await _nfe.AtorInteressadoAsync(dadosEvento);

            if (await Reenviar(reenviarFaltaCnpj))
                result = await AtorInteressado(dadosEvento, false);

            DefaultAdapter.UpdateIssuerData(_nfe.RecarregarCnpj);
            return result;
        }

        [HttpPost]
        [Route("Autoriza")]
        public async Task<RetornoPadrao> Autoriza(DadosXml dadosXml, bool reenviarFaltaCnpj = true)
        {
            // The second argument is false here and true in AutorizaERecebeNFeEntrada; apart from
            // the route, this is the only difference between the two endpoints.
            result = await _nfe.AutorizaAsync(dadosXml, false);

            if (await Reenviar(reenviarFaltaCnpj))
                result = await Autoriza(dadosXml, false);

            DefaultAdapter.UpdateIssuerData(_nfe.RecarregarCnpj);
            return result;
        }

        [HttpPost]
        [Route("AutorizaDpec")]
        public async Task<RetornoPadrao> AutorizaDpec(long idContingencia)
        {
            // Takes no retry flag: runs once for the contingency id and returns the service result
            // unchanged, without UpdateIssuerData.
            return await _nfe.AutorizaDpecAsync(idContingencia);
        }

        [HttpPost]
        [Route("AutorizaERecebeNFeEntrada")]
        public async Task<RetornoPadrao> AutorizaERecebeNFeEntrada(DadosXml dadosXml, bool reenviarFaltaCnpj = true)
        {
            result = await _nfe.AutorizaAsync(dadosXml, true);

            if (await Reenviar(reenviarFaltaCnpj))
                result = await AutorizaERecebeNFeEntrada(dadosXml, false);

            DefaultAdapter.UpdateIssuerData(_nfe.RecarregarCnpj);
            return result;
        }

        [HttpPost]
        [Route("Cancela")]
        public async Task<RetornoPadrao> Cancela(DadosCancelamento dadosCancelamento, bool reenviarFaltaCnpj = true)
        {
            result = await _nfe.CancelaAsync(dadosCancelamento);
            
            if (await Reenviar(reenviarFaltaCnpj))
                result = await Cancela(dadosCancelamento, false);

            DefaultAdapter.UpdateIssuerData(_nfe.RecarregarCnpj);
            return result;
        }

        [HttpPost]
        [Route("CancelaConciliacaoFinanceira")]
        public async Task<RetornoPadrao> CancelaConciliacaoFinanceiraAsync(DadosConciliacaoFinanceira dadosConciliacao)
        {
            // Shares GeraEventoConciliacaoFinanceiraAsync with ConciliacaoFinanceiraAsync; only
            // the TipoConciliacaoFinanceira value differs, Cancelamento here and Conciliacao
            // there.
            return await _nfe.GeraEventoConciliacaoFinanceiraAsync(dadosConciliacao, TipoConciliacaoFinanceira.Cancelamento);
        }

        [HttpPost]
        [Route("CartaCorrecao")]
        public async Task<RetornoPadrao> CartaCorrecao(DadosCancelamento dadosEvento, bool reenviarFaltaCnpj = true)
        {
            result = await _nfe.CartaCorrecaoAsync(dadosEvento);

            if (await Reenviar(reenviarFaltaCnpj))
                result = await CartaCorrecao(dadosEvento, false);

            DefaultAdapter.UpdateIssuerData(_nfe.RecarregarCnpj);
            return result;
        }

        [HttpPost]
        [Route("ConciliacaoFinanceira")]
        public async Task<RetornoPadrao> ConciliacaoFinanceiraAsync(DadosConciliacaoFinanceira dadosConciliacao)
        {
            return await _nfe.GeraEventoConciliacaoFinanceiraAsync(dadosConciliacao, TipoConciliacaoFinanceira.Conciliacao);
        }

        [HttpPost]
        [Route("Consulta")]
        public async Task<RetornoPadrao> Consulta(DadosConsulta dadosConsulta, bool reenviarFaltaCnpj = true)
        {
            // This endpoint fixes the five boolean arguments, so callers cannot choose them.
            result = await _nfe.ConsultaAsync(dadosConsulta, true, false, true, true, false);

            if (await Reenviar(reenviarFaltaCnpj))
                result = await Consulta(dadosConsulta, false);

            DefaultAdapter.UpdateIssuerData(_nfe.RecarregarCnpj);
            return result;
        }
        
        [HttpPost]
        [Route("ConsultaCadastro")]
        public async Task<RetornoConsultaCadastral> ConsultaCadastro(DadosConsultaCadastral dadosConsulta, bool reenviarFaltaCnpj = true)
        {
            // Retries like the other endpoints but keeps its answer in oResult and never calls
            // UpdateIssuerData.
            var oResult = await _nfe.ConsultaCadastroAsync(dadosConsulta);

            if (await Reenviar(reenviarFaltaCnpj))
                oResult = await ConsultaCadastro(dadosConsulta, false);

            return oResult;
        }

        [HttpPost]
        [Route("ConsultaEventoEntrega")]
        public async Task<IEnumerable<DadosConsultaEventoInsucesso>> ConsultaEventoEntrega(DadosCancelamento eventoEntrega)
        {
            // This endpoint and GetByStatusAlteracao call the service once, with no issuer load
            // and no retry.
            return await _nfe.ConsultaEventoEntregaAsync(eventoEntrega);
        }

        [HttpPost]
        [Route("Envia_EFD_Reinf")]
        public async Task<List<RetornoEfdReinf>> Envia_EFD_Reinf(DadosEFdReinf dadosEDFReinf, bool reenviarFaltaCnpj = true)
        {
            // On retry, the whole list is replaced by the nested call's list; the two lists are
            // not merged.
            var retorno = await _nfe.Envia_EFD_ReinfAsync(dadosEDFReinf);

            if (await Reenviar(reenviarFaltaCnpj))
                retorno = await Envia_EFD_Reinf(dadosEDFReinf, false);

            DefaultAdapter.UpdateIssuerData(_nfe.RecarregarCnpj);
            return retorno;
        }

        [HttpPost]
        [Route("EventoEntrega")]
        public async Task<RetornoPadrao> EventoEntrega(DadosCancelamento eventoEntrega, bool reenviarFaltaCnpj = true)
        {
            result = await _nfe.EventoEntregaAsync(eventoEntrega);

            if (await Reenviar(reenviarFaltaCnpj))
                result = await EventoEntrega(eventoEntrega, false);

            DefaultAdapter.UpdateIssuerData(_nfe.RecarregarCnpj);
            return result;
        }

        [HttpPost]
        [Route("GetByStatusAlteracao")]
        public async Task<IEnumerable<NotaDetalheRetorno>> GetByStatusAlteracao(DadosConsulta dadosConsulta)
        {
            return await _nfe.GetByStatusAlteracaoAsync(dadosConsulta);

        }
        
        [HttpPost]
        [Route("GetChaves_Manifestacao")]
        public async Task<CabecalhoChavesDestinacao> GetChaves_Manifestacao(ConsultaDestinacao consultaDestinacao, bool reenviarFaltaCnpj = true)
        {
            var retorno = await _nfe.GetChaves_ManifestacaoAsync(consultaDestinacao);

            if (await Reenviar(reenviarFaltaCnpj))
                retorno = await GetChaves_Manifestacao(consultaDestinacao, false);

            DefaultAdapter.UpdateIssuerData(_nfe.RecarregarCnpj);
            return retorno;
        }

        /// <summary>
        /// Because this is an HTTP GET, CNPJ, serie and the retry flag are bound from the query
        /// string.
        /// </summary>
        [HttpGet]
        [Route("GetUltimaNota")]
        public async Task<RetornoPadrao> GetUltimaNota(string CNPJ, string serie, bool bReenviar_Falta_CNPJ = true)
        {
            var retorno = await _nfe.GetUltimaNotaAsync(CNPJ, serie);

            if (await Reenviar(bReenviar_Falta_CNPJ))
                retorno = await GetUltimaNota(CNPJ, serie, false);

            DefaultAdapter.UpdateIssuerData(_nfe.RecarregarCnpj);
            return retorno;
        }

        [HttpPost]
        [Route("Inutiliza")]
        public async Task<RetornoPadrao> Inutiliza(DadosInutilizacao dadosInutilizacao, bool reenviarFaltaCnpj = true)
        {
            // Follows the same pattern: one service call, at most one retry after a successful
            // issuer load, then UpdateIssuerData with the service's RecarregarCnpj.
            result = await _nfe.InutilizaAsync(dadosInutilizacao);

            if (await Reenviar(reenviarFaltaCnpj))
                result = await Inutiliza(dadosInutilizacao, false);

            DefaultAdapter.UpdateIssuerData(_nfe.RecarregarCnpj);
            return result;
        }
    }
}
