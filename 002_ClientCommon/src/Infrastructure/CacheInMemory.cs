/*
 * Builds and refreshes the in-memory cache entries an issuer needs, and can persist some of them
 * to a database table instead. GenerateDadosEmissorAsync is the main entry point. It calls
 * ThereIsNoCacheAsync to decide whether to skip, then writes the issuer record either to memory or
 * to the database. After that it writes the technical-responsible, per-UF flag, schema version,
 * service URL, token and certificate entries through the private Generate helpers. A shared
 * "ValuesInCache" entry records which store the last build used, and later checks read it to
 * choose where to look. Smaller public methods read, set and remove single entries and keep the
 * environment flag.
 */
using Client.VALNENEX;
using Client.VALNENEX.Interface;
using Client.VALNENEX.Model;
using MidaZa.Domain.Helpers;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Common.Models.Certificado;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;

namespace Client.Common.Infrastructure
{
    /// <summary>
    /// Every entry written through CreateEntry is committed when its `using` scope ends, so each
    /// value and expiration is set before disposal.
    /// </summary>
    public class CacheInMemory : ICacheInMemory
    {
        private readonly IMemoryCache _cache;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IServiceProvider _serviceProvider;

        /// <summary>
        /// Default lifetime used only by the SetCache overload without an explicit expiration.
        /// </summary>
        private int _expirationTimeSeconds;
        /// <summary>
        /// Titles stored with the per-UF flag entries built in GenerateDadosEmissorAsync; the cache
        /// keys themselves come from ParametroConfig.
        /// </summary>
        private const string utilizaNt2019001 = "UtilizaNT2019_001";
        private const string utilizaNt2021004 = "UtilizaNT2021_004";
        private const string utilizaNt2023004 = "UtilizaNT2023_004";
        private const string utilizaNt2024003 = "UtilizaNT2024_003";
        private const string utilizaNt2025001 = "Utiliza_NT_2025_001_QrCode3";
        private const string utilizaNt2025002 = "UtilizaNT2025_002";
        private const string utilizaNt2025002v120 = "Utiliza_NT_2025_002_v1_20";
        private const string utilizaNt2025002v130 = "Utiliza_NT_2025_002_v1_30";

        public CacheInMemory(IMemoryCache memoryCache, IUnitOfWork unitOfWork, IServiceProvider serviceProvider, int expirationTimeSeconds)
        {
            _cache = memoryCache;
            _unitOfWork = unitOfWork;
            _serviceProvider = serviceProvider;
            _expirationTimeSeconds = expirationTimeSeconds;
        }

        /// <summary>
        /// Fills CsrtList only when ID_CSRT has a value; otherwise the list stays as the object
        /// left it. The id is left-padded to two characters, so 1 becomes "01" and 12 stays "12",
        /// while 123 is kept as "123".
        /// </summary>
        private static void GenerateDadosCsrt(ResponsavelTecnico responsavelTecnico, SolucaoCacheValue solucaoCacheValue, string uf)
        {
            if (responsavelTecnico.ID_CSRT == null)
            {
                return;
            }
            solucaoCacheValue.CsrtList = new List<DadosCsrt> {
                    new DadosCsrt {
                        IdSefaz = responsavelTecnico.ID_CSRT.Value.ToString().PadLeft(2, '0'),
                        Csrt = responsavelTecnico.CSRT,
                        Uf = uf,
                    }
                };
        }

        /// <summary>
        /// Decrypts the issuer's certificate through CheckCertificadoAsync and stores it, unless
        /// that call reports it as already cached or not found. The target is the database when the
        /// server-access flag is set, otherwise memory.
        /// </summary>
        private async Task GenerateCertificadoAsync(string cnpj, bool indicaAcessoServidor)
        {
            string certificadoKey = CacheKeyNameBuilder.GenerateCertificadoKey(cnpj);
            (bool ativoNoCache,
             byte[] conteudoValue,
             string senhaValue,
             string numeroSerieValue) = await CheckCertificadoAsync(cnpj, certificadoKey);

            // True both when the key is already in memory and when no certificate row exists, so
            // either case leaves nothing to write.
            if (ativoNoCache)
            {
                return;
            }

            var certificadoCacheValue = new MidaZa.Domain.Models.Config.Certificado
            {
                NumeroSerie = numeroSerieValue,
                Conteudo = conteudoValue,
                Senha = senhaValue
            };

            // In server-access mode the certificate is serialized to JSON and upserted under the
            // same key, and no memory entry is made.
            if (indicaAcessoServidor)
            {
                var data = JsonConvertHelper.Serialize<MidaZa.Domain.Models.Config.Certificado>(certificadoCacheValue);
                await SaveDataInDatabaseAsync(certificadoKey, data);

                return;
            }

            using var entryCacheInMemory = _cache.CreateEntry(certificadoKey);

            entryCacheInMemory.Value = certificadoCacheValue;
            // Uses a fixed 24-hour sliding window (86400 s), independent of the prazoSegundos used
            // by the other entries.
            entryCacheInMemory.SlidingExpiration = TimeSpan.FromSeconds(86400);
        }

