using Client.Common.Helpers;
using Client.Extensions;
using Microsoft.AspNetCore.Mvc.Controllers;
using MidaZa.Domain.Models;

namespace Client.Infrastructure;

/// <summary>
/// Turns unhandled exceptions into a response. Which response depends on the namespace of the
/// controller whose action threw: JSON for API controllers, a redirect for UI controllers.
/// </summary>
public class ExceptionHandlerGlobalMiddleware(RequestDelegate next, ILogger<ExceptionHandlerGlobalMiddleware> logger)
{
    private const string _apiNamespace = "Client.Controllers.API";
    private const string _userInterfaceNamespace = "Client.Controllers.UserInterface";

    private readonly ILogger<ExceptionHandlerGlobalMiddleware> _logger = logger;
    private readonly RequestDelegate _next = next ?? throw new ArgumentNullException(nameof(next));

    private static async Task ExceptionResolverApiAsync(HttpContext context)
    {
        RetornoPadrao retornoPadrao = new RetornoPadrao()
        {
            xMotivo = ExceptionMessages.GetMessageFromStatusCode(500),
            cStat = "M0020"
        };

        // Clear drops any headers and body already buffered, so only the error reply is sent.
        context.Response.Clear();
        context.Response.StatusCode = 500;
        context.Response.ContentType = "application/json";
        string serializate = JsonSerializerHelper.Serialize(retornoPadrao);
        await context.Response.WriteAsync(serializate);
    }

    private static void ExceptionResolverView(HttpContext context)
    {
        // The error URL is built with plain http and the request host, so it never keeps an https
        // scheme.
        string urlErro = $"http://{context.Request.Host}/error-default?statusCode={500}";
        context.Response.Redirect(urlErro);
    }

    private async Task ExceptionResolverAsync(HttpContext context, Exception ex)
    {
        _logger.LogError(ex, "unexpected error");

        // Only an exact namespace match counts: the controller's, also when a service it called
        // threw. Outside a controller action neither branch matches, so the client gets the
        // cleared response with whatever status it already had.
        var controllerNamespace = context.GetEndpoint()?.Metadata.GetMetadata<ControllerActionDescriptor>()?.ControllerTypeInfo.Namespace;
        if (controllerNamespace == _userInterfaceNamespace)
        {
            ExceptionResolverView(context);
        }

        if (controllerNamespace == _apiNamespace)
        {
            await ExceptionResolverApiAsync(context);
        }
    }

    public async Task InvokeAsync(HttpContext context)
    {
        try
        {
            await _next(context);
        }
        catch (Exception ex)
        {
            // Once headers are sent, the status and body can no longer be replaced, so the
            // exception is passed on to the server.
            if (context.Response.HasStarted)
            {
                _logger.LogAsInformation("The response has already started, the http status code middleware will not be executed.");
                throw;
            }

            await ExceptionResolverAsync(context, ex);
        }
    }
}
