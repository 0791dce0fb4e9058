/*
 * Creates a fresh database, refreshes VersionInfo from it, and checks that its version equals the
 * application's and that the database reports it exists. It then writes an issuer and a
 * communication record, replaces the record's token, and reads both back along with the settings.
 * This covers the emit, communication and settings repositories in one pass.
 */
using Client.Infrastructure;
using Client.Tests.Tools;

namespace Client.Tests.Infrastructure;

[Collection(SettingsFilesCollection.Name)]
public sealed class DatabaseScriptsTests
{
    [Fact]
    public async Task A_fresh_database_is_brought_to_the_application_version_and_the_repositories_read_and_write_it()
    {
        await using var banco = await ClientDatabase.CreateAsync();
        var unitOfWork = banco.UnitOfWork;

        await VersionInfo.RefreshAsync(unitOfWork);
        Assert.True(VersionInfo.AppAndDbVersionAreSame());
        Assert.True(await DatabaseFactory.Create(unitOfWork).VerificaSeExisteBancoDeDadosAsync());

        await banco.SalvaEmitenteAsync("12345678000195", new MidaZa.Domain.Models.Config.DadosEmissor { CnpjCpf = "12345678000195" });
        await unitOfWork.ComunicacaoRepository.AddAsync(new Client.VALNENEX.Comunicacoes { URL = "http://127.0.0.1:9/", token_autenticacao = "[]" });
        // The token is saved by URL. The latest communication must then hold [{}] instead of the
        // [] it was added with.
        await unitOfWork.ComunicacaoRepository.SaveTokenAsync("http://127.0.0.1:9/", "[{}]");

        Assert.Contains("12345678000195", (await unitOfWork.EmitRepository.GetEmitByCNPJAsync("12345678000195")).dadosEmissor);
        Assert.Equal("[{}]", (await unitOfWork.ComunicacaoRepository.GetLastComunicacaoAsync()).token_autenticacao);
        Assert.NotNull(await unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync());
    }
}
