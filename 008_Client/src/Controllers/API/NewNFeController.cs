/*
 * Exposes an NFe authorisation endpoint that binds an AutorizaNfe from the JSON body and hands it
 * to the authorisation worker, returning the worker's result unchanged.
 */
using Client.Common.External.Model;
using Client.Common.Helpers;
using Client.Infrastructure;
using Client.Interfaces.Workers;
using Client.Models;
using Client.Models.RequestPayload;
using Microsoft.AspNetCore.Mvc;
using MidaZa.Domain.Models;
using System.Threading.Tasks;

namespace Client.Controllers.API
{
    [ApiController]
    [Route("NFe")]
    public class NewNFeController : ControllerBase
    {
        /// <summary>
        /// Autoriza Nfe por meio de json.
        /// </summary>
        /// <returns>Retorna o xml da Nfe autorizada na sefaz e seu devido status.</returns>
        [HttpPost("AutorizaJSON")]
        public async Task<RetornoPadrao> AutorizaJSONAsync([ModelBinder(BinderType = typeof(JsonBodyBinder<AutorizaNfe>))]AutorizaNfe dadosPdv, IAutorizacaoNfe autorizacaoNfeWorker)
        {
            // The worker does all the work; this action adds no handling of errors or null input.
            var result = await autorizacaoNfeWorker.ExecuteAsync(dadosPdv);

            return result;
        }
    }
}
