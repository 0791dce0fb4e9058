/*
 * Guards an action by validating the request's Authorization header through
 * SolucaoAuthorizeTokenHandler. The handler gets the required role, the CNPJ stored earlier in
 * HttpContext.Items and whether that CNPJ must be checked. A failed validation ends the request
 * with a 401 carrying the handler's response data, and a pass lets the action run.
 */
using MidaZa.Common.Handlers.Authorization;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

using System;
using System.Threading.Tasks;

namespace MidaZa.Common.Infrastructure.Authorization
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class SolucaoAuthorizeFilterAttribute : ActionFilterAttribute
    {
        private readonly string _role;
        private readonly bool _validateCnpj;
        public string Role
        {
            get
            {
                return _role;
            }
        }

        public bool ValidateCnpj
        {
            get
            {
                return _validateCnpj;
            }
        }

        /// <summary>
        /// By default the role is empty and CNPJ checking is on.
        /// </summary>
        public SolucaoAuthorizeFilterAttribute(string role = "", bool validateCnpj = true)
        {
            _role = role;
            _validateCnpj = validateCnpj;
        }

        private static ObjectResult AuthorizationFailure(object responsePayloadData)
        {
            return new ObjectResult(responsePayloadData) { StatusCode = 401 };
        }

        public override async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
        {
            context.HttpContext.Request.Headers.TryGetValue("Authorization", out var authorization);
            context.HttpContext.Items.TryGetValue("CnpjAuthorization", out var cnpj);
            // Both services come from the request's container. If one is not registered, the "as"
            // cast leaves it null and null is passed on.
            var env = (context.HttpContext.RequestServices.GetService(typeof(Microsoft.Extensions.Hosting.IHostEnvironment)) as Microsoft.Extensions.Hosting.IHostEnvironment);

            var logger = (context.HttpContext.RequestServices.GetService(typeof(IScoppedLogger)) as IScoppedLogger);
            // A new token handler is built for every request.
            var _validateJwt = new SolucaoAuthorizeTokenHandler(env, logger);

            // When no CNPJ was stored in Items, it is passed as an empty string.
            var validationResponse = await _validateJwt.AuthorizeAsync(authorization, cnpj?.ToString() ?? string.Empty, Role, ValidateCnpj);

            // Trata o caso de acesso não autorizado, atribuindo o valor ao context.Result, consequentemente causa o valor de retorno da API.
            if (validationResponse.HasFailure)
            {
                context.Result = AuthorizationFailure(validationResponse.Data);
                // Returning without calling base means neither OnActionExecuting nor the action
                // runs.
                return;
            }

            await base.OnActionExecutionAsync(context, next);
        }
    }
}
