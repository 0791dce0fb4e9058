/*
 * Keeps one encrypted certificate per CNPJ root, taken as the first eight characters, in the
 * Certificado repository. The certificate is either downloaded from a remote service or built from
 * issuer data already held locally. Both public entry points skip the work when the stored record
 * for that root already has the issuer's serial number, unless an update is forced. The recovered
 * certificate password is AES-encrypted with the certificate's own key and IV, which are first
 * RSA-decrypted with the issuer's SecurityKeys. DecryptCertificado reverses that layout to return
 * the content.
 */
using Client.VALNENEX;
using Client.VALNENEX.Interface;
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Common.Models.Certificado;
using Microsoft.EntityFrameworkCore;
using MidaZa.Common.Infrastructure;
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Models.Config;
using System.Security.Cryptography.X509Certificates;

namespace Client.Common.Infrastructure
{
    public class Certificado : ICertificado
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly IRsaCriptografy _rsaCriptografy;
        private readonly IAesCriptografy _aesCriptografy;
        private readonly IHttpClientEvo _httpClientEvo;

        public Certificado(IUnitOfWork unitOfWork, IRsaCriptografy rsaCriptografy, IAesCriptografy aesCriptografy, IHttpClientEvo httpClientEvo)
        {
            _unitOfWork = unitOfWork;
            _rsaCriptografy = rsaCriptografy;
            _aesCriptografy = aesCriptografy;
            _httpClientEvo = httpClientEvo;
        }

        /// <summary>
        /// Returns true only when the first stored record for this root has the same serial number.
        /// Forcing an update returns false without querying, so the caller fetches the certificate
        /// again.
        /// </summary>
        private bool CertificadoExists(string cnpjRaiz, string numeroSerie, bool updateCertificate)
        {
            if (updateCertificate)
            {
                return false;
            }

            var certificado = _unitOfWork
                .GetRepository<VALNENEX.Certificado>()
                .FindQuery()
                .AsNoTracking()
                .FirstOrDefault(x => x.CNPJRaiz == cnpjRaiz);

            return certificado != null && certificado.NumeroSerie == numeroSerie;
        }

        private async Task<CertificadoResponse> DownloadCertificadoAsync(string cnpj, string password, string publicKey)
        {
            // Takes the service base URL from the first Comunicacoes row. If there is no row,
            // comunicacoes is null and reading URL throws NullReferenceException.
            var comunicacoes = _unitOfWork.GetRepository<VALNENEX.Comunicacoes>()
                .FindQuery()
                .AsNoTracking()
                .FirstOrDefaultAsync()
                .GetAwaiter()
                .GetResult();

            // The password is sent as its SHA-256 digest, written as 64 lowercase hex characters,
            // and not as the plain value.
            password = _rsaCriptografy.GenerateSHAPassword(password);

            var request = new CertificadoRequest()
            {
                Cnpj = cnpj,
                Password = password,
                PublicKey = publicKey
            };

            var requestHttpClientData = new Models.HttpClientData()
            {
                Api = "certificadomanager/download?api-version=2",
                FullUrl = comunicacoes.URL,
                TimeOutSeconds = 30
            };

            // Every failure in this block reaches the caller as a new InvalidOperationException,
            // with the cause as its inner exception. This covers a throw from EnsureSuccess and
            // the service-reported error raised just below.
            try
            {
                var response = await _httpClientEvo.PostAsync(requestHttpClientData, request);
                HttpResponseHelper.EnsureSuccess(response);
                var dataResponse = JsonSerializerHelper.Deserialize<CertificadoResponse>(response);

                // The service can answer successfully and still report a problem in its error
                // field, so any non-blank value becomes an exception.
                if (!string.IsNullOrWhiteSpace(dataResponse.error))
                {
                    throw new InvalidOperationException($"Falha no download do certificado. Erro: {dataResponse.error}");
                }

                return dataResponse;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Falha no download do certificado.", ex);
            }
        }