        /// <summary>
        /// Stores one flag as a title/value pair; the value is whatever ToString produced on the
        /// issuer field, for example "True" or "1".
        /// </summary>
        private void GenerateParametroUtilizaNT(string key, string titulo, string valor, int prazoSegundos)
        {
            var parametroCacheValue = new ParametroCacheValue
            {
                Titulo = titulo,
                Valor = valor
            };

            using var cacheEntry = _cache.CreateEntry(key);

            cacheEntry.Value = parametroCacheValue;
            cacheEntry.SlidingExpiration = TimeSpan.FromSeconds(prazoSegundos);
        }

        /// <summary>
        /// Rebuilds the solution entry for idSolucao from the first technical responsible in the
        /// list. Only that first item is used, and any others are ignored.
        /// </summary>
        private void GenerateResponsavelTecnico(DadosEmissor dadosEmissor, int idSolucao, int prazoSegundos)
        {
            string keySolucaoCache = CacheKeyNameBuilder.GenerateSolucaoKey(idSolucao);

            // Removed first so that an issuer whose list is now null or empty ends up with no
            // stale entry.
            _cache.Remove(keySolucaoCache);

            var responsavelTecnico = dadosEmissor.ResponsavelTecnicoList?.FirstOrDefault();
            if (responsavelTecnico == null)
                return;

            var solucaoCacheValue = new SolucaoCacheValue
            {
                Id = idSolucao,
                ResponsavelTecnico = new DadosResponsavelTecnico()
            };

            solucaoCacheValue.ResponsavelTecnico.CnpjCpf = responsavelTecnico.CNPJ;
            solucaoCacheValue.ResponsavelTecnico.Contato = responsavelTecnico.Contato;
            solucaoCacheValue.ResponsavelTecnico.Email = responsavelTecnico.Email;
            solucaoCacheValue.ResponsavelTecnico.Fone = responsavelTecnico.Fone;

            // Runs before the entry is created so CsrtList is already filled when the value is
            // committed.
            GenerateDadosCsrt(responsavelTecnico, solucaoCacheValue, dadosEmissor.UF);

            using var cacheEntry = _cache.CreateEntry(keySolucaoCache);
            cacheEntry.Value = solucaoCacheValue;
            cacheEntry.SlidingExpiration = TimeSpan.FromSeconds(prazoSegundos);
        }

        /// <summary>
        /// Refreshes the token keyed by document number and UF. The entry is cleared first and
        /// rewritten only when both the gov id and the token text are present.
        /// </summary>
        private void GenerateToken(DadosEmissor dadosEmissor, int prazoSegundos)
        {
            string keyTokenCache = CacheKeyNameBuilder.GenerateTokenKey(dadosEmissor.CnpjCpf, dadosEmissor.UF);

            _cache.Remove(keyTokenCache);

            if (dadosEmissor.IdTokenGov == null)
                return;

            if (string.IsNullOrEmpty(dadosEmissor.Token))
                return;

            var tokenCacheValue = new Token
            {
                IdGov = dadosEmissor.IdTokenGov.Value,
                Valor = dadosEmissor.Token,
            };

            using var cacheEntry = _cache.CreateEntry(keyTokenCache);
            cacheEntry.Value = tokenCacheValue;
            cacheEntry.SlidingExpiration = TimeSpan.FromSeconds(prazoSegundos);
        }

