/*
 * An MVC action filter that authorizes a request with a JwtAuthorizationHandler before the action
 * runs. The authentication config is read from the cache once, when the filter is built. On each
 * call the filter builds a handler and reads the authorization value, remote IP and cnpj through
 * the base GetContext. It then passes the handler's response to the base ValidateContextAsync,
 * together with the context and next delegate.
 */
using MidaZa.Common.Handlers.Authorization;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models.Authentication;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Filters;
using System.Threading.Tasks;

namespace MidaZa.Common.Infrastructure.Authorization
{
    public class JwtTokenAuthorizeFilterAttribute : TokenAuthorizeBaseFilterAttribute
    {
        private readonly AuthenticationConfig _authenticationConfig;
        public JwtTokenAuthorizeFilterAttribute(IScoppedLogger<JwtTokenAuthorizeFilterAttribute> logger, IRuntimeAppConfig configuration, IWebHostEnvironment webHostEnvironment, ICache cache) : base(logger, configuration, webHostEnvironment, cache)
        {
            // Constructors cannot await, so this blocks until the cache read completes. The value
            // is held in a readonly field, so this instance does not see a later change under the
            // key.
            _authenticationConfig = cache.GetAsAsync<AuthenticationConfig>("configuracao-autenticacao").GetAwaiter().GetResult();
        }

        public override async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
        {

            // A new handler is built per request from the logger, cache and environment fields the
            // base class holds.
            var handler = new JwtAuthorizationHandler(_logger, _cache, _webHostEnvironment, _authenticationConfig);

            var (authorization, remoteIp, cnpj) = GetContext(context);

            var authenticationResponse = await handler
                .AuthorizeAsync(authorization, remoteIp, cnpj);

            await ValidateContextAsync(context, next, authenticationResponse);
        }
    }
}
