/*
 * Rate-limits requests to endpoints marked with a LimitRequestAttribute. It counts requests per
 * client key in a cache and answers 429 once the quota for the current window is used up.
 * InvokeAsync drives the flow: it buffers POST/PUT bodies and loads the route's limits from
 * runtime configuration, falling back to the attribute's own values. It then builds the client key
 * through the attribute's helper type, rewinds the body, and checks and updates the cached
 * ClientStatistics before calling the next middleware. Buffering must happen before the key helper
 * runs, and the rewind before _next, so both can read the body.
 */
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Logger;
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Logging;

namespace MidaZa.Common.Middlewares
{
    /// <summary>
    /// Classe base para implementar o middleware de limitação de requisição dinâmica
    /// </summary>
    public class LimitRequestDinamicMiddlewareBase
    {
        
        /// <summary>
        /// Lifetime in hours of a client's cached statistics, used when configuration has no value
        /// under _expirationTimeKey.
        /// </summary>
        private readonly long _defaultExpirationTimeKeyInHours = 24;
        private const string _expirationTimeKey = "expirationTimeKeyLimitRequest";
        private const string _prefixKey = "request-control-";
        private readonly ICache _cache;
        private readonly IRuntimeAppConfig _configuration;
        private readonly ILogger _logger;
        private readonly RequestDelegate _next;
        private readonly IScoppedLogger _scoppedLogger;
        /// <summary>
        /// Configuration section used both for per-route limits and for the expiration setting.
        /// </summary>
        private readonly string _tableStorageKey;

        /// <summary>
        /// Each constructor sets only one of the two loggers. LogErrorMessage prefers the scoped
        /// logger and writes nothing if neither is set.
        /// </summary>
        public LimitRequestDinamicMiddlewareBase(RequestDelegate next, ICache cache, IScoppedLogger scoppedLogger, IRuntimeAppConfig configuration, 
            string tableStorageKey)
        {
            _next = next;
            _cache = cache;
            _scoppedLogger = scoppedLogger;
            _configuration = configuration;
            _tableStorageKey = tableStorageKey;
        }

        public LimitRequestDinamicMiddlewareBase(RequestDelegate next, ICache cache, ILogger logger, IRuntimeAppConfig configuration, 
            string tableStorageKey)
        {
            _next = next;
            _cache = cache;
            _logger = logger;
            _configuration = configuration;
            _tableStorageKey = tableStorageKey;
        }

        /// <summary>
        /// Habilita a funcionalidade de buffering para permitir que tenhamos acesso ao Body quantas vezes precisarmos
        /// </summary>
        /// <param name="context"></param>
        private static void EnableBodyContextBufferingForMultipleReads(HttpContext context)
        {            
            // Only POST and PUT bodies are buffered. ResetMemomoryContextBuffer applies the same
            // test, so it seeks only streams made seekable here.
            if (context.Request.Method.ToUpper() == "POST" || context.Request.Method.ToUpper() == "PUT")
            { 
                context.Request.EnableBuffering();                
            }
        }

        /// <summary>
        /// Reinicia o Body para que os controllers subsequentes possam ler o body normalmente 
        /// </summary>
        /// <param name="context"></param>
        private static void ResetMemomoryContextBuffer(HttpContext context)
        {
            if (context.Request.Method.ToUpper() == "POST" || context.Request.Method.ToUpper() == "PUT")
            {
                context.Request.Body.Seek(0, SeekOrigin.Begin);                
            }
        }

        /// <summary>
        /// Builds the cache key from the attribute's RouteKeyRecoverHelperType. It creates an
        /// instance with the parameterless constructor, then invokes and awaits
        /// GetRouteKeyAsync(HttpContext) and prefixes the result. Any failure is logged and
        /// replaced by a key made from the path and the client IP. Failures include a missing
        /// constructor or method, a wrong return type, or an exception inside the helper. For
        /// example, "/api/orders" gives "request-control--api-orders-" followed by the IP.
        /// </summary>
        private async Task<string> GetCacheApiCacheKeyFromMetadata(HttpContext context, LimitRequestAttribute metadataDefaultValue)
        {
            string key;
            try
            {
                var requestKeyRetrieve = Activator.CreateInstance(metadataDefaultValue.RouteKeyRecoverHelperType);
                var methodReadBody = metadataDefaultValue.RouteKeyRecoverHelperType.GetMethod("GetRouteKeyAsync", new[] { typeof(HttpContext) });
                var body = await (Task<string>)methodReadBody.Invoke(requestKeyRetrieve, new[] { context });
                key = $"{_prefixKey}{body}";                                           
            }catch
            {
                var logMessage = $"Error while reading body of IP {HttpContextRetrieveHelper.RetrieveRequestIPAddress(context)} on route {context.Request.Path}";
                LogErrorMessage(context, logMessage);
                key = _prefixKey + context.Request.Path.ToUriComponent().Replace("/", "-") + "-" + HttpContextRetrieveHelper.RetrieveRequestIPAddress(context);
            }

            return key;
        }

        private async Task<ClientStatistics> GetClientStatisticsByKey(string keyCacheRequest)
        {
            var clientStatistics = await _cache.GetAsAsync<ClientStatistics>(keyCacheRequest);
            return clientStatistics;
        }

