/*
 * Renders the shared error view in two ways: with a free-text message, or with a status code
 * turned into a RetornoPadrao.
 */
using Client.Infrastructure;
using Client.Models.Middlewares;
using Client.ViewModels;
using MidaZa.Domain.Models;
using Microsoft.AspNetCore.Mvc;

namespace Client.Controllers.UserInterface
{
    [AllowDuringConfiguration]
    public class ErrorController : Controller
    {
        [HttpGet]
        [Route("error")]
        public ActionResult Index(string message)
        {
            var errorView = new ErrorViewModel
            {
                Message = message
            };

            return View(errorView);
        }

        [HttpGet]
        [Route("error-default")]
        public ActionResult RetornoPadrao(int statusCode)
        {
            var errorView = new ErrorViewModel
            {
                RetornoPadrao = new RetornoPadrao
                {
                    cStat = statusCode.ToString(),
                    xMotivo = ExceptionMessages.GetMessageFromStatusCode(statusCode)
                }
            };

            // Names the "Index" view explicitly so both actions render the same template.
            return View("Index", errorView);
        }
    }
}
