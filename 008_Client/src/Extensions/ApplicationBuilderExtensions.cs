/*
 * Supplies IApplicationBuilder extensions for startup: flag client parameters as initialized, show
 * the developer exception page only in Development, touch the application directories, and map the
 * route and SignalR hubs. DefineEndpoints returns nothing, so it must end any chain.
 */
using Client.Tools.IO;
using Client.Hubs;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Hosting;

namespace Client.Extensions;

public static class ApplicationBuilderExtensions
{
    public static IApplicationBuilder ConfigureClientParameters(this IApplicationBuilder app)
    {
        ClientParameters.SetInitializationState(true);
        return app;
    }

    /// <summary>
    /// Unmatched URLs go to Initialization/Status; each hub path is where clients connect for its
    /// progress messages.
    /// </summary>
    public static void DefineEndpoints(this IApplicationBuilder app)
    {
        app.UseEndpoints(endpoints =>
        {
            endpoints.MapControllerRoute(
                "default",
                "{controller=Initialization}/{action=Status}/{id?}");

            endpoints.MapHub<ProgressHub>("/loginProgress");
            endpoints.MapHub<InitializationHub>("/initializationProgress");
            endpoints.MapHub<DataBaseProgressHub>("/dataBaseProgress");
        });
    }


    public static IApplicationBuilder DevelopmentSettings(this IApplicationBuilder app, IWebHostEnvironment env)
    {
        if (env.IsDevelopment())
        {
            app.UseDeveloperExceptionPage();
        }

        return app;
    }

    /// <summary>
    /// Each property is read and its value dropped, so any effect comes from the AppDirectories
    /// getters themselves.
    /// </summary>
    public static IApplicationBuilder InitializePaths(this IApplicationBuilder app)
    {
        var log = AppDirectories.Log;
        var validateSchema = AppDirectories.ValidateSchema;
        var crash = AppDirectories.Crash;
        var db = AppDirectories.DataBase;
        var settings = AppDirectories.Settings;

        return app;
    }
}
