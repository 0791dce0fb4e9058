/*
 * Reads and writes the stored Autenticacao record. The two Busca methods load the first row and
 * return null if the user name, password or application id is blank. Otherwise they decrypt the
 * stored passwords with UtilCommon.DecriptyPassword and map the values into a request object,
 * copying proxy settings only when Proxy_Utiliza equals 1. Saves go through the UpdateAsync
 * override, which encrypts both password fields with CryptographyHelper.Encrypt first.
 * SaveAuthenticationWithoutEncryptAsync calls the base update directly, so values are saved as
 * given.
 */
using Client.VALNENEX;
using Client.VALNENEX.Context;
using Microsoft.EntityFrameworkCore;
using Client.VALNENEX.DataBaseRepository;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Services;
using Client.VALNENEX.Model;
using MidaZa.Domain.Helpers;

namespace Client.Infrastructure.Repositories
{
    public class AutenticacaoRepository : DataRepositoryBase<Autenticacao>, IAutenticacaoRepository
    {
        public AutenticacaoRepository(ClientCoreDBContext context) : base(context)
        {

        }
        /// <summary>
        /// This goes through the overridden UpdateAsync below, so Password and Proxy_Senha_Usuario
        /// are encrypted before the save.
        /// </summary>
        public async Task AtualizarAutenticacaoAsync(Autenticacao autenticacao) => await this.UpdateAsync(autenticacao);
        public async Task<DadosAutenticacao> BuscaDadosAutenticacaoAsync()
        {
            // A missing row or a blank required field gives null rather than a partial request, so
            // callers must treat null as missing credentials.
            Autenticacao dataAutentication = await this.GetAutenticacaoWithoutDecryptAsync();
            if (dataAutentication == null)
                return null;
            else if (string.IsNullOrWhiteSpace(dataAutentication.UserName)
                || string.IsNullOrWhiteSpace(dataAutentication.Password)
                || string.IsNullOrWhiteSpace(dataAutentication.applicationId))
                return null;

            var authenticationRequestData = new DadosAutenticacao
            {
                UserName = dataAutentication.UserName,
                Password = UtilCommon.DecriptyPassword(dataAutentication.Password),
                Application = dataAutentication.applicationId,
                PublicKey = dataAutentication.PublicKey,
                AuthenticationPayload = dataAutentication.AuthenticationPayload
            };
            // Any value other than 1, including 0, leaves every proxy field at its default.
            if (dataAutentication.Proxy_Utiliza != 1)
                return authenticationRequestData;


            authenticationRequestData.ProxyUtiliza = true;
            authenticationRequestData.ProxyPorta = dataAutentication.Proxy_Porta;
            authenticationRequestData.ProxyDominioUsuario = dataAutentication.Proxy_Dominio_Usuario;
            authenticationRequestData.ProxyServidor = dataAutentication.Proxy_Servidor;
            authenticationRequestData.ProxyUsuario = dataAutentication.Proxy_Usuario;

            // An empty proxy password is left unset instead of being passed to the decrypt helper.
            if (!string.IsNullOrEmpty(dataAutentication.Proxy_Senha_Usuario))
            {

                authenticationRequestData.ProxySenhaUsuario = UtilCommon.DecriptyPassword(dataAutentication.Proxy_Senha_Usuario);
            }
            return authenticationRequestData;

        }
        /// <summary>
        /// This does the same checks and mapping as BuscaDadosAutenticacaoAsync, but into
        /// DataAutorizacaoBll, which carries no PublicKey or AuthenticationPayload.
        /// </summary>
        public async Task<DataAutorizacaoBll> BuscaDadosAutorizacaoAsync()
        {
            Autenticacao autentication = await this.GetAutenticacaoWithoutDecryptAsync();
            if (autentication == null)
                return null;
            if (string.IsNullOrWhiteSpace(autentication.UserName) ||
               string.IsNullOrWhiteSpace(autentication.Password) ||
               string.IsNullOrWhiteSpace(autentication.applicationId))
                return null;

            var authenticationRequestData = new DataAutorizacaoBll
            {
                userName = autentication.UserName,
                password = UtilCommon.DecriptyPassword(autentication.Password),
                application = autentication.applicationId
            };
            if (autentication.Proxy_Utiliza != 1)
                return authenticationRequestData;
            authenticationRequestData.proxyUtiliza = true;
            authenticationRequestData.proxyPorta = autentication.Proxy_Porta;
            authenticationRequestData.proxyDominioUsuario = autentication.Proxy_Dominio_Usuario;
            authenticationRequestData.proxyServidor = autentication.Proxy_Servidor;
            authenticationRequestData.proxyUsuario = autentication.Proxy_Usuario;

            if (!string.IsNullOrEmpty(autentication.Proxy_Senha_Usuario))
            {

                authenticationRequestData.proxySenhaUsuario = UtilCommon.DecriptyPassword(autentication.Proxy_Senha_Usuario);
            }
            return authenticationRequestData;


        }
        /// <summary>
        /// Returns the first record exactly as stored, with no password decryption; callers above
        /// treat a null result as no record.
        /// </summary>
        public async Task<Autenticacao> GetAutenticacaoWithoutDecryptAsync()
        {
          return await base.FirstOrDefaultAsync();

        }
        /// <summary>
        /// Calls the base update and skips the encrypting override, so the password fields are
        /// saved exactly as given.
        /// </summary>
        public async Task SaveAuthenticationWithoutEncryptAsync(Autenticacao autenticacao)
        {
         await base.UpdateAsync(autenticacao);
        }
        /// <summary>
        /// Overwrites the entity's password fields in place with their encrypted form, so the
        /// caller's object holds encrypted values afterwards and would be encrypted again if passed
        /// a second time. Null or empty passwords are saved unchanged.
        /// </summary>
        public async override Task UpdateAsync(Autenticacao entity)
        {
            if (!string.IsNullOrEmpty(entity.Password))
                 entity.Password = CryptographyHelper.Encrypt(entity.Password);

            if (!string.IsNullOrEmpty(entity.Proxy_Senha_Usuario))
                entity.Proxy_Senha_Usuario = CryptographyHelper.Encrypt(entity.Proxy_Senha_Usuario);


            await base.UpdateAsync(entity);
        }
    }
}
