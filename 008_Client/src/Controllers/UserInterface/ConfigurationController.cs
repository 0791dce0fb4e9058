/*
 * Serves the configuration parameters page with the client version from VersionInfo; Index
 * refreshes VersionInfo through the unit of work and then redirects to that page.
 */
using Client.Infrastructure;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Models.Middlewares;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace Client.Controllers.UserInterface
{
    [AllowDuringConfiguration]
    [Controller, Authorize]
    public class ConfigurationController(IUnitOfWork unitOfWork) : Controller
    {
        [HttpGet, Route("configuracao/parametros")]
        public ActionResult Configure()
        {
            ViewData["versao"] = VersionInfo.ClientApplicationVersion.ToString();
            return View();
        }

        public async Task<ActionResult> Index()
        {
            // The refresh is awaited before redirecting, so Configure reads VersionInfo only after
            // it has finished.
            await VersionInfo.RefreshAsync(unitOfWork);

            return RedirectToAction(nameof(Configure));
        }
    }
}