        /// <summary>
        /// Writes the UF schema version entry every time, even when versaoUf is null or empty. The
        /// minimum-version entry is cleared and rewritten only when menorVersao is non-empty.
        /// </summary>
        private void GenerateVersaoSchema(string uf, string versaoUf, string menorVersao, int prazoSegundos)
        {
            string key = CacheKeyNameBuilder.GenerateParametroKey(ParametroConfig.AsVersaoSchema(uf));
            var parametroCacheValue = new ParametroCacheValue
            {
                Titulo = "Versão Schema UF",
                Valor = versaoUf
            };

            // A block-scoped using commits this entry before `key` is reassigned and the second
            // entry is created.
            using (var cacheEntry = _cache.CreateEntry(key))
            {
                cacheEntry.Value = parametroCacheValue;
                cacheEntry.SlidingExpiration = TimeSpan.FromSeconds(prazoSegundos);
            }

            key = CacheKeyNameBuilder.GenerateParametroKey(ParametroConfig.AsMinimaVersaoSchema(uf));
            _cache.Remove(key);

            if (string.IsNullOrEmpty(menorVersao))
                return;

            parametroCacheValue = new ParametroCacheValue
            {
                Titulo = "Menor Versão Schema UF",
                Valor = menorVersao
            };

            using var cacheEntry1 = _cache.CreateEntry(key);
            cacheEntry1.Value = parametroCacheValue;
            cacheEntry1.SlidingExpiration = TimeSpan.FromSeconds(prazoSegundos);
        }

        /// <summary>
        /// The service key is built from product, action, UF, environment and the given version, so
        /// each version gets its own entry. Ambiente is cast through int, which relies on the two
        /// enums sharing numeric values.
        /// </summary>
        private void GenerateWsSefazConfig(DadosEmissor dadosEmissor, string versao, int prazoSegundos)
        {
            var wsSefazConfig = new WsSefazConfig
            {
                Produto = TipoProduto.Nfe,
                SefazActionType = SefazAction.NfeAutorizacao,
                UF = dadosEmissor.UF,
                Version = versao,
                Enviroment = (SefazEnvironment)(int)dadosEmissor.Ambiente
            };

            string keyWsSefazCache = CacheKeyNameBuilder.GenerateWsSefazKey(wsSefazConfig);
            _cache.Remove(keyWsSefazCache);

            if (dadosEmissor.URLDanfeList == null)
                return;

            // Always picks the URL row whose VersaoSchema is "4.00", whatever `versao` is, so both
            // calls from GenerateDadosEmissorAsync store the same URLs under different keys.
            var danfeUrl = dadosEmissor.URLDanfeList.FirstOrDefault(x => x.VersaoSchema == "4.00");

            if (danfeUrl == null)
                return;

            var wsSefazCacheValue = new WsSefazCacheValue
            {
                UrlDanfe = danfeUrl.UrlDanfe,
                UrlDanfeConsulta = danfeUrl.UrlDanfeConsulta,
                UrlDanfeVersao = danfeUrl.VersaoQRCode
            };

            using var cacheEntry = _cache.CreateEntry(keyWsSefazCache);

            cacheEntry.Value = wsSefazCacheValue;
            cacheEntry.SlidingExpiration = TimeSpan.FromSeconds(prazoSegundos);
        }

        /// <summary>
        /// Upserts a row by EmissorKey. The lookup is untracked, and the found object is then
        /// passed to UpdateAsync.
        /// </summary>
        private async Task SaveDataInDatabaseAsync(string key, string dataValue)
        {

            var cacheDatabase = await _unitOfWork.GetRepository<CacheDatabase>()
                .FindQuery()
                .AsNoTracking()
                .FirstOrDefaultAsync(x => x.EmissorKey == key);

            if (cacheDatabase != null)
            {
                cacheDatabase.DataEmissor = dataValue;
                // Both branches set UpdateDatabase to false. ThereIsNoCacheAsync returns its
                // negation, so a row just written here makes the next verifying call skip the
                // rebuild.
                cacheDatabase.UpdateDatabase = false;
                await _unitOfWork.GetRepository<CacheDatabase>().UpdateAsync(cacheDatabase);
            }
            else
            {
                cacheDatabase = new CacheDatabase
                {
                    EmissorKey = key,
                    DataEmissor = dataValue,
                    UpdateDatabase = false,
                };

                await _unitOfWork.GetRepository<CacheDatabase>().AddAsync(cacheDatabase);
            }
        }

