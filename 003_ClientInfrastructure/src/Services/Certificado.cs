/*
 * Fetches an issuer's certificate and stores it, encrypted, in the Certificado repository, keyed
 * by the first eight characters of the CNPJ. GetCertificadoFromEmissorAsync picks the source: a
 * remote download when an RSA-encrypted password is present, or local hybrid encryption of the
 * certificate already held in DadosEmissor. Both paths first ask ShouldStopExecutionAsync whether
 * a stored record already carries the same serial number. Both end in
 * EncryptAndSaveCertificadoAsync, which AES-encrypts the plain password with the record's
 * RSA-wrapped key and IV before upserting. DecryptCertificado later unwraps that key and IV with
 * the private key to recover the content.
 */
using Client.VALNENEX.Domains;
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Infrastructure.Interfaces.Repositories;
using MidaZa.Domain.Models.Config;
using System;
using System.Text;
using System.Threading.Tasks;
using Client.Infrastructure.Interfaces.Services;
using System.Linq;
using MidaZa.Domain.Helpers;
using MidaZa.Common.Infrastructure;
using Client.Common.Models.Certificado;

namespace Client.Infrastructure.Services
{
    public class Certificado : ICertificado
    {
        /// <summary>
        /// Collaborators injected once through the constructor: the unit of work for repositories,
        /// the RSA and AES helpers, and the HTTP client used for the download.
        /// </summary>
        private IUnitOfWork _unitOfWork;
        private IRsaCriptografy _rsaCriptografy;
        private IAesCriptografy _aesCriptografy;
        private IHttpClientEvo _httpClientEvo;

        public Certificado(IUnitOfWork unitOfWork, IRsaCriptografy rsaCriptografy, IAesCriptografy aesCriptografy, IHttpClientEvo httpClientEvo)
        {
            _unitOfWork = unitOfWork;
            _rsaCriptografy = rsaCriptografy;
            _aesCriptografy = aesCriptografy;
            _httpClientEvo = httpClientEvo;
        }

        /// <summary>
        /// Returns true only when a record exists for this root and its NumeroSerie equals the
        /// issuer's. Setting updateCertificate forces false, so a refresh always proceeds. Example:
        /// stored "100" and issuer "100" gives true and the caller stops; issuer "101" gives false
        /// and the record is overwritten.
        /// </summary>
        private async Task<bool> CertificadoExistsAsync(string cnpjRaiz, string numeroSerie, bool updateCertificate)
        {
            if (updateCertificate)
            {
                return false;
            }

            var certificadoExists = await _unitOfWork.CertificadoRepository.FirstOrDefaultAsync(
                x => x.CNPJRaiz == cnpjRaiz);

            return certificadoExists != null && certificadoExists.NumeroSerie == numeroSerie;
        }

        private async Task<CertificadoResponse> DownloadCertificadoAsync(string cnpj, string password, string publicKey)
        {
            // The base URL is the URL field of the first Comunicacao record; Api below names the
            // endpoint called on it.
            var url = await _unitOfWork.ComunicacaoRepository.FirstOrDefaultAsync();

            // The password is sent in the form produced by GenerateSHAPassword, not as the plain
            // text the caller received.
            password = _rsaCriptografy.GenerateSHAPassword(password);

            var certificadoRequest = new CertificadoRequest
            {
                Cnpj = cnpj,
                Password = password,
                PublicKey = publicKey
            };

            var httpClientData = new HttpClientData
            {
                Api = "certificadomanager/download?api-version=2",
                FullUrl = url.URL,
                TimeOutSeconds = 30
            };

            var response = await _httpClientEvo.PostAsync(httpClientData, certificadoRequest);
            // HTTP failures surface here, before deserialization is attempted.
            HttpResponseHelper.EnsureSuccess(response);

            var certificado = JsonSerializerHelper.Deserialize<CertificadoResponse>(response);

            // A response that passed the HTTP check but carries a non-blank error field is still
            // treated as a failed download.
            if (!string.IsNullOrWhiteSpace(certificado.error))
            {
                throw new InvalidOperationException(
                    "Falha no download do certificado. Erro: " + certificado.error);
            }

            return certificado;
        }

