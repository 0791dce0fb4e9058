/*
 * Exposes four POST endpoints for the SAT CF-e flow: building authorization XML, building
 * cancellation XML, and validating the SAT's authorization and cancellation results. Every action
 * returns the same refusal with cStat "999" and a fixed message, whatever the payload. No worker
 * is called, and no state is shared between the actions.
 */
using Client.Common.Models;
using Client.Common.Models.CFe;
using Client.Infrastructure;
using Client.Interfaces.Workers;
using Client.Models;
using Client.Models.RequestPayload;
using Microsoft.AspNetCore.Mvc;

namespace Client.Controllers.API
{
    [ApiController]
    [Route("[controller]")]
    public class CFeController : ControllerBase
    {
        /// <summary>
        /// Only this action binds its body through JsonBodyBinder&lt;AutorizaNf&gt;; the other
        /// actions rely on the default ApiController binding.
        /// </summary>
        [HttpPost]
        [Route("GeraXmlSat")]
        public async Task<EnvioSat> GeraXmlSatAsync(
            [ModelBinder(BinderType = typeof(JsonBodyBinder<AutorizaNf>))] AutorizaNf dadosVenda,
            IGeraXmlCfeAutorizacao geraXmlCfeAutorizacao)
        {
            // Always responds with the constant status "999" instead of building the XML.
            return new EnvioSat { cStat = "999", xMotivo = "Não é possível emitir CF-e. Data de início 01/01/2026." };
        }

        [HttpPost]
        [Route("GeraXMLSatCancelamento")]
        public async Task<EnvioSat> GeraXMLSatCancelamentoAsync(
            CancelaNf dadosCancelamento,
            IGeraXmlCfeCancelamento geraXmlCfeCancelamento)
        {
            return new EnvioSat { cStat = "999", xMotivo = "Não é possível emitir CF-e. Data de início 01/01/2026." };
        }

        [HttpPost]
        [Route("ValidaRetornoSat")]
        public async Task<RetornoPadraoClient> ValidaRetornoSatAsync(
            RetornoSatIntegracao retornoSat,
            ITrataRetornoCfeAutorizacao trataRetornoCfeAutorizacaoWorker)
        {
            // Validation endpoints return RetornoPadraoClient rather than EnvioSat, but carry the
            // same fixed cStat and message.
            return new RetornoPadraoClient { cStat = "999", xMotivo = "Não é possível emitir CF-e. Data de início 01/01/2026." };
        }

        [HttpPost]
        [Route("ValidaRetornoSatCancelamento")]
        public async Task<RetornoPadraoClient> ValidaRetornoSatCancelamentoAsync(
            RetornoSatIntegracao retornoSat,
            ITrataRetornoCfeCancelamento trataRetornoCfeCancelamentoWorker)
        {
            return new RetornoPadraoClient { cStat = "999", xMotivo = "Não é possível emitir CF-e. Data de início 01/01/2026." };
        }
    }
}
