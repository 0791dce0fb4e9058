/*
 * Drives the startup step before login. The update status is checked only when the database
 * already exists, and then the user is sent to the login page. Any failure is logged, pushed to
 * the client, and shown on the error page. Status marks initialization as started before rendering
 * its page.
 */
using Client.Extensions;
using Client.Interfaces;
using Client.Models;
using Client.Models.Middlewares;
using Microsoft.AspNetCore.Mvc;

namespace Client.Controllers.UserInterface
{
    [AllowDuringConfiguration]
    public class InitializationController : Controller
    {
        private readonly IInitializationService _initializationService;
        private readonly ILogger<InitializationController> _logger;

        public InitializationController(IInitializationService initializationService, ILogger<InitializationController> logger)
        {
            _logger = logger;
            _logger.InitializeContextId();
            _initializationService = initializationService;
        }

        [HttpPost]
        [Route("initialization-progress")]
        public async Task<IActionResult> InitializationProgressAsync()
        {
            try
            {
                // With no database, the update check is skipped and control goes straight to
                // login.
                if (await _initializationService.CheckIfDataBaseExistsAsync())
                {
                    await _initializationService.CheckUpdatingStatusAsync();
                }

                return RedirectToAction("Index", "Login");
            }
            catch (Exception ex)
            {
                // Logging happens before the client is notified, so the error is recorded even if
                // the notification throws.
                _logger.LogAsError(ex, "Erro inesperado", nameof(InitializationProgressAsync));
                await _initializationService.SendErrorMessageToClientAsync(ex.Message);
                // The exception message travels as the "message" route value, which
                // ErrorController.Index receives as its parameter.
                return RedirectToAction("Index", "Error", new { message = ex.Message });
            }
        }

        [HttpGet]
        public IActionResult Status()
        {
            // The flag is set before the view renders, so any later reader of ClientParameters
            // sees initialization as in progress.
            ClientParameters.SetInitializationState(true);
            return View();
        }
    }
}