        /// <summary>
        /// Unwraps the response's chave and vetor with the RSA private key, opened with
        /// SHApassword. It then uses them as AES key and IV to encrypt the plain certificate
        /// password, so the saved Senha depends on the same key material stored with the content.
        /// </summary>
        private async Task EncryptAndSaveCertificadoAsync(SecurityKeys securityKeys,
            CertificadoResponse certificado, string cnpj, string passwordDecrypt)
        {
            var key = _rsaCriptografy.DecryptRsa(
                Convert.FromBase64String(securityKeys.PrivateKey),
                Convert.FromBase64String(certificado.chave),
                securityKeys.SHApassword);

            var iv = _rsaCriptografy.DecryptRsa(
                Convert.FromBase64String(securityKeys.PrivateKey),
                Convert.FromBase64String(certificado.vetor),
                securityKeys.SHApassword);

            byte[] senhaEncrypted = _aesCriptografy.AesEncrypt(passwordDecrypt, key, iv);
            // Senha is stored as Base64, and the record is keyed by the first eight characters of
            // cnpj.
            await SaveCertificadoAsync(certificado, cnpj.Substring(0, 8), Convert.ToBase64String(senhaEncrypted));
        }

        /// <summary>
        /// Download path: the issuer's password arrives RSA-encrypted in SenhaCertificadoEncrypt
        /// and is decrypted to UTF-8 text. That text is both sent to the server in hashed form and
        /// re-encrypted for storage.
        /// </summary>
        private async Task GetCertificadoAsync(string cnpj, DadosEmissor dadosEmissor, SecurityKeys securityKeys,
            bool updateCertificate)
        {
            // Nothing is fetched when a record with the same serial number already exists, unless
            // updateCertificate is set.
            if (await ShouldStopExecutionAsync(cnpj, dadosEmissor, updateCertificate))
            {
                return;
            }

            try
            {
                byte[] passwordDecrypt = _rsaCriptografy.DecryptRsa(Convert.FromBase64String(securityKeys.PrivateKey),
                        Convert.FromBase64String(dadosEmissor.SenhaCertificadoEncrypt), securityKeys.SHApassword);

                string passwordDecryptString = Encoding.UTF8.GetString(passwordDecrypt);
                var certificado = await DownloadCertificadoAsync(cnpj, passwordDecryptString, securityKeys.PublicKey);
                await EncryptAndSaveCertificadoAsync(securityKeys, certificado, cnpj, passwordDecryptString);
            }
            catch (Exception ex)
            {
                // Any failure from decryption, download or save reaches callers as
                // InvalidOperationException, with the cause kept as InnerException.
                throw new InvalidOperationException("Erro ao obter o certificado.", ex);
            }
        }

        /// <summary>
        /// Upsert by CNPJRaiz: the first matching record has its five certificate fields replaced;
        /// otherwise a new record is added with the root set.
        /// </summary>
        private async Task SaveCertificadoAsync(CertificadoResponse certificado, string cnpjRaiz, string senha)
        {
            var certificadoVALNENEX = await _unitOfWork.CertificadoRepository.FirstOrDefaultAsync(
               x => x.CNPJRaiz == cnpjRaiz);

            if (certificadoVALNENEX != null)
            {
                certificadoVALNENEX.Conteudo = certificado.conteudo;
                certificadoVALNENEX.Chave = certificado.chave;
                certificadoVALNENEX.Vetor = certificado.vetor;
                certificadoVALNENEX.Senha = senha;
                certificadoVALNENEX.NumeroSerie = certificado.numeroSerie;

                await _unitOfWork.CertificadoRepository.UpdateAsync(certificadoVALNENEX);
            }
            else
            {
                certificadoVALNENEX = new VALNENEX.Domains.Certificado 
                { 
                    Chave = certificado.chave,
                    Conteudo = certificado.conteudo,
                    NumeroSerie = certificado.numeroSerie,
                    Vetor = certificado.vetor,
                    CNPJRaiz = cnpjRaiz,
                    Senha = senha
                };

                await _unitOfWork.CertificadoRepository.AddAsync(certificadoVALNENEX);
            }
        }
        /// <summary>
        /// Derives the root from the first eight characters, e.g. "12345678000190" gives
        /// "12345678". A cnpj shorter than eight characters makes Substring throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private async Task<bool> ShouldStopExecutionAsync(string cnpj, DadosEmissor dadosEmissor,
            bool updateCertificate)
        {
            string cnpjRaiz = cnpj.Substring(0, 8);
            return await CertificadoExistsAsync(cnpjRaiz, dadosEmissor.NumeroSerieCertificado, updateCertificate);
        }

