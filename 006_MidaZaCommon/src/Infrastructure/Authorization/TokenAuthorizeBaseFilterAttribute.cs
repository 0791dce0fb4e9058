/*
 * Gives token-based authorization filters shared plumbing: the injected cache, configuration,
 * logger and host environment, reading of the "AuthorizationToken" header, client IP and stored
 * CNPJ, and a common 401 failure. Subclasses compute an AuthorizationResponse and hand it to
 * ValidateContextAsync, which either blocks the action or lets the pipeline continue.
 */
using MidaZa.Common.Extensions;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Primitives;

using System.Linq;
using System.Threading.Tasks;

namespace MidaZa.Common.Infrastructure.Authorization
{
    public abstract class TokenAuthorizeBaseFilterAttribute : ActionFilterAttribute
    {
        protected readonly ICache _cache;
        protected readonly IRuntimeAppConfig _configuration;
        protected readonly IScoppedLogger _logger;
        protected readonly IWebHostEnvironment _webHostEnvironment;

        // Extrai o IP de onde a requisição partiu. Desenvolvido para rodar em um ambiente Balanceado
        protected static string RetrieveRequestIPAddress(HttpContext requestContext)
        {
            if (requestContext.Request.Headers.TryGetValue("X-Forwarded-For", out var forwarded))
            {
                // The first header value is returned as written, so a comma-separated chain of
                // addresses stays one string.
                return forwarded.FirstOrDefault(); // Recebeu uma requisição balanceada
            }

            // Null when the connection has no remote address.
            return requestContext.Connection.RemoteIpAddress?.ToString();
        }

        // executa o trecho de código para quando a request falha na autenticação/autorização 
        protected virtual IActionResult AuthorizationFailure(object responsePayloadData)
        {
            // Virtual, so subclasses can change the status code or the body.
            var responseObject = new ObjectResult(responsePayloadData) { StatusCode = 401 };
            return responseObject;
        }

        // coloca validações que possa ter em comum nos filhos
        protected (StringValues token, string remoteIp, string cnpj) GetContext(ActionExecutingContext context)
        {
            // A missing header leaves token as an empty StringValues.
            context.HttpContext.Request.Headers.TryGetValue("AuthorizationToken", out var token);
            var remoteIp = RetrieveRequestIPAddress(context.HttpContext);
            string? cnpjEmitente = null;
            if (context.HttpContext.Items.TryGetValue("CnpjAuthorization", out var cnpj))
            {
                // cnpjEmitente stays null when no CNPJ was stored in Items or the stored value was
                // null.
                cnpjEmitente = cnpj != null ? cnpj.ToString() : null;
            }

            return (token, remoteIp, cnpjEmitente);
        }

        protected TokenAuthorizeBaseFilterAttribute(IScoppedLogger logger,
            IRuntimeAppConfig configuration,
            IWebHostEnvironment webHostEnvironment,
            ICache cache)
        {
            _logger = logger;
            _configuration = configuration;
            _webHostEnvironment = webHostEnvironment;
            _cache = cache;
        }

        // Coloca uma validação de contexto em comum para TODOS os filtros.
        protected async Task ValidateContextAsync(ActionExecutingContext context,
            ActionExecutionDelegate next,
            AuthorizationResponse response)
        {
            if (response.HasFailure)
            {
                // The base call below still runs. It calls OnActionExecuting, and because Result
                // is now set it skips the action and the 401 is returned.
                context.Result = AuthorizationFailure(response.Data);
            }

            await base.OnActionExecutionAsync(context, next);
        }
    }
}
