/*
 * Exposes the SAT end-to-end test route, which answers every call with a fixed code 999 message
 * saying CF-e cannot be issued yet, whatever its arguments.
 */
using Client.Infrastructure;
using Client.Interfaces.Workers;
using Client.Models;
using Microsoft.AspNetCore.Mvc;
using MidaZa.Domain.Models;
using System.Threading.Tasks;

namespace Client.Controllers.API
{
    [ApiController]
    [Route("Sat")]
    public class NewSatController : ControllerBase
    {
        public NewSatController(ITesteFimAFim testeFimAFimWorker)
        {
        }

        /// <summary>
        /// Efetua o teste fim-A-fim da emissão do CF-e (Sat)
        /// </summary>
        /// <param name="codigoDeAtivacao">É uma propriedade opcional.</param>
        /// <returns>retorno de teste fim-A-fim</returns>
        [HttpGet("TesteFimAFim")]
        public async Task<RetornoPadrao> TesteFimAFimAsync(string dadosVenda, string codigoDeAtivacao = null)
        {
            // The response does not depend on dadosVenda or codigoDeAtivacao, and no SAT device or
            // worker is called.
            return new RetornoPadrao
            {
                cStat = "999",
                xMotivo = "Não é possível emitir CF-e. Data de início 01/01/2026."
            };
        }
    }
}