        /// <summary>
        /// Looks up the route's limits in configuration under the path with every '/' removed, so
        /// "/api/orders" becomes "apiorders". The serialized attribute is passed as the default, so
        /// a route with no stored entry keeps the attribute's values.
        /// </summary>
        private async Task<LimitRequestAttribute> GetCurrentMetadata(HttpContext context, LimitRequestAttribute metadataDefaultValue)
        {
            var metadataDefaultValueSerialized = JsonConvertHelper.Serialize(metadataDefaultValue);            
            var metadataValueSerialized = await _configuration.GetStringValueAsync(_tableStorageKey, context.Request.Path.Value.Replace("/",""), metadataDefaultValueSerialized);
            var metadata = JsonConvertHelper.Deserialize<LimitRequestAttribute>(metadataValueSerialized);
            return metadata;            
        }

        /// <summary>
        /// Logs at Information level under a per-IP key. Context is the name of the assembly that
        /// called this method.
        /// </summary>
        private void LogErrorMessage(HttpContext context, string logMessage, string requestContent = null)
        {
            var logKey = "consumption-control-ip-" + HttpContextRetrieveHelper.RetrieveRequestIPAddress(context);
            var requestContext = Assembly.GetCallingAssembly().GetName().Name;
            var loggerData = new EventLoggerData()
            {
                Message = logMessage,                
                Context = requestContext,
                Payload = requestContent
            };

            if (_scoppedLogger != null)
            {
                _scoppedLogger.LogInformation(logKey, loggerData);
            }
            else if (_logger != null)
            {
                _logger.LogInformation(logKey, loggerData);
            }            
        }

        public virtual async Task InvokeAsync(HttpContext context)
        {
            var endpoint = context.GetEndpoint();
            var metadataDefaultValue = endpoint?.Metadata.GetMetadata<LimitRequestAttribute>();
            // Endpoints without the attribute skip all limiting and go straight to the next
            // middleware.
            if (metadataDefaultValue == null)
            {
                await _next(context);
                return;
            }

            EnableBodyContextBufferingForMultipleReads(context);

            // Retorna o valor baseado na chave com base no nome da rota
            var metadata = await GetCurrentMetadata(context, metadataDefaultValue);

            // The key helper comes from the attribute, while the limits come from the configured
            // metadata.
            var keyCacheRequest = await GetCacheApiCacheKeyFromMetadata(context, metadataDefaultValue);
            // Rewinds the body after the helper may have read it, so the controller reads it from
            // the start.
            ResetMemomoryContextBuffer(context);

            // A client seen for the first time starts a window now, with a count of zero.
            var clientStatistics = await GetClientStatisticsByKey(keyCacheRequest) ?? new ClientStatistics() { LastSuccessfulResponseTime = DateTime.UtcNow };

            // The window opens at LastSuccessfulResponseTime and lasts MaxTimeWindowRequest
            // seconds; its start moves only when the window has expired. Example: a start of
            // 12:00:00 with 60 s gives a reset of 12:01:00. A request at 12:01:05 zeroes the count
            // and opens a new window ending 12:02:05.
            var requestTimeReset = clientStatistics.LastSuccessfulResponseTime.AddSeconds(metadata.MaxTimeWindowRequest);
            if (DateTime.UtcNow >= requestTimeReset)
            {
                //Reseta informações de uso
                clientStatistics.NumberOfRequestsCompletedSuccessfully = 0;
                clientStatistics.LastSuccessfulResponseTime = DateTime.UtcNow;
                requestTimeReset = clientStatistics.LastSuccessfulResponseTime.AddSeconds(metadata.MaxTimeWindowRequest);
            }

            // With MaxNumberOfRequest 5, requests 1 to 5 in a window pass and the 6th gets 429.
            // Rejected requests are neither counted nor stored, and _next is not called.
            if (clientStatistics.NumberOfRequestsCompletedSuccessfully >= metadata.MaxNumberOfRequest)
            {
                var logMessage = $"Client with key {keyCacheRequest} requested too many times";
                LogErrorMessage(context, logMessage);
                context.Response.StatusCode = 429;
                return;
            }
            // The request is counted and stored before _next runs, so it counts whatever the
            // downstream result.
            var remainingRequests = await  UpdateClientStatisticsRequests(metadata, keyCacheRequest, clientStatistics);

            context.Response.Headers.Add("x-rate-limit-remaining", remainingRequests.ToString());
            // "r" formats the reset time as an RFC 1123 date.
            context.Response.Headers.Add("x-rate-limit-request-reset", requestTimeReset.ToString("r"));

            await _next(context);            
        }

        /// <summary>
        /// Returns the quota left after this request. For example, a maximum of 5 and a new count
        /// of 1 gives 4.
        /// </summary>
        private async Task<int> UpdateClientStatisticsRequests(LimitRequestAttribute metadata, string keyCacheRequest, ClientStatistics clientStatistics)
        {
            clientStatistics.NumberOfRequestsCompletedSuccessfully++;
            await UpdateClientStatisticsStorage(keyCacheRequest, clientStatistics);
            var remainingRequests = (metadata.MaxNumberOfRequest - clientStatistics.NumberOfRequestsCompletedSuccessfully);
            return remainingRequests;
        }

        private async Task UpdateClientStatisticsStorage(string keyCacheRequest, ClientStatistics clientStatistics)
        {
            // The expiration is read from configuration on every store, in hours with a default of
            // 24, and passed with each SetAsync.
            var expirationInHours = await _configuration.GetValueAsync(_tableStorageKey, _expirationTimeKey, _defaultExpirationTimeKeyInHours);
            var expirationInTimeSpan = TimeSpan.FromHours(expirationInHours);
            await _cache.SetAsync(keyCacheRequest, clientStatistics, expirationInTimeSpan);
        }        
    }
}