        /// <summary>
        /// Requires Chave, Conteudo, NumeroSerie and Vetor to be non-empty and throws
        /// ArgumentException otherwise; Senha is not checked. It unwraps key and IV with the
        /// private key exactly as EncryptAndSaveCertificadoAsync does, then AES-decrypts the Base64
        /// content and returns the result.
        /// </summary>
        public string DecryptCertificado(VALNENEX.Domains.Certificado certificado, SecurityKeys securityKeys)
        {
            if (certificado == null || string.IsNullOrEmpty(certificado.Chave) || string.IsNullOrEmpty(certificado.Conteudo) || string.IsNullOrEmpty(certificado.NumeroSerie) || string.IsNullOrEmpty(certificado.Vetor))
            {
                throw new ArgumentException("Certificado inválido: todos os campos devem estar preenchidos.");
            }

            var key = _rsaCriptografy.DecryptRsa(
               Convert.FromBase64String(securityKeys.PrivateKey),
               Convert.FromBase64String(certificado.Chave),
               securityKeys.SHApassword);

            var iv = _rsaCriptografy.DecryptRsa(
                Convert.FromBase64String(securityKeys.PrivateKey),
                Convert.FromBase64String(certificado.Vetor),
                securityKeys.SHApassword);

            byte[] conteudo = Convert.FromBase64String(certificado.Conteudo);

            var conteudoDecrypt = _aesCriptografy.AesDecrypt(conteudo, key, iv);

            return conteudoDecrypt;
        }

        /// <summary>
        /// SenhaCertificadoEncrypt takes precedence: when it is non-null, the download path runs
        /// and returns even if Certificado is also set. Only when it is null and Certificado is
        /// non-null does the local path run; with both null, nothing happens. updateCertificate
        /// reaches only the download path.
        /// </summary>
        public async Task GetCertificadoFromEmissorAsync(DadosEmissor dadosemissormid, SecurityKeys securityKeys, string cnpj, bool updateCertificate)
        {
            if (dadosemissormid.SenhaCertificadoEncrypt != null)
            {
                await GetCertificadoAsync(cnpj,
                    dadosemissormid,
                    securityKeys,
                    updateCertificate);
                return;
            }

            if (dadosemissormid.Certificado != null)
            {
                await GetCertificadoOnRenrilixAsync(dadosemissormid, securityKeys, cnpj);
            }
        }

        public async Task GetCertificadoOnRenrilixAsync(DadosEmissor dadosEmissor, SecurityKeys securityKeys, string cnpj)
        {
            // Always passes false, so this path never replaces a stored record whose serial number
            // matches the issuer's.
            if (await ShouldStopExecutionAsync(cnpj, dadosEmissor, false))
            {
                return;
            }

            try
            {
                (byte[] encryptedData, byte[] encryptedAesKey, byte[] iv)
                    = HybridCryptographyHelper.HybridEncrypt(
                        Convert.FromBase64String(securityKeys.PublicKey), 
                        dadosEmissor.Certificado);
                
                // The hybrid result is packed into a CertificadoResponse, the same shape the
                // download returns, so EncryptAndSaveCertificadoAsync stores both sources alike.
                CertificadoResponse certificado = new CertificadoResponse
                {
                    numeroSerie = dadosEmissor.NumeroSerieCertificado,
                    conteudo = Convert.ToBase64String(encryptedData),
                    chave = Convert.ToBase64String(encryptedAesKey),
                    vetor = Convert.ToBase64String(iv)
                };

                // Here the password comes from SenhaCertificado through
                // CryptographyHelper.Decrypt, not from the RSA-encrypted field used by the
                // download path.
                var passwordDecrypt = CryptographyHelper.Decrypt(dadosEmissor.SenhaCertificado);

                await EncryptAndSaveCertificadoAsync(securityKeys, certificado ,cnpj, passwordDecrypt);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Erro ao obter o certificado.", ex);
            }
        }
    }
}
