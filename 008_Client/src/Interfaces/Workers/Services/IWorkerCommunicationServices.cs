/*
 * Bundles the HTTP client, its configuration and the ASP.NET Core HTTP context accessor for
 * workers.
 */
using Client.Common.Interfaces;
using Microsoft.AspNetCore.Http;

namespace Client.Interfaces.Workers.Services;

public interface IWorkerCommunicationServices
{
    IHttpClientEvo HttpClientEvo { get; }
    IHttpConfigEvo HttpConfigEvo { get; }
    IHttpContextAccessor HttpContextAccessor { get; }
}