        /// <summary>
        /// The key and IV arrive RSA-encrypted under the issuer's public key and are decrypted here
        /// with the private key. The password is then AES-encrypted with the same key and IV that
        /// DecryptCertificado later uses for the content.
        /// </summary>
        private void EncryptAndSaveCertificado(SecurityKeys securityKeys, CertificadoResponse certificado, string cnpj, string passwordDecrypt)
        {
            var certificadoKeyDecrypt = _rsaCriptografy.DecryptRsa(Convert.FromBase64String(securityKeys.PrivateKey), Convert.FromBase64String(certificado.chave), securityKeys.SHApassword);
            var certificadoVetorDecrypt = _rsaCriptografy.DecryptRsa(Convert.FromBase64String(securityKeys.PrivateKey), Convert.FromBase64String(certificado.vetor), securityKeys.SHApassword);
            var passwordAESEncrypt = _aesCriptografy.AesEncrypt(passwordDecrypt, certificadoKeyDecrypt, certificadoVetorDecrypt);

            // The AES output is stored as Base64 in Senha, under the root made of the first eight
            // characters.
            SaveCertificado(certificado, cnpj[..8], Convert.ToBase64String(passwordAESEncrypt));
        }

        /// <summary>
        /// Works as an upsert by CNPJ root: an existing record has its certificate fields and
        /// password overwritten, and otherwise a new record is added. The row is read with
        /// AsNoTracking, so the edits reach the store only through the explicit UpdateAsync call.
        /// </summary>
        private void SaveCertificado(CertificadoResponse certificado, string cnpjRaiz, string senha)
        {
            var dataCertificado = _unitOfWork.GetRepository<VALNENEX.Certificado>()
                .FindQuery()
                .AsNoTracking()
                .FirstOrDefault(x => x.CNPJRaiz == cnpjRaiz);

            if (dataCertificado != null)
            {
                dataCertificado.Conteudo = certificado.conteudo;
                dataCertificado.Chave = certificado.chave;
                dataCertificado.Vetor = certificado.vetor;
                dataCertificado.Senha = senha;
                dataCertificado.NumeroSerie = certificado.numeroSerie;

                _unitOfWork.GetRepository<VALNENEX.Certificado>()
                    .UpdateAsync(dataCertificado);
                return;
            }

            dataCertificado = new VALNENEX.Certificado()
            {
                Chave = certificado.chave,
                Conteudo = certificado.conteudo,
                NumeroSerie = certificado.numeroSerie,
                Vetor = certificado.vetor,
                CNPJRaiz = cnpjRaiz,
                Senha = senha
            };

            _unitOfWork.GetRepository<VALNENEX.Certificado>()
                .AddAsync(dataCertificado);
        }

        private bool ShouldStopExecution(string cnpj, DadosEmissor dadosEmissor, bool updateCertificate)
        {
            // For example, "12345678000199" gives the root "12345678". A cnpj shorter than eight
            // characters throws ArgumentOutOfRangeException.
            var cnpjRaiz = cnpj[..8];

            return CertificadoExists(cnpjRaiz, dadosEmissor.NumeroSerieCertificado, updateCertificate);
        }

        /// <summary>
        /// Places the private key in the machine key store. Bad Base64, a wrong password or
        /// unreadable data all surface as a single InvalidOperationException.
        /// </summary>
        protected static X509Certificate2 TransformX509Certificate(string certificado, string password)
        {
            try
            {
                return new X509Certificate2(Convert.FromBase64String(certificado), password, X509KeyStorageFlags.MachineKeySet);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Falha ao transformar o certificado.", ex);
            }
        }

