/*
 * Wraps ICache with typed getters and one setter. Each call first builds its key with
 * CacheKeyNameBuilder, then forwards to GetAsAsync or SetAsync. Key rules thus live in one place,
 * and a writer and a reader agree only when both go through the same builder.
 */
using System.Threading.Tasks;
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models.Config;

namespace MidaZa.Domain.Extensions
{
    /// <summary>
    /// Typed reads and writes of the cached configuration, under the keys CacheKeyNameBuilder
    /// gives them.
    /// </summary>
    public static class CacheExtensions
    {
        public static Task<DataEmissor> GetDataEmissorAsync(this ICache cache, string cnpj) =>
            cache.GetAsAsync<DataEmissor>(CacheKeyNameBuilder.GenerateDataEmissorKey(cnpj));

        /// <summary>
        /// The old and new parametro getters differ only in the argument type handed to
        /// GenerateParametroKey. Both read a ParametroCacheValue.
        /// </summary>
        public static Task<ParametroCacheValue> GetParametroAntigoAsync(this ICache cache, ParametroConfigBase parametro) =>
            cache.GetAsAsync<ParametroCacheValue>(CacheKeyNameBuilder.GenerateParametroKey(parametro));

        public static Task<ParametroCacheValue> GetParametroNovoAsync(this ICache cache, ParametroConfig parametro) =>
            cache.GetAsAsync<ParametroCacheValue>(CacheKeyNameBuilder.GenerateParametroKey(parametro));

        public static Task<SolucaoCacheValue> GetSolucaoAsync(this ICache cache, int idSolucao) =>
            cache.GetAsAsync<SolucaoCacheValue>(CacheKeyNameBuilder.GenerateSolucaoKey(idSolucao));

        public static Task<Token> GetTokenAsync(this ICache cache, string cnpj, string uf) =>
            cache.GetAsAsync<Token>(CacheKeyNameBuilder.GenerateTokenKey(cnpj, uf));

        public static Task<UsuarioCacheValue> GetUsuarioAsync(this ICache cache, string userName) =>
            cache.GetAsAsync<UsuarioCacheValue>(CacheKeyNameBuilder.GenerateUsuarioKey(userName));

        public static Task<WsSefazCacheValue> GetWsSefazAsync(this ICache cache, WsSefazConfig wsSefaz) =>
            cache.GetAsAsync<WsSefazCacheValue>(CacheKeyNameBuilder.GenerateWsSefazKey(wsSefaz));

        /// <summary>
        /// The entry is keyed by dataEmissor.Pessoa.CNPJCPF, so GetDataEmissorAsync finds it when
        /// given that same value. A null Pessoa throws before the cache is reached.
        /// </summary>
        public static Task<bool> SetDataEmissorAsync(this ICache cache, DataEmissor dataEmissor) =>
            cache.SetAsync(CacheKeyNameBuilder.GenerateDataEmissorKey(dataEmissor.Pessoa.CNPJCPF), dataEmissor);
    }
}
