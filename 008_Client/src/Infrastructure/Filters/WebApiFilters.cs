/*
 * Action filter that lets the action run, then enriches a RetornoPadrao response. When that object
 * has a non-empty cStat, it looks the status up through the unit of work's StatusSefaz repository
 * and copies the autorizacao, canc_inut and consulta flags onto it before the result is written.
 */
using Client.Infrastructure.Interfaces.Repositories;

using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

using MidaZa.Domain.Models;

using Client.Extensions;

using System;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

namespace Client.Infrastructure.Filters;

public class WebApiFilters(IUnitOfWork unitOfWork, ILogger<WebApiFilters> logger) : ActionFilterAttribute
{
    public override async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
    {
        // Awaiting next first means everything below only post-processes the action's result.
        var result = await next.Invoke();

        if (result?.HttpContext?.Response == null || result?.Result == null)
            return;

        if (result.Result is not ObjectResult apiResponse)
            return;

        logger.InitializeContextId();

        try
        {
            if (apiResponse.Value is null)
                return;

            var typeName = apiResponse.Value.GetType();
            // This is an exact type comparison, so subclasses of RetornoPadrao are skipped, unlike
            // with an is-check.
            if (!typeName.Equals(typeof(RetornoPadrao))) return;

            var retornoPadrao = (RetornoPadrao)apiResponse.Value;
            if (string.IsNullOrEmpty(retornoPadrao?.cStat)) return;

            var statusSefazRepository = unitOfWork.StatusSefazRepository;
            var statusSefaz = await statusSefazRepository.GetStatusSefazAsync(retornoPadrao.cStat);

            if (statusSefaz is null)
                return;

            retornoPadrao.IndicaPDVAutorizacao = statusSefaz.autorizacao;
            retornoPadrao.IndicaPDVCancInut = statusSefaz.canc_inut;
            retornoPadrao.IndicaPDVConsulta = statusSefaz.consulta;
        }
        catch (Exception ex)
        {
            // Lookup failures are logged and swallowed, so the response still goes out, only
            // without the flags.
            logger.LogAsError(ex, "Erro inesperado", nameof(OnActionExecutionAsync));
        }
    }
}
