/*
 * Declares repository operations for Autenticacao records on top of IRepository, including one
 * read and one save whose names mark them as skipping decryption and encryption.
 */
using Client.VALNENEX;
using Client.VALNENEX.Interface;
using Client.VALNENEX.Model;

namespace Client.Infrastructure.Interfaces.Repositories;

public interface IAutenticacaoRepository : IRepository<Autenticacao>
{
    Task AtualizarAutenticacaoAsync(Autenticacao autenticacao);
    Task<DadosAutenticacao> BuscaDadosAutenticacaoAsync();
    Task<DataAutorizacaoBll> BuscaDadosAutorizacaoAsync();
    Task<Autenticacao> GetAutenticacaoWithoutDecryptAsync();
    Task SaveAuthenticationWithoutEncryptAsync(Autenticacao autenticacao);
}
