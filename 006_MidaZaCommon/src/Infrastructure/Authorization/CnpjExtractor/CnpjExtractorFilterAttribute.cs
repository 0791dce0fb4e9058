/*
 * Before an action runs, takes its last non-null argument as the request payload and resolves a
 * CNPJ from it. The result, possibly null, is stored under HttpContext.Items["CnpjAuthorization"],
 * where the authorization filters read it.
 */
using Microsoft.AspNetCore.Mvc.Filters;

using System;
using System.Linq;

namespace MidaZa.Common.Infrastructure.Authorization.CnpjExtractor
{
    [AttributeUsage(
        AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate
    )]
    public class CnpjExtractorFilterAttribute : ActionFilterAttribute
    {
        private readonly CnpjAttemptResolver _midePayloadResolver = new();
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            var payload = context.ActionArguments.Values.OfType<object>().LastOrDefault();
            var cnpj = _midePayloadResolver.GetCnpj(payload);
            context.HttpContext.Items["CnpjAuthorization"] = cnpj;
            base.OnActionExecuting(context);
        }
    }
}
