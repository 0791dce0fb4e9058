/*
 * Exposes NFC-e endpoints for authorising, cancelling, querying, generating XML, fetching the last
 * note and voiding, each delegating to a worker passed in as an action parameter. Autoriza,
 * Cancela and Consulta share one rule: a worker result with the XML049 status is replaced by a
 * fixed response with code 999, and every other result passes through. AutorizaCompactado unpacks
 * a zipped JSON payload and then follows the Autoriza path.
 */
using Client.Common.External.Model;
using Client.Common.Helpers;
using Client.Common.Models;
using Client.Infrastructure;
using Client.Interfaces.Workers;
using Client.Models;
using Client.Models.RequestPayload;
using Microsoft.AspNetCore.Mvc;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.RequestPayload;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using System.Threading.Tasks;

namespace Client.Controllers.API
{
    [ApiController]
    [Route("NFCe")]
    public class NewNfceController : ControllerBase
    {
        [HttpPost("Autoriza")]
        public async Task<RetornoPadrao> AutorizaAsync([ModelBinder(BinderType = typeof(JsonBodyBinder<AutorizaNf>))]
            AutorizaNf autorizaNfce, IAutorizacaoNfCe autorizacaoNfceWorker, IAutorizacaoCfe autorizacaoCfeWorker)
        {
            RetornoPadraoClient result;

            result = await autorizacaoNfceWorker.ExecuteAsync(autorizaNfce);

            // A null worker result gives a null cStat, which never equals the XML049 code, so null
            // is returned as is. Only an exact XML049 match reaches the replacement below.
            if (result?.cStat != GenerateRetornoPadraoHelper.DefineCodStatus(CodigosErro.XML049_DataHoraInvalida))
            {
                return result;
            }

            // The 999 response comes from this controller, not from a worker, and tells callers
            // that CF-e cannot be issued yet.
            return new RetornoPadrao
            {
                cStat = "999",
                xMotivo = "Não é possível emitir CF-e. Data de início 01/01/2026."
            };
        }

        [HttpPost("AutorizaCompactado")]
        public async Task<RetornoPadrao> AutorizaCompactadoAsync([ModelBinder(BinderType = typeof(JsonBodyBinder<AutorizaNf>))]
         AutorizaNf dadosVendaCompactado, IAutorizacaoNfCe autorizacaoNfceWorker, IAutorizacaoCfe autorizacaoCfeWorker)
        {
            // A missing or blank compacted payload becomes a null AutorizaNf, which is still
            // passed on to AutorizaAsync.
            var dadosNfceDescompactado = UnpackPayload(dadosVendaCompactado?.JsonCompactado);
            var retorno = await AutorizaAsync(dadosNfceDescompactado, autorizacaoNfceWorker, autorizacaoCfeWorker);
            return retorno;
        }

        /// <summary>
        /// Autorização de NFe/NFCe com Xml
        /// </summary>
        /// <returns>retorno de autorização de nfce</returns>
        [HttpPost("AutorizaXml")]
        public async Task<RetornoPadrao> AutorizaXmlAsync([ModelBinder(BinderType = typeof(JsonBodyBinder<AutorizaXml>))]AutorizaXml autorizaXml, IAutorizacaoXml autorizacaoXmlWorker)
        {
            var result = await autorizacaoXmlWorker.ExecuteAsync(autorizaXml);

            return result;
        }

        /// <summary>
        /// Cancelamento de NFC-e
        /// </summary>
        /// <returns>retorno de cancelamento de nfce</returns>
        [HttpPost("Cancela")]
        public async Task<RetornoPadrao> CancelaAsync([ModelBinder(BinderType = typeof(JsonBodyBinder<CancelaNf>))]CancelaNf cancelaNfce, ICancelamentoNfce cancelamentoNfceWorker, ICancelamentoCfe cancelamentoCfeWorker)
        {
            RetornoPadraoClient result;

            result = await cancelamentoNfceWorker.ExecuteAsync(cancelaNfce);

            // Same XML049 check as in AutorizaAsync, applied here to the cancellation result.
            if (result?.cStat != GenerateRetornoPadraoHelper.DefineCodStatus(CodigosErro.XML049_DataHoraInvalida))
            {
                return result;
            }

            return new RetornoPadrao
            {
                cStat = "999",
                xMotivo = "Não é possível emitir CF-e. Data de início 01/01/2026."
            };
        }

        /// <summary>
        /// Both routes are bound to this one action, so Consulta and ConsultaGeral behave the same.
        /// </summary>
        [HttpPost("Consulta")]
        [HttpPost("ConsultaGeral")]
        public async Task<RetornoPadrao> ConsultaAsync([ModelBinder(BinderType = typeof(JsonBodyBinder<ConsultaNf>))]ConsultaNf consultaNfce, IConsultaNfce consultaNfceWorker, IConsultaCfe consultaCfeWorker)
        {
            RetornoPadraoClient result;

            result = await consultaNfceWorker.ExecuteAsync(consultaNfce);

            // Same XML049 check as in AutorizaAsync, applied here to the query result.
            if (result?.cStat != GenerateRetornoPadraoHelper.DefineCodStatus(CodigosErro.XML049_DataHoraInvalida))
            {
                return result;
            }

            return new RetornoPadrao
            {
                cStat = "999",
                xMotivo = "Não é possível emitir CF-e. Data de início 01/01/2026."
            };
        }

        [HttpPost("GeraXML")]
        public async Task<RetornoPadrao> GeraXmlAsync([ModelBinder(BinderType = typeof(JsonBodyBinder<AutorizaNf>))]AutorizaNf dadosXmlNfce, IGeraXml geraXmlNfceWorker)
        {
            var geraXml = await geraXmlNfceWorker.ExecuteAsync(dadosXmlNfce);

            return geraXml;
        }

        /// <summary>
        /// Retorna última nota da NFC-e no emitente
        /// </summary>
        /// <returns>retorno com a última nota da NFC-e</returns>
        [HttpGet("GetUltimaNota")]
        public async Task<RetornoPadrao> GetUltimaNotaAsync([FromQuery]UltimaNotaNf ultimaNotaNfce, IUltimoDocumento ultimoDocumentoWorker)
        {
            // fluxo de venda sempre é Produto NFCe
            ultimaNotaNfce?.SetIdProduto(TipoProduto.Nfce);

            // If the query model failed to bind, null reaches the worker, because SetIdProduto
            // above is skipped by the null-conditional call.
            var ultimaNota = await ultimoDocumentoWorker.ExecuteAsync(ultimaNotaNfce);

            return ultimaNota;
        }

        /// <summary>
        /// Inutilizar NFC-e
        /// </summary>
        /// <returns>retorno de inutilização de nfce</returns>
        [HttpPost("Inutiliza")]
        public async Task<RetornoPadrao> InutilizaAsync([ModelBinder(BinderType = typeof(JsonBodyBinder<InutilizaNf>))]InutilizaNf inutilizaNfce, IInutilizaNfce inutiizacaoNfceWorker)
        {
            var result = await inutiizacaoNfceWorker.ExecuteAsync(inutilizaNfce);

            return result;
        }

        /// <summary>
        /// Undoes the compaction: DecodeToZIP restores the JSON text, which is then deserialised
        /// into an AutorizaNf. Null or whitespace input returns null without decoding.
        /// </summary>
        private static AutorizaNf UnpackPayload(string dadosNfce)
        {
            if (string.IsNullOrWhiteSpace(dadosNfce))
            {
                return null;
            }

            return JsonSerializerHelper.Deserialize<AutorizaNf>(dadosNfce.DecodeToZIP());
        }
    }
}
