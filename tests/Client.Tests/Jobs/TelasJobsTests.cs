/*
 * Drives the web client the way a browser would. An anonymous request for the parameters screen
 * must land on /login, and the antiforgery token is scraped from that form. A SignalR listener on
 * /loginProgress is started before the form is posted to /login-start, so the authentication
 * message can't go out before anyone listens. The post must end on the settings screen, and the
 * same client's cookie must then open /database.
 */
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR.Client;

namespace Client.Tests.Jobs;

/// <summary>
/// The screens and their hubs: the login screen signs in to the cloud stand-in, its progress
/// reaches the browser through /loginProgress, and the session cookie opens the [Authorize]
/// settings and database screens.
/// </summary>
[Collection(JobsCollection.Name)]
public sealed class TelasJobsTests(ClientComNuvem client)
{
    /// <summary>
    /// Shape of the hub's ReceiveMessage payload; a null ErrorMessage is read as a successful step.
    /// </summary>
    private sealed record Progresso(string Message, string ErrorMessage);

    [Fact]
    public async Task The_login_screen_signs_in_through_the_cloud_and_opens_the_settings_screens()
    {
        using var navegador = client.Programa.CreateClient();
        // RequestUri is the last request after redirects were followed, so "/login" proves the
        // [Authorize] screen bounced the anonymous client.
        Assert.Equal("/login", (await navegador.GetAsync("/configuracao/parametros")).RequestMessage!.RequestUri!.AbsolutePath);
        var token = Regex.Match(await navegador.GetStringAsync("/login"), "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;

        // Continuations run asynchronously, so completing the source from the hub callback doesn't
        // run the test's code on the connection's thread.
        var autenticando = new TaskCompletionSource<Progresso>(TaskCreationOptions.RunContinuationsAsynchronously);
        await using var progresso = new HubConnectionBuilder()
            .WithUrl(new Uri(navegador.BaseAddress!, "loginProgress"), opcoes => opcoes.Transports = HttpTransportType.LongPolling)
            .Build();
        // Only the authentication step completes the source; TrySetResult keeps a repeated message
        // from throwing.
        progresso.On<Progresso>("ReceiveMessage", mensagem => { if (mensagem.Message == "Realizando a autenticação") autenticando.TrySetResult(mensagem); });
        await progresso.StartAsync();

        var login = await navegador.PostAsync("/login-start", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["__RequestVerificationToken"] = token,
            ["UserName"] = "loja",
            ["Password"] = "segredo",
            ["EmissorPrincipalCNPJ"] = ClientComNuvem.Cnpj,
            ["UrlConnection"] = "2"
        }));

        Assert.Equal("/configuracao/parametros", login.RequestMessage!.RequestUri!.AbsolutePath);
        Assert.Contains("<form id=\"configuracoes\"", await login.Content.ReadAsStringAsync());
        Assert.Contains("action=\"/configure-database\"", await navegador.GetStringAsync("/database"));
        // The ten-second bound turns a message that never arrives into a TimeoutException instead
        // of a hung test.
        Assert.Null((await autenticando.Task.WaitAsync(TimeSpan.FromSeconds(10))).ErrorMessage);
    }
}
