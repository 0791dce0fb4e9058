/*
 * Answers whether a principal issuer is stored, by reading it through the unit of work's
 * EmissorPrincipalRepository. The synchronous check reuses the async getter.
 */
using Client.VALNENEX;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Models.Middlewares;
using Microsoft.AspNetCore.Mvc;

namespace Client.Controllers.UserInterface
{
    [AllowDuringConfiguration]
    public class EmissorController : Controller
    {
        private readonly IUnitOfWork unitOfWork;

        public EmissorController(IUnitOfWork unitOfWork)
        {
            this.unitOfWork = unitOfWork;
        }

        public bool ExisteEmissorPrincipal()
        {
            // Blocks the calling thread until the repository query completes, so callers get a
            // plain bool.
            var emissor = GetEmissorPrincipal().GetAwaiter().GetResult();

            // Any non-null record counts as present; only null yields false.
            if (emissor != null)
                return true;

            return false;
        }

        public async Task<EmissorPrincipal> GetEmissorPrincipal()
        {
            var emissor = await unitOfWork.EmissorPrincipalRepository.GetEmissorPrincipalAsync();
            return emissor;
        }
    }
}