        public string DecryptCertificado(VALNENEX.Certificado certificado, SecurityKeys securityKeys)
        {
            // All four stored fields are required. An empty string counts as missing, but
            // whitespace does not.
            if (certificado is null
                || string.IsNullOrEmpty(certificado.Chave)
                || string.IsNullOrEmpty(certificado.Conteudo)
                || string.IsNullOrEmpty(certificado.NumeroSerie)
                || string.IsNullOrEmpty(certificado.Vetor))
            {
                throw new ArgumentException("Certificado inválido: todos os campos devem estar preenchidos.");
            }

            var certificadoKeyDecrypt = _rsaCriptografy.DecryptRsa(
                Convert.FromBase64String(securityKeys.PrivateKey),
                Convert.FromBase64String(certificado.Chave),
                securityKeys.SHApassword);

            var certificadoVetorDecrypt = _rsaCriptografy.DecryptRsa(
                Convert.FromBase64String(securityKeys.PrivateKey),
                Convert.FromBase64String(certificado.Vetor),
                securityKeys.SHApassword);

            // The content is stored as Base64. It only decrypts with the SecurityKeys that were in
            // use when the record was saved, because the key and IV come from the two RSA
            // decryptions above.
            var certificadoConteudoBytes = Convert.FromBase64String(certificado.Conteudo);

            return _aesCriptografy.AesDecrypt(certificadoConteudoBytes, certificadoKeyDecrypt, certificadoVetorDecrypt);
        }

        public void GetCertificado(string cnpj, DadosEmissor dadosEmissor, SecurityKeys securityKeys, bool updateCertificate)
        {
            if (ShouldStopExecution(cnpj, dadosEmissor, updateCertificate))
            {
                return;
            }

            try
            {
                // SenhaCertificadoEncrypt holds the password RSA-encrypted under the issuer's
                // public key, and the decrypted bytes are read as UTF-8 text.
                var decryptObservacao = _rsaCriptografy.DecryptRsa(Convert.FromBase64String(securityKeys.PrivateKey), Convert.FromBase64String(dadosEmissor.SenhaCertificadoEncrypt), securityKeys.SHApassword);
                var decryptPassword = System.Text.Encoding.UTF8.GetString(decryptObservacao);

                // The method blocks on the async download so that it can keep a synchronous
                // signature.
                var response = DownloadCertificadoAsync(cnpj, decryptPassword, securityKeys.PublicKey).GetAwaiter().GetResult();

                EncryptAndSaveCertificado(securityKeys, response, cnpj, decryptPassword);
            }
            catch (Exception ex)
            {
                // A download failure arrives here already wrapped and is wrapped once more, so the
                // original cause sits two levels down in InnerException.
                throw new InvalidOperationException("Erro ao obter o certificado.", ex);
            }
        }

        /// <summary>
        /// Builds the record from certificate data already held in dadosEmissor instead of
        /// downloading it, and never forces an update.
        /// </summary>
        public void GetCertificadoOnRenrilix(DadosEmissor dadosEmissor, SecurityKeys securityKeys, string cnpj)
        {
            if (ShouldStopExecution(cnpj, dadosEmissor, false))
            {
                return;
            }

            try
            {
                // HybridEncrypt returns content, key and IV shaped like a downloaded
                // CertificadoResponse, with the key and IV encrypted under the public key.
                // EncryptAndSaveCertificado then RSA-decrypts them with the private key.
                var (contentEncrypt, keyEncrypt, vetorEncrypt) = HybridCryptographyHelper.HybridEncrypt(Convert.FromBase64String(securityKeys.PublicKey), dadosEmissor.Certificado);

                var certificado = new CertificadoResponse()
                {
                    numeroSerie = dadosEmissor.NumeroSerieCertificado,
                    conteudo = Convert.ToBase64String(contentEncrypt),
                    chave = Convert.ToBase64String(keyEncrypt),
                    vetor = Convert.ToBase64String(vetorEncrypt)
                };
                // Here the password comes from SenhaCertificado through CryptographyHelper, not
                // through RSA.
                var passwordDecrypt = CryptographyHelper.Decrypt(dadosEmissor.SenhaCertificado);

                EncryptAndSaveCertificado(securityKeys, certificado, cnpj, passwordDecrypt);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Erro ao obter o certificado.", ex);
            }
        }
    }
}
