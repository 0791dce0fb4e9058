/*
 * An action filter that authorizes requests through a MideAuthorizationHandler. Each call builds a
 * handler, reads the authorization value, remote IP and cnpj through GetContext, authorizes them,
 * and hands the result to ValidateContextAsync. It overrides AuthorizationFailure so the failure
 * payload is returned as an ObjectResult.
 */
using MidaZa.Common.Handlers.Authorization;
using MidaZa.Domain.Interfaces;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using System.Threading.Tasks;

namespace MidaZa.Common.Infrastructure.Authorization
{
    public class MideTokenAuthorizeFilterAttribute : TokenAuthorizeBaseFilterAttribute
    {
        /// <summary>
        /// Any payload the base passes here goes out with HTTP status 200, so clients must read the
        /// body to tell a rejection from a success.
        /// </summary>
        protected override IActionResult AuthorizationFailure(object responsePayloadData)
        {
            return new ObjectResult(responsePayloadData)
            {
                StatusCode = 200
            };
        }

        public MideTokenAuthorizeFilterAttribute(IScoppedLogger<MideTokenAuthorizeFilterAttribute> logger,
            IRuntimeAppConfig configuration, IWebHostEnvironment webHostEnvironment, ICache cache) : base(logger,
            configuration, webHostEnvironment, cache)
        {
        }

        public override async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
        {
            // This handler takes the runtime configuration rather than a cached authentication
            // config, and is built per request.
            var handler = new MideAuthorizationHandler(_configuration,_logger, _cache, _webHostEnvironment);

            var (authorization, remoteIp, cnpj) = GetContext(context);

            var authenticationResponse = await handler
                .AuthorizeAsync(authorization, remoteIp, cnpj);

            await ValidateContextAsync(context, next, authenticationResponse);
        }
    }
}
