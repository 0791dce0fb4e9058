/*
 * Runs an NFC-e cancellation on a test database to reach two checks AbstractProduto makes before
 * sending: an inactive issuer, and stored credentials flagged as invalid. Each test builds its own
 * ClientDatabase, stores the issuer and credentials, and calls NFCe.CancelaAsync with a logger
 * that does nothing. The collection attribute runs these tests one at a time with the other tests
 * that share the settings files.
 */
using Client.Common.Interfaces;
using Client.Infrastructure.Services;
using Client.Tests.Tools;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload.Cancelamento;

namespace Client.Tests.Infrastructure;

/// <summary>
/// The issuer-licence (M0002) and invalid-credentials (Y003) checks of AbstractProduto, reached
/// through an NFC-e cancellation: both answer before anything is sent to the cloud.
/// </summary>
[Collection(SettingsFilesCollection.Name)]
public sealed class AbstractProdutoTests
{
    private const string Cnpj = "12345678000195";
    /// <summary>
    /// The key carries Cnpj in its issuer digits, which ties the cancellation to the issuer stored
    /// by BancoComEmissorAsync.
    /// </summary>
    private static readonly DadosCancelamento Cancelamento = new() { ChNFe = "35250112345678000195650010000012341000012345", XJust = "Cancelamento de teste" };

    /// <summary>
    /// Discards every message, so the service can be built with no logging setup.
    /// </summary>
    private sealed class Logger : ILoggerAdapter
    {
        public void LogAsDebug(string message, string memberName = "") { }
        public void LogAsDebug<T>(string message, T stateObject = default, bool encryptData = false, string memberName = "") { }
        public void LogAsError(Exception exception, string message = "", string memberName = "") { }
        public void LogAsError<T>(Exception exception, string message = "", T stateObject = default, bool encryptData = false, string memberName = "") { }
        public void LogAsInformation(string message, string memberName = "") { }
        public void LogAsInformation<T>(string message, T stateObject = default, bool encryptData = false, string memberName = "") { }
        public void LogAsTrace(string message, string memberName = "") { }
        public void LogAsTrace<T>(string message, T stateObject = default, bool encryptData = false, string memberName = "") { }
    }

    /// <summary>
    /// Stores the issuer under Cnpj, then puts a user name and password into the authentication
    /// record (read without decrypting) and saves it. The caller owns the returned database and
    /// disposes it.
    /// </summary>
    private static async Task<ClientDatabase> BancoComEmissorAsync(DadosEmissor dadosEmissor)
    {
        var banco = await ClientDatabase.CreateAsync();
        await banco.SalvaEmitenteAsync(Cnpj, dadosEmissor);

        var autenticacao = await banco.UnitOfWork.AutenticacaoRepository.GetAutenticacaoWithoutDecryptAsync();
        autenticacao.UserName = "usuario";
        autenticacao.Password = "senha";
        await banco.UnitOfWork.AutenticacaoRepository.AtualizarAutenticacaoAsync(autenticacao);
        return banco;
    }

    [Fact]
    public async Task An_inactive_issuer_is_refused_with_M0002_and_its_reason()
    {
        // Inativo is 1 and a reason is given, so the reply must carry M0002 with that reason
        // instead of the catalogue's default inactive text.
        await using var banco = await BancoComEmissorAsync(new DadosEmissor { CnpjCpf = Cnpj, Inativo = 1, MotivoInativacao = "Licença suspensa" });

        var retorno = await new NFCe(banco.UnitOfWork, new Logger()).CancelaAsync(Cancelamento);

        Assert.Equal(("M0002", "Licença suspensa"), (retorno.cStat, retorno.xMotivo));
    }

    [Fact]
    public async Task Invalid_stored_credentials_refuse_the_document_with_Y003()
    {
        await using var banco = await BancoComEmissorAsync(new DadosEmissor { CnpjCpf = Cnpj });
        // The settings are written back with the flag set, through the call that updates both the
        // database and the cache.
        var configuracoes = await banco.UnitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();
        configuracoes.UsuarioSenhaInvalidos = true;
        await banco.UnitOfWork.ConfiguracaoRepository.UpdateConfiguracoesInDatabaseAndCacheAsync(configuracoes);

        var retorno = await new NFCe(banco.UnitOfWork, new Logger()).CancelaAsync(Cancelamento);

        Assert.Equal("Y003", retorno.cStat);
    }
}