        /// <summary>
        /// Returns ativoNoCache = true with null data when the key is already in memory or no
        /// certificate row matches. Otherwise it returns false with the decrypted content, the
        /// re-encrypted password and the serial number.
        /// </summary>
        public async Task<(bool ativoNoCache,
                           byte[] conteudoValue,
                           string senhaValue,
                           string numeroSerieValue)> CheckCertificadoAsync(string cnpj, string certificadoKey)
        {
            if (_cache.TryGetValue(certificadoKey, out object _))
                return (true, null, null, null);

            // The crypto services are resolved from a scope that lives only for this call, so they
            // are disposed when it returns.
            using var scope = _serviceProvider.CreateScope();
            var rsaCryptography = scope.ServiceProvider.GetRequiredService<IRsaCriptografy>();
            var aesCriptography = scope.ServiceProvider.GetRequiredService<IAesCriptografy>();
            var certificado = scope.ServiceProvider.GetRequiredService<ICertificado>();

            // Matches on the first eight characters only, so any branch of the same root shares
            // one certificate; for example "11222333000144" gives "11222333". A string shorter
            // than eight characters makes the range throw.
            var cnpjRaiz = cnpj[0..8];
            var dadosCertificado = await _unitOfWork.GetRepository<Client.VALNENEX.Certificado>()
                                                    .FindQuery()
                                                    .AsNoTracking()
                                                    .FirstOrDefaultAsync(x => x.CNPJRaiz == cnpjRaiz);

            if (dadosCertificado == null)
                return (true, null, null, null);

            SecurityKeys securityKeys = new SecurityKeys();
            // For this one root the key set comes from constants; every other root gets keys from
            // GenerateKeysForEmissorAsync.
            if (cnpjRaiz.Equals("12345678000195"[0..8]))
            {
                securityKeys.SHApassword = "<SHA_PASSWORD_PLACEHOLDER>";
                securityKeys.PublicKey = "<PUBLIC_KEY_PLACEHOLDER>";
                securityKeys.PrivateKey = "<PRIVATE_KEY_PLACEHOLDER>";
            }
            else
            {
                securityKeys = await rsaCryptography.GenerateKeysForEmissorAsync(cnpjRaiz);
            }

            var conteudo = Convert.FromBase64String(certificado.DecryptCertificado(dadosCertificado, securityKeys));


            // The stored AES key and IV are RSA-encrypted and base64 text. Both are decrypted with
            // the private key and SHA password before the password can be decrypted.
            var chave = rsaCryptography.DecryptRsa(Convert.FromBase64String(securityKeys.PrivateKey),
                                                   Convert.FromBase64String(dadosCertificado.Chave),
                                                   securityKeys.SHApassword);

            var vetor = rsaCryptography.DecryptRsa(Convert.FromBase64String(securityKeys.PrivateKey),
                                                   Convert.FromBase64String(dadosCertificado.Vetor),
                                                   securityKeys.SHApassword);

            // The password is AES-decrypted and then passed through CryptographyHelper.Encrypt, so
            // the caller never receives it in the plain form produced by AesDecrypt.
            var senha = CryptographyHelper.Encrypt(aesCriptography.AesDecrypt(Convert.FromBase64String(dadosCertificado.Senha), chave, vetor));

            return (false, conteudo, senha, dadosCertificado.NumeroSerie);

        }

        /// <summary>
        /// DataAlteracao was set to build time plus prazoSegundos, so this returns true only while
        /// more than a minute of that window remains. With prazoSegundos 300, a check at 180 s
        /// compares 240 &lt; 300 and returns true, but at 270 s it compares 330 &gt; 300 and
        /// returns false.
        /// </summary>
        public bool ChecksIfIssuerExistsInCache(string emissorKey)
        {
            if (!_cache.TryGetValue(emissorKey, out DataEmissor dadosEmissorCache))
                return false;

            if (dadosEmissorCache.Pessoa.DataAlteracao > DateTime.Now.AddMinutes(1))
                return true;

            return false;
        }

