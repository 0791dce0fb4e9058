/*
 * Bundles the HTTP client, its configuration and the ASP.NET Core HttpContext accessor into one
 * injectable object, exposing each through a read-only property.
 */
using Client.Common;
using Client.Common.Interfaces;
using Client.Interfaces.Workers.Services;
using Microsoft.AspNetCore.Http;

namespace Client.Workers.Services;
public class WorkerCommunicationServices : IWorkerCommunicationServices
{
    private IHttpClientEvo _httpClientEvo;
    private IHttpConfigEvo _httpConfigEvo;
    private IHttpContextAccessor _httpContextAccessor;

    public WorkerCommunicationServices(IHttpClientEvo http, IHttpConfigEvo config, IHttpContextAccessor context)
    {
        _httpClientEvo = http;
        _httpConfigEvo = config;
        _httpContextAccessor = context;
    }
    public IHttpClientEvo HttpClientEvo
        => _httpClientEvo;

    public IHttpConfigEvo HttpConfigEvo
        => _httpConfigEvo;

    /// <summary>
    /// Reading HttpContext through this accessor gives the context of the current request, or null
    /// outside a request.
    /// </summary>
    public IHttpContextAccessor HttpContextAccessor => _httpContextAccessor;
}
