/*
 * Registers a client's overall timeout and a SocketsHttpHandler as its primary handler, both taken
 * from one SocketsHttpHandlerOptions instance. Passing null uses that type's defaults.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;

namespace MidaZa.Common.Infrastructure.HttpClientEvo.Extensions
{
    public static class HttpClientBuilderExtensions
    {

        public static IHttpClientBuilder UseDefaultSocketsHttpHandler(this IHttpClientBuilder builder,
            SocketsHttpHandlerOptions options = null)
        {
            // With no options, the defaults give a 30 s client timeout and a 15 s connect timeout.
            // They allow 100 connections per server, and a pooled connection is dropped after 2
            // minutes, or after 1 idle minute.
            options ??= new SocketsHttpHandlerOptions();

            builder.ConfigureHttpClient(x =>
            {
                // This timeout bounds the whole request, while ConnectTimeout below bounds only
                // opening the connection.
                x.Timeout = TimeSpan.FromSeconds(options.TimeoutInSeconds);
            })
            .ConfigurePrimaryHttpMessageHandler(() => new SocketsHttpHandler 
            {
                MaxConnectionsPerServer = options.MaxConnectionsPerServer, 
                PooledConnectionLifetime = TimeSpan.FromMinutes(options.PooledConnectionLifetimeInMinutes),
                PooledConnectionIdleTimeout = TimeSpan.FromMinutes(options.PooledConnectionIdleTimeoutInMinutes),
                AllowAutoRedirect = options.AllowAutoRedirect, 
                EnableMultipleHttp2Connections = options.EnableMultipleHttp2Connections, 
                ConnectTimeout =TimeSpan.FromSeconds(options.ConnectTimeoutInSeconds) 
            });

            // Returns the same builder so that more configuration can be chained.
            return builder;
        }
    }
}
