namespace Client.Tests.Jobs;

/// <summary>
/// J10, Client's administration: the first-time setup the fixture ran (POST /Client/Configuracoes)
/// signed in to the cloud stand-in and left Client on the URL of its own settings.
/// </summary>
[Collection(JobsCollection.Name)]
public sealed class ClientJobsTests(ClientComNuvem client)
{
    [Fact]
    public async Task First_time_setup_leaves_the_cloud_url_of_client_s_own_settings()
    {
        var comunicacoes = (await client.GetJsonAsync("/Client/GetComunicacoes")).AsArray();

        Assert.NotEmpty(comunicacoes);
        Assert.All(comunicacoes, comunicacao => Assert.Equal(client.UrlNuvem, (string)comunicacao["URL"]));
    }
}