        /// <summary>
        /// Returns false without writing anything when ThereIsNoCacheAsync reports a current copy.
        /// Otherwise it builds all entries and returns true. int.Parse on the IBGE code and the
        /// product loop run before the try, so failures there leave nothing to undo.
        /// </summary>
        public async Task<bool> GenerateDadosEmissorAsync(DadosEmissor dadosEmissor, bool indicaAcessoServidor, int prazoSegundos, bool verifyExists)
        {
            (bool canContinue,
             string emissorKey) = await ThereIsNoCacheAsync(verifyExists, dadosEmissor.CnpjCpf);

            // The first tuple item is true exactly when a still-valid copy exists, which is why
            // true leads to the early exit.
            if (canContinue)
                return false;

            //salva no cache emissor e pessoa
            int idSolucao = dadosEmissor.IdCadastroEmissor;
            var dataEmissor = new DataEmissor
            {
                Cadastro = new Cadastro()
                {
                    Inativo = dadosEmissor.Inativo == 1,
                    MotivoInativacao = dadosEmissor.MotivoInativacao
                },
                Pessoa = new Pessoa()
                {
                    IdSolucao = idSolucao,
                    NomeFantasia = dadosEmissor.NomeFantasia,
                    CNPJCPF = dadosEmissor.CnpjCpf,
                    RazaoSocialNome = dadosEmissor.RazaoSocial,
                    InscricaoEstadual = dadosEmissor.InscrEstadual,
                    InscricaoMunicipal = dadosEmissor.InscrMunicipal,
                    CodigoRegimeTributario = (int)dadosEmissor.CRT,
                    CNAE = dadosEmissor.CNAE,
                    DataAlteracao = DateTime.Now.AddSeconds(prazoSegundos),
                    DataCadastro = DateTime.Now,
                    Endereco = new Endereco()
                    {
                        Logradouro = dadosEmissor.Logradouro,
                        Numero = dadosEmissor.Numero,
                        Bairro = dadosEmissor.Bairro,
                        Cep = dadosEmissor.Cep,
                        CodigoIBGEMunicipio = int.Parse(dadosEmissor.CodMunicipioIBge),
                        Complemento = dadosEmissor.Complemento,
                        UF = dadosEmissor.UF,
                        DescMunicipio = dadosEmissor.DescMunicipio
                    },
                    Contato = new Contato()
                    {
                        CodigoArea = dadosEmissor.DDD,
                        Telefone = dadosEmissor.Telefone
                    }
                },
                Produtos = new List<Produto>()
            };

            // Ativo == 0 maps to inactive. Every product shares the issuer's environment, because
            // the per-product value is never read.
            foreach (var produto in dadosEmissor.Emissor_Situacao_ProdutosList)
            {
                dataEmissor.Produtos.Add(new Produto()
                {
                    Id = produto.Produto,
                    TipoAmbiente = (int)dadosEmissor.Ambiente,
                    Inativo = produto.Ativo == 0,
                    MotivoInativacao = produto.MotivoInativacao
                });
            }

            // Records which store this build used: true for memory, false for database. This entry
            // is disposed, and so committed, only when the method exits, including when the
            // exception is rethrown.
            using var entryCacheInMemory = _cache.CreateEntry("ValuesInCache");

            entryCacheInMemory.Value = !indicaAcessoServidor;
            entryCacheInMemory.SlidingExpiration = TimeSpan.FromSeconds(prazoSegundos);

            // Only the issuer record is rolled back on failure. Entries already written by the
            // helpers stay in the cache.
            try
            {
                if (indicaAcessoServidor)
                {
                    var data = JsonConvertHelper.Serialize<DataEmissor>(dataEmissor);
                    await SaveDataInDatabaseAsync(emissorKey, data);
                }
                else
                {
                    // This inner scope commits the issuer entry before the helpers run.
                    using var cacheEntry = _cache.CreateEntry(emissorKey);

                    cacheEntry.Value = dataEmissor;
                    cacheEntry.SlidingExpiration = TimeSpan.FromSeconds(prazoSegundos);
                }

                //id da solução (Responsável técnico)
                GenerateResponsavelTecnico(dadosEmissor, idSolucao, prazoSegundos);

                //UtilizaNT2021_004 (flag indica se é para utilizar a NT2021_004 na montagem do QRCode e UrlQrCodeURL)
                string cacheKey = CacheKeyNameBuilder.GenerateParametroKey(ParametroConfig.UtilizaNT2021_004(dataEmissor.Pessoa.Endereco.UF));
                // Each flag is keyed by the issuer's UF, so issuers sharing a UF overwrite each
                // other's flag with the latest values.
                GenerateParametroUtilizaNT(cacheKey, utilizaNt2021004, dadosEmissor.Utiliza_NT_2021_004.ToString(), prazoSegundos);

                //UtilizaNT2023_004 (flag para indica se o UF Utiliza a NT2023_004)
                cacheKey = CacheKeyNameBuilder.GenerateParametroKey(ParametroConfig.UtilizaNT2023_004(dataEmissor.Pessoa.Endereco.UF));
                GenerateParametroUtilizaNT(cacheKey, utilizaNt2023004, dadosEmissor.Utiliza_NT_2023_004.ToString(), prazoSegundos);

                //UtilizaNT2019_001 (flag para indica se o UF Utiliza a NT2019_001)
                cacheKey = CacheKeyNameBuilder.GenerateParametroKey(ParametroConfig.UtilizaNT2019_001(dataEmissor.Pessoa.Endereco.UF));
                GenerateParametroUtilizaNT(cacheKey, utilizaNt2019001, dadosEmissor.Utiliza_NT_2019_001.ToString(), prazoSegundos);

                //UtilizaNT2024_003 (flag para indica se o UF Utiliza a NT2024_003)
                cacheKey = CacheKeyNameBuilder.GenerateParametroKey(ParametroConfig.UtilizaNT2024_003(dataEmissor.Pessoa.Endereco.UF));
                GenerateParametroUtilizaNT(cacheKey, utilizaNt2024003, dadosEmissor.Utiliza_NT_2024_003.ToString(), prazoSegundos);

                // Same pattern as the flags above, here for the QR code 3 flag.
                cacheKey = CacheKeyNameBuilder.GenerateParametroKey(ParametroConfig.UtilizaNT2025_001(dataEmissor.Pessoa.Endereco.UF));
                GenerateParametroUtilizaNT(cacheKey, utilizaNt2025001, dadosEmissor.Utiliza_NT_2025_001_QrCode3.ToString(), prazoSegundos);

                //UtilizaNT2025_002 (flag para indica se o UF Utiliza a NT2025_002)
                cacheKey = CacheKeyNameBuilder.GenerateParametroKey(ParametroConfig.UtilizaNT2025_002(dataEmissor.Pessoa.Endereco.UF));
                GenerateParametroUtilizaNT(cacheKey, utilizaNt2025002, dadosEmissor.Utiliza_NT_2025_002.ToString(), prazoSegundos);

                //UtilizaNT2025_002_v1_20 (flag para indica se o UF Utiliza a NT2025_002_v1_20)
                cacheKey = CacheKeyNameBuilder.GenerateParametroKey(ParametroConfig.UtilizaNT2025_002_v1_20(dataEmissor.Pessoa.Endereco.UF));
                GenerateParametroUtilizaNT(cacheKey, utilizaNt2025002v120, dadosEmissor.Utiliza_NT_2025_002_v1_20.ToString(), prazoSegundos);

                // Same pattern, for the v1.30 flag.
                cacheKey = CacheKeyNameBuilder.GenerateParametroKey(ParametroConfig.UtilizaNT2025_002_v1_30(dataEmissor.Pessoa.Endereco.UF));
                GenerateParametroUtilizaNT(cacheKey, utilizaNt2025002v130, dadosEmissor.Utiliza_NT_2025_002_v1_30.ToString(), prazoSegundos);

                //Versão de Schema da UF
                GenerateVersaoSchema(dataEmissor.Pessoa.Endereco.UF, dadosEmissor.VersaoSchemaPadraoNFCe, dadosEmissor.MenorVersaoSchemaNFCe, prazoSegundos);

                //dados para geração do qrcode
                GenerateWsSefazConfig(dadosEmissor, dadosEmissor.VersaoSchemaPadraoNFCe, prazoSegundos);

                //idToken, token
                GenerateToken(dadosEmissor, prazoSegundos);

                //Gerar Certificado
                await GenerateCertificadoAsync(dadosEmissor.CnpjCpf, indicaAcessoServidor);


                //adicionando novas versões ao cache
                if (string.IsNullOrEmpty(dadosEmissor.MenorVersaoSchemaNFCe) || dadosEmissor.VersaoSchemaPadraoNFCe == dadosEmissor.MenorVersaoSchemaNFCe)
                    return true;

                // A second service entry is added for the minimum version when it exists and
                // differs from the default, so lookups by either version find URLs.
                GenerateWsSefazConfig(dadosEmissor, dadosEmissor.MenorVersaoSchemaNFCe, prazoSegundos);

                return true;
            }
            catch
            {
                // Removes only the issuer record from whichever store was used and rethrows, so
                // the caller still sees the original exception.
                if (indicaAcessoServidor)
                {
                    await _unitOfWork.GetRepository<CacheDatabase>().DeleteAsync(x => x.EmissorKey == emissorKey);
                }
                else
                {
                    _cache.Remove(emissorKey);
                }
                throw;
            }
        }

