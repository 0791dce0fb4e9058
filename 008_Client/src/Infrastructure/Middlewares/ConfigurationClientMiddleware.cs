/*
 * Holds controller actions back while the application or database is being prepared. A request
 * passes straight through if it isn't a controller action, carries
 * AllowDuringConfigurationAttribute, targets the root path, or arrives when both ClientParameters
 * readiness flags are set. Otherwise the request waits while readiness is polled up to three
 * times, ten seconds apart. It then either continues or receives a 503 with a plain-text message.
 */
using Client.Models.Middlewares;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.Extensions.Logging;

namespace Client.Infrastructure.Middlewares
{
    public class ConfigurationClientMiddleware(RequestDelegate next, ILogger<ConfigurationClientMiddleware> logger)
    {
        private const int MaxAttempts = 3;
        /// <summary>
        /// 10 * 1000 = 10000 ms per wait. Using Miliseconds before its declaration works because
        /// constants are resolved at compile time.
        /// </summary>
        private const int DelayMs = 10 * Miliseconds;
        private const string UpdatingMessage = "A aplicação está atualizando. Tente novamente mais tarde.";
        private const int Miliseconds = 1000;

        public async Task InvokeAsync(HttpContext context)
        {
            var endpoint = context.GetEndpoint();

            if (!IsControllerAction(endpoint))
            {
                await next(context);
                return;
            }

            if (IsAllowedDuringUpdate(endpoint) || IsDefaultRoute(context))
            {
                await next(context);
                return;
            }

            if (IsReadyToRun())
            {
                await next(context);
                return;
            }

            // Holds this request for up to 30 s: at most three 10 s waits, with a readiness check
            // after each.
            var sucesso = await TryWaitForReadinessAsync();

            if (sucesso)
            {
                logger.LogInformation("Instalação/Atualização Finalizada.");
                await next(context);
                return;
            }

            // (3 * 10000) / 1000 logs 30 seconds.
            logger.LogWarning(
                "A aplicação não ficou pronta após {TotalSeconds}s. " +
                "Tentativa de acesso ao endpoint {Path}.",
                (MaxAttempts * DelayMs) / Miliseconds, context.Request.Path);

            // The status code must be set before the body is written, since headers can't change
            // once the body starts.
            context.Response.StatusCode = StatusCodes.Status503ServiceUnavailable;
            await context.Response.WriteAsync(UpdatingMessage);
        }

        private async Task<bool> TryWaitForReadinessAsync()
        {
            var attempt = 1;

            while (attempt <= MaxAttempts)
            {
                logger.LogInformation(
                    "Sistema não está pronto. Tentativa {Attempt}/{MaxAttempts}. Aguardando {DelaySeconds}s...",
                    attempt, MaxAttempts, DelayMs / Miliseconds);

                await Task.Delay(DelayMs);

                // Readiness is only checked after a delay, so even a flag that flips at once costs
                // one full 10 s wait.
                if (IsReadyToRun())
                    return true;

                attempt++;
            }

            return false;
        }

        private static bool IsAllowedDuringUpdate(Endpoint? endpoint)
        {
            return endpoint?.Metadata?.GetMetadata<AllowDuringConfigurationAttribute>() != null;
        }

        private static bool IsControllerAction(Endpoint? endpoint)
        {
            return endpoint?.Metadata.GetMetadata<ControllerActionDescriptor>() is not null;
        }

        private static bool IsDefaultRoute(HttpContext context)
        {
            return context.Request.Path == "/";
        }

        private static bool IsReadyToRun()
        {
            return ClientParameters.ApplicationIsReady && ClientParameters.DataBaseIsReady;
        }
    }
}