        /// <summary>
        /// Returns default(T) when the key is absent, so for value types a miss cannot be told
        /// apart from a stored zero or false.
        /// </summary>
        public T? GetCache<T>(string key)
        {
            if (_cache.TryGetValue(key, out T value))
            {
                return value;
            }
            return default;
        }

        /// <summary>
        /// When the flag is cached, Register stays at its default and HomologationEnvironment holds
        /// the flag. When it is missing, Register is set to true so the caller can tell that
        /// RegisterEnvironment has not run or the entry has expired.
        /// </summary>
        public RegisterEnvironment IndicatesEnvironment()
        {
            var registerEnvironment = new RegisterEnvironment();

            if (_cache.TryGetValue("IndicaAmbiente", out bool ambiente))
            {
                registerEnvironment.HomologationEnvironment = ambiente;
                return registerEnvironment;
            }

            registerEnvironment.Register = true;
            return registerEnvironment;
        }

        /// <summary>
        /// Deserializes the issuer JSON, caches its homologation flag for 24 hours sliding, and
        /// returns that same flag.
        /// </summary>
        public bool RegisterEnvironment(string dadosEmit)
        {
            var dadosEmissor = JsonConvertHelper.Deserialize<DadosEmissor>(dadosEmit);
            using var cacheEntry = _cache.CreateEntry("IndicaAmbiente");

            cacheEntry.Value = dadosEmissor.GetIsAmbienteHomologacao();
            cacheEntry.SlidingExpiration = TimeSpan.FromHours(24);
            return dadosEmissor.GetIsAmbienteHomologacao();
        }

        public void RemoveCache(string key)
        {
            if (_cache.TryGetValue(key, out _))
            {
                _cache.Remove(key);
            }
        }

        /// <summary>
        /// The string argument is the cache key and the T argument is the stored value. The entry
        /// expires at a fixed time set by the constructor's seconds value, and reads do not extend
        /// it.
        /// </summary>
        public void SetCache<T>(T key, string value)
        {
            _cache.Set(value, key, new MemoryCacheEntryOptions().SetAbsoluteExpiration(TimeSpan.FromSeconds(_expirationTimeSeconds)));
        }

        /// <summary>
        /// Same argument roles, but with sliding expiration. A null lifetime becomes 86400 seconds
        /// (24 hours).
        /// </summary>
        public void SetCache<T>(T key, string value, int? expirationTimeSeconds)
        {
            _cache.Set(value, key, new MemoryCacheEntryOptions().SetSlidingExpiration(TimeSpan.FromSeconds(expirationTimeSeconds ??= 86400)));
        }

        /// <summary>
        /// Always returns the issuer key for the document number. The flag is false when
        /// verification is off, when no copy is found, or when the database row is marked for
        /// update.
        /// </summary>
        public async Task<(bool canContinue, string emissorKey)> ThereIsNoCacheAsync(bool verifyExists, string cnpj)
        {
            string emissorKey = CacheKeyNameBuilder.GenerateDataEmissorKey(cnpj);

            if (!verifyExists)
                return (false, emissorKey);

            // A missing entry leaves the flag false, so the database is consulted even if nothing
            // has been built yet.
            _cache.TryGetValue("ValuesInCache", out bool isAmbine);
            if (isAmbine)
                return (ChecksIfIssuerExistsInCache(emissorKey), emissorKey);

            var dadosCacheDatabase = await _unitOfWork.GetRepository<CacheDatabase>()
                                                     .FindQuery()
                                                     .AsNoTracking()
                                                     .FirstOrDefaultAsync(x => x.EmissorKey == emissorKey);

            if (dadosCacheDatabase == null)
                return (false, emissorKey);

            // UpdateDatabase true marks the stored row for refresh, which returns false and lets
            // the caller rebuild.
            return (!dadosCacheDatabase.UpdateDatabase, emissorKey);
        }
    }
}
