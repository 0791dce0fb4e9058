/*
 * Builds per-issuer configuration and stores it for later lookups. It is kept either in process
 * memory through IMemoryCache or as JSON rows in a database table reached through a scoped unit of
 * work. GenerateDadosEmissorAsync is the main path: it asks ThereIsNoCacheAsync whether current
 * data already exists, builds the issuer record, then writes the technical-responsible, NT flag,
 * schema-version, web-service URL, token and certificate entries through private Generate helpers.
 * Each helper takes the same indicaAcessoServidor switch, which picks the database over memory,
 * and most of them remove their memory key first so an early return leaves no older value behind.
 * The other public methods are generic get, set and remove wrappers plus an environment flag kept
 * under a fixed key.
 */
using Client.VALNENEX.Domains;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Common.Models.Certificado;
using Client.Infrastructure.Interfaces.Repositories;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Xml;

namespace Client.Infrastructure.Cache
{
    /// <summary>
    /// The only instance state is the injected cache, the scope factory and a default lifetime, so
    /// all shared data lives in the cache or the database.
    /// </summary>
    public class CacheInMemory : ICacheInMemory
    {
        private readonly IMemoryCache _memoryCache;
        /// <summary>
        /// Database and cryptography services are resolved from a new scope inside each method that
        /// needs them, and that scope is disposed when the method returns.
        /// </summary>
        private readonly IServiceScopeFactory _scopeFactory;
        /// <summary>
        /// Lifetime used only by the two-argument SetCache overload; every other write passes its
        /// own lifetime.
        /// </summary>
        private readonly int _expirationTimeSeconds;
        /// <summary>
        /// These literals become the Titulo of each NT flag parameter written by
        /// GenerateDadosEmissorAsync; the cache key itself comes from CacheKeyNameBuilder and
        /// ParametroConfig, not from these strings.
        /// </summary>
        private const string utilizaNt2019001 = "UtilizaNT2019_001";
        private const string utilizaNt2021004 = "UtilizaNT2021_004";
        private const string utilizaNt2023004 = "UtilizaNT2023_004";
        private const string utilizaNt2024003 = "UtilizaNT2024_003";
        private const string utilizaNt2025001 = "Utiliza_NT_2025_001_QrCode3";
        private const string utilizaNt2025002 = "UtilizaNT2025_002";
        private const string utilizaNt2025002v120 = "Utiliza_NT_2025_002_v1_20";
        private const string utilizaNt2025002v130 = "Utiliza_NT_2025_002_v1_30";

        public CacheInMemory(IMemoryCache memoryCache, IServiceScopeFactory serviceProvider, int expirationTimeSeconds)
        {
            _expirationTimeSeconds = expirationTimeSeconds;
            _memoryCache = memoryCache;
            _scopeFactory = serviceProvider;
        }

        /// <summary>
        /// Replaces the whole schema dictionary under one fixed key; the method contains no await,
        /// so it runs synchronously and returns a completed task.
        /// </summary>
        public async Task GenerateSchemaXSDAsync(IDictionary<Tuple<SefazActionSchema, string>, XmlReaderSettings> schemaFiles, int prazoSegundos)
        {
            const string key = "schema-xsd-dict";

            // Removing first makes the new entry replace any earlier dictionary, even one stored
            // with a different lifetime.
            _memoryCache.Remove(key);

            // An entry from CreateEntry is added to the cache only when it is disposed, so Value
            // and the expiration must be set inside the using block.
            using (var cacheEntry = _memoryCache.CreateEntry(key))
            {
                cacheEntry.Value = schemaFiles;
                cacheEntry.AbsoluteExpirationRelativeToNow = TimeSpan.FromSeconds(prazoSegundos);
            }
        }

        /// <summary>
        /// Replaces CsrtList with a single entry taken from the technical responsible; with no
        /// ID_CSRT the list is left as the caller built it.
        /// </summary>
        private static void GenerateDadosCsrt(ResponsavelTecnico responsavelTecnico, SolucaoCacheValue solucaoCacheValue, string uf)
        {
            if (responsavelTecnico.ID_CSRT == null)
                return;

            solucaoCacheValue.CsrtList =
            [
                new ()
                  {
                    // Pads the id to at least two digits: 1 becomes "01", 12 stays "12" and 123
                    // stays "123".
                    IdSefaz = responsavelTecnico.ID_CSRT.Value.ToString().PadLeft(2, '0'),
                    Csrt = responsavelTecnico.CSRT,
                    Uf = uf,
                }
              ];
        }

        /// <summary>
        /// Does nothing when CheckCertificadoAsync reports Exists. Otherwise it stores the
        /// certificate content, the encrypted password and the serial number.
        /// </summary>
        private async Task GenerateCertificadoAsync(string cnpj, bool indicaAcessoServidor)
        {
            var certificadoKey = $"{CacheKeyNameBuilder.GenerateCertificadoKey(cnpj)}";

            var (Exists, ArrayBytesCertificado, Password, NumeroSerie) = await CheckCertificadoAsync(cnpj, certificadoKey);

            if (Exists)
                return;

            var certificado = new MidaZa.Domain.Models.Config.Certificado
            {
                NumeroSerie = NumeroSerie,
                Conteudo = ArrayBytesCertificado,
                Senha = Password
            };

            // Server mode writes JSON to the database, while local mode keeps the object itself in
            // memory; CheckCertificadoAsync tests only the memory entry for this key.
            if (indicaAcessoServidor)
            {
                var dataValue = JsonConvertHelper.Serialize(certificado);

                await SaveDataInDatabaseAsync(certificadoKey, dataValue);
            }
            else
            {
                using var cacheEntry = _memoryCache.CreateEntry(certificadoKey);

                cacheEntry.Value = certificado;
                // Fixed one-day lifetime from ConstsCommon, independent of the issuer's
                // prazoSegundos.
                cacheEntry.AbsoluteExpirationRelativeToNow = TimeSpan.FromSeconds(ConstsCommon.UmDiaEmSegundos);
            }
        }

        /// <summary>
        /// Shared writer for the NT flag parameters. Unlike the other helpers it does not remove
        /// the memory key first; in local mode CreateEntry simply overwrites any value already
        /// under the key.
        /// </summary>
        private async Task GenerateParametroUtilizaNTAsync(string key, string titulo, string valor, int prazoSegundos, bool indicaAcessoServidor)
        {
            var parametroCacheValue = new ParametroCacheValue
            {
                Titulo = titulo,
                Valor = valor
            };

            if (indicaAcessoServidor)
            {
                var dataValue = JsonConvertHelper.Serialize(parametroCacheValue);

                await SaveDataInDatabaseAsync(key, dataValue);
            }
            else
            {
                using var cacheEntry = _memoryCache.CreateEntry(key);

                cacheEntry.Value = parametroCacheValue;
                cacheEntry.AbsoluteExpirationRelativeToNow = TimeSpan.FromSeconds(prazoSegundos);
            }
        }

        /// <summary>
        /// Stores contact and CSRT data under a key built from idSolucao; only the first item of
        /// ResponsavelTecnicoList is used.
        /// </summary>
        private async Task GenerateResponsavelTecnicoAsync(DadosEmissor dadosEmissor, int idSolucao, int prazoSegundos, bool indicaAcessoServidor)
        {
            var key = $"{CacheKeyNameBuilder.GenerateSolucaoKey(idSolucao)}";

            // Removed before the null check, so an issuer with no technical responsible leaves no
            // older value in memory, in either mode.
            _memoryCache.Remove(key);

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

            // Passes the issuer UF so the CSRT entry records which state it applies to.
            GenerateDadosCsrt(responsavelTecnico, solucaoCacheValue, dadosEmissor.UF);

            if (indicaAcessoServidor)
            {
                var dataValue = JsonConvertHelper.Serialize(solucaoCacheValue);

                await SaveDataInDatabaseAsync(key, dataValue);
            }
            else
            {
                using var cacheEntry = _memoryCache.CreateEntry(key);

                cacheEntry.Value = solucaoCacheValue;
                cacheEntry.AbsoluteExpirationRelativeToNow = TimeSpan.FromSeconds(prazoSegundos);
            }
        }

        /// <summary>
        /// The token key combines the document and the UF, so one document registered in two states
        /// keeps two separate tokens.
        /// </summary>
        private async Task GenerateTokenAsync(DadosEmissor dadosEmissor, int prazoSegundos, bool indicaAcessoServidor)
        {
            var key = $"{CacheKeyNameBuilder.GenerateTokenKey(dadosEmissor.CnpjCpf, dadosEmissor.UF)}";

            // Cleared first; if IdTokenGov is null or Token is empty, nothing new is written and
            // any earlier memory value is gone.
            _memoryCache.Remove(key);

            if (dadosEmissor.IdTokenGov == null)
                return;

            if (string.IsNullOrEmpty(dadosEmissor.Token))
                return;

            var tokenCacheValue = new Token
            {
                IdGov = dadosEmissor.IdTokenGov.Value,
                Valor = dadosEmissor.Token
            };

            if (indicaAcessoServidor)
            {
                var dataValue = JsonConvertHelper.Serialize(tokenCacheValue);

                await SaveDataInDatabaseAsync(key, dataValue);
            }
            else
            {
                using var cacheEntry = _memoryCache.CreateEntry(key);

                cacheEntry.Value = tokenCacheValue;
                cacheEntry.AbsoluteExpirationRelativeToNow = TimeSpan.FromSeconds(prazoSegundos);
            }
        }

        /// <summary>
        /// Writes two parameters for the UF. The default schema version is always written; the
        /// minimum version is written only when menorVersao is non-empty.
        /// </summary>
        private async Task GenerateVersaoSchemaAsync(string uf, string versaoUf, string menorVersao, int prazoSegundos, bool indicaAcessoServidor)
        {
            var key = CacheKeyNameBuilder.GenerateParametroKey(ParametroConfig.AsVersaoSchema(uf));

            var parametroCacheValue = new ParametroCacheValue
            {
                Titulo = "Versão Schema UF",
                Valor = versaoUf
            };

            if (indicaAcessoServidor)
            {
                var dataValue = JsonConvertHelper.Serialize(parametroCacheValue);

                await SaveDataInDatabaseAsync(key, dataValue);
            }
            else
            {
                using var cacheEntry = _memoryCache.CreateEntry(key);

                cacheEntry.Value = parametroCacheValue;
                cacheEntry.AbsoluteExpirationRelativeToNow = TimeSpan.FromSeconds(prazoSegundos);
            }

            // The key variable is reused for the minimum-version parameter. The remove runs before
            // the empty check, so a cleared minimum version drops the old memory entry.
            key = CacheKeyNameBuilder.GenerateParametroKey(ParametroConfig.AsMinimaVersaoSchema(uf));

            _memoryCache.Remove(key);

            if (string.IsNullOrEmpty(menorVersao))
                return;

            parametroCacheValue = new ParametroCacheValue
            {
                Titulo = "Menor Versão Schema UF",
                Valor = menorVersao
            };

            if (indicaAcessoServidor)
            {
                var dataValue = JsonConvertHelper.Serialize(parametroCacheValue);

                await SaveDataInDatabaseAsync(key, dataValue);
            }
            else
            {
                using var cacheEntry = _memoryCache.CreateEntry(key);

                cacheEntry.Value = parametroCacheValue;
                cacheEntry.AbsoluteExpirationRelativeToNow = TimeSpan.FromSeconds(prazoSegundos);
            }
        }

        /// <summary>
        /// The key is for NFC-e authorization in the issuer's UF, environment and the given
        /// version. Ambiente is cast straight to SefazEnvironment, so its numeric values must match
        /// that enum.
        /// </summary>
        private async Task GenerateWsSefazConfigAsync(DadosEmissor dadosEmissor, string versao, int prazoSegundos, bool indicaAcessoServidor)
        {
            var key = $"{CacheKeyNameBuilder.GenerateWsSefazKey(new WsSefazConfig
            {
                Produto = TipoProduto.NFCe,
                SefazActionType = SefazAction.Autorizacao,
                UF = dadosEmissor.UF,
                Version = versao,
                Enviroment = (SefazEnvironment)dadosEmissor.Ambiente
            })}";

            _memoryCache.Remove(key);

            // The URLs always come from the item whose VersaoSchema is "4.00", whatever versao is
            // passed; with no such item nothing is stored after the remove above.
            var urlDanfe = dadosEmissor.URLDanfeList?.FirstOrDefault(x => x.VersaoSchema == "4.00");

            if (urlDanfe == null)
                return;

            var danfeValues = new WsSefazCacheValue
            {
                UrlDanfe = urlDanfe.UrlDanfe!,
                UrlDanfeConsulta = urlDanfe.UrlDanfeConsulta!,
                UrlDanfeVersao = urlDanfe.VersaoQRCode!,
            };

            if (indicaAcessoServidor)
            {
                var dataValue = JsonConvertHelper.Serialize(danfeValues);

                await SaveDataInDatabaseAsync(key, dataValue);
            }
            else
            {
                using var cacheEntry = _memoryCache.CreateEntry(key);

                cacheEntry.Value = danfeValues;
                cacheEntry.AbsoluteExpirationRelativeToNow = TimeSpan.FromSeconds(prazoSegundos);
            }
        }

        /// <summary>
        /// Upserts by EmissorKey: it updates DataEmissor on an existing row or adds a new one. In
        /// both cases it sets UpdateDatabase to false, which ThereIsNoCacheAsync reads as the data
        /// being current.
        /// </summary>
        private async Task SaveDataInDatabaseAsync(string key, string dataValue)
        {
            using var scope = _scopeFactory.CreateScope();

            var unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();

            var cacheDatabase = await unitOfWork.CacheDatabaseRepository.FirstOrDefaultAsync(x => x.EmissorKey == key);

            if (cacheDatabase != null)
            {
                cacheDatabase.DataEmissor = dataValue;
                // Example: a row whose UpdateDatabase is true, once rewritten here, makes
                // ThereIsNoCacheAsync report ExistInCache true for that key.
                cacheDatabase.UpdateDatabase = false;

                await unitOfWork.CacheDatabaseRepository.UpdateAsync(cacheDatabase);
            }
            else
            {
                cacheDatabase = new CacheDatabase
                {
                    EmissorKey = key,
                    DataEmissor = dataValue,
                    UpdateDatabase = false
                };

                await unitOfWork.CacheDatabaseRepository.AddAsync(cacheDatabase);
            }
        }

        /// <summary>
        /// Exists true tells the caller to skip storing. It is returned both when the key is
        /// already in memory and when no certificate row matches the CNPJ root. Otherwise the
        /// method returns the certificate bytes, the password as re-encrypted by
        /// CryptographyHelper, and the serial number.
        /// </summary>
        public async Task<(Boolean Exists, Byte[]? ArrayBytesCertificado, String? Password, String? NumeroSerie)> CheckCertificadoAsync(String cnpj, String certificadoKey)
        {
            if (_memoryCache.TryGetValue(certificadoKey, out object? _certificadoCacheValue))
                return (true, null, null, null);

            string cnpjRaiz;

            SecurityKeys keys;

            byte[] ArrayBytesCertificado;

            byte[] privateKey;
            byte[] iv;

            string senha;

            using var scope = _scopeFactory.CreateScope();

            var rsaCryptography = scope.ServiceProvider.GetRequiredService<IRsaCriptografy>();
            var aesCriptografy = scope.ServiceProvider.GetRequiredService<IAesCriptografy>();
            var certificado = scope.ServiceProvider.GetRequiredService<ICertificado>();
            var unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();

            // The root is the first eight characters; a cnpj shorter than eight characters makes
            // Substring throw ArgumentOutOfRangeException.
            cnpjRaiz = cnpj.Substring(0, 8);

            var dadosCertificado = await unitOfWork.CertificadoRepository.FirstOrDefaultAsync(x => x.CNPJRaiz == cnpjRaiz);

            if (dadosCertificado == null)
                return (true, null, null, null);

            keys = new SecurityKeys();

            // For this one fixed root the keys are set from literal values; every other root gets
            // its keys from GenerateKeysForEmissorAsync.
            var cnpjRaizFixo = "12345678000100".Substring(0, 8);

            if (cnpjRaiz.Equals(cnpjRaizFixo))
            {
                keys.SHApassword = "<SHA_PASSWORD>";
                keys.PublicKey = "<PUBLIC_KEY>";
                keys.PrivateKey = "<PRIVATE_KEY>";
            }
            else
                keys = await rsaCryptography.GenerateKeysForEmissorAsync(cnpjRaiz);

            // DecryptCertificado returns Base64 text, which is decoded here to the raw certificate
            // bytes; malformed Base64 throws FormatException.
            ArrayBytesCertificado = Convert.FromBase64String(certificado.DecryptCertificado(dadosCertificado, keys));

            // Chave and Vetor are RSA-decrypted with the private key and the SHA password to
            // recover the AES key and IV used in the next step.
            privateKey = rsaCryptography.DecryptRsa(Convert.FromBase64String(keys.PrivateKey), Convert.FromBase64String(dadosCertificado.Chave), keys.SHApassword);
            iv = rsaCryptography.DecryptRsa(Convert.FromBase64String(keys.PrivateKey), Convert.FromBase64String(dadosCertificado.Vetor), keys.SHApassword);

            // The AES-decrypted password goes straight into CryptographyHelper.Encrypt, so the
            // value returned is that helper's output, not the AES plaintext.
            senha = CryptographyHelper.Encrypt(aesCriptografy.AesDecrypt(Convert.FromBase64String(dadosCertificado.Senha), privateKey, iv));

            return (false, ArrayBytesCertificado, senha, dadosCertificado.NumeroSerie);
        }

        /// <summary>
        /// DataAlteracao is set to creation time plus prazoSegundos, so this is true only while
        /// more than one minute of that window remains. Example: with prazoSegundos 600, a check
        /// 500 seconds later compares +600 with +560 and returns true. At 550 seconds it compares
        /// +600 with +610 and returns false.
        /// </summary>
        public bool ChecksIfIssuerExistsInCache(string emissorKey)
        {
            if (_memoryCache.TryGetValue(emissorKey, out DataEmissor? dataEmissor))
            {
                if (dataEmissor!.Pessoa.DataAlteracao > DateTime.Now.AddMinutes(1))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false without writing anything when ThereIsNoCacheAsync finds current data;
        /// otherwise it writes every issuer entry and returns true. Exceptions while building the
        /// record, such as int.Parse on a non-numeric CodMunicipioIBge, occur before the try and
        /// leave nothing written.
        /// </summary>
        public async Task<bool> GenerateDadosEmissorAsync(DadosEmissor dadosEmissor, bool indicaAcessoServidor, int prazoSegundos, bool verifyExists)
        {
            var (ExistInCache, EmissorKey) = await ThereIsNoCacheAsync(verifyExists, dadosEmissor.CnpjCpf, dadosEmissor.UF);

            if (ExistInCache)
                return false;

            // IdCadastroEmissor serves as the solution id both for Pessoa.IdSolucao and for the
            // technical-responsible key.
            var idSolucao = dadosEmissor.IdCadastroEmissor;

            // DataAlteracao is now plus prazoSegundos and marks when ChecksIfIssuerExistsInCache
            // stops counting the entry as current. Cadastro.Inativo is true only for
            // SituacaoEmissor.Inativo, while for products the test is Ativo == 0.
            var dataEmissor = new DataEmissor
            {
                Cadastro = new Cadastro
                {
                    Inativo = dadosEmissor.Inativo == (int)SituacaoEmissor.Inativo,
                    MotivoInativacao = dadosEmissor.MotivoInativacao
                },
                Pessoa = new MidaZa.Domain.Models.Config.Pessoa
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
                    Endereco = new Endereco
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
                    Contato = new Contato
                    {
                        CodigoArea = dadosEmissor.DDD,
                        Telefone = dadosEmissor.Telefone
                    }
                },
                Produtos = []
            };

            // Adds one Produto per situation row, each tagged with the issuer's environment.
            foreach (var empSitProd in dadosEmissor.Emissor_Situacao_ProdutosList)
            {
                var produto = new MidaZa.Domain.Models.Config.Produto
                {
                    Id = empSitProd.Produto,
                    TipoAmbiente = (int)dadosEmissor.Ambiente,
                    Inativo = empSitProd.Ativo == 0,
                    MotivoInativacao = empSitProd.MotivoInativacao
                };

                dataEmissor.Produtos.Add(produto);
            }

            // The ValuesInCache flag records which store was last used: true for memory, false for
            // the database. ThereIsNoCacheAsync reads it to choose where to look, and it shares
            // the issuer's lifetime.
            using (var entry = _memoryCache.CreateEntry("ValuesInCache"))
            {
                entry.Value = !indicaAcessoServidor;
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromSeconds(prazoSegundos);
            }

            // Any failure below removes the main issuer entry from its store before rethrowing;
            // dependent entries already written are not rolled back.
            try
            {
                if (indicaAcessoServidor)
                {
                    var dataValue = JsonConvertHelper.Serialize(dataEmissor);

                    await SaveDataInDatabaseAsync(EmissorKey, dataValue);
                }
                else
                {
                    using var cacheEntry = _memoryCache.CreateEntry(EmissorKey);

                    cacheEntry.Value = dataEmissor;
                    cacheEntry.AbsoluteExpirationRelativeToNow = TimeSpan.FromSeconds(prazoSegundos);
                }

                // Dependent entries are written after the issuer entry, so a failure in any of
                // them triggers the cleanup in the catch.
                await GenerateResponsavelTecnicoAsync(dadosEmissor, idSolucao, prazoSegundos, indicaAcessoServidor);

                // Each pair builds a UF-scoped parameter key and stores the flag's ToString text
                // with its title constant; adding a flag means adding a constant and a pair like
                // this.
                var key = $"{CacheKeyNameBuilder.GenerateParametroKey(ParametroConfig.UtilizaNT2021_004(dataEmissor.Pessoa.Endereco.UF))}";
                await GenerateParametroUtilizaNTAsync(key, utilizaNt2021004, dadosEmissor.Utiliza_NT_2021_004.ToString(), prazoSegundos, indicaAcessoServidor);

                key = $"{CacheKeyNameBuilder.GenerateParametroKey(ParametroConfig.UtilizaNT2023_004(dataEmissor.Pessoa.Endereco.UF))}";
                await GenerateParametroUtilizaNTAsync(key, utilizaNt2023004, dadosEmissor.Utiliza_NT_2023_004.ToString(), prazoSegundos, indicaAcessoServidor);

                key = $"{CacheKeyNameBuilder.GenerateParametroKey(ParametroConfig.UtilizaNT2019_001(dataEmissor.Pessoa.Endereco.UF))}";
                await GenerateParametroUtilizaNTAsync(key, utilizaNt2019001, dadosEmissor.Utiliza_NT_2019_001.ToString(), prazoSegundos, indicaAcessoServidor);

                key = $"{CacheKeyNameBuilder.GenerateParametroKey(ParametroConfig.UtilizaNT2024_003(dataEmissor.Pessoa.Endereco.UF))}";
                await GenerateParametroUtilizaNTAsync(key, utilizaNt2024003, dadosEmissor.Utiliza_NT_2024_003.ToString(), prazoSegundos, indicaAcessoServidor);

                key = $"{CacheKeyNameBuilder.GenerateParametroKey(ParametroConfig.UtilizaNT2025_001(dataEmissor.Pessoa.Endereco.UF, string.Empty))}";
                await GenerateParametroUtilizaNTAsync(key, utilizaNt2025001, dadosEmissor.Utiliza_NT_2025_001_QrCode3.ToString(), prazoSegundos, indicaAcessoServidor);
                
                key = $"{CacheKeyNameBuilder.GenerateParametroKey(ParametroConfig.UtilizaNT2025_002(dataEmissor.Pessoa.Endereco.UF))}";
                await GenerateParametroUtilizaNTAsync(key, utilizaNt2025002, dadosEmissor.Utiliza_NT_2025_002.ToString(), prazoSegundos, indicaAcessoServidor);
                
                key = $"{CacheKeyNameBuilder.GenerateParametroKey(ParametroConfig.UtilizaNT2025_002_v1_20(dataEmissor.Pessoa.Endereco.UF))}";
                await GenerateParametroUtilizaNTAsync(key, utilizaNt2025002v120, dadosEmissor.Utiliza_NT_2025_002_v1_20.ToString(), prazoSegundos, indicaAcessoServidor);
                
                key = $"{CacheKeyNameBuilder.GenerateParametroKey(ParametroConfig.UtilizaNT2025_002_v1_30(dataEmissor.Pessoa.Endereco.UF))}";
                await GenerateParametroUtilizaNTAsync(key, utilizaNt2025002v130, dadosEmissor.Utiliza_NT_2025_002_v1_30.ToString(), prazoSegundos, indicaAcessoServidor);

                // The version parameters are written before the web-service entry for the default
                // version.
                await GenerateVersaoSchemaAsync(dataEmissor.Pessoa.Endereco.UF, dadosEmissor.VersaoSchemaPadraoNFCe, dadosEmissor.MenorVersaoSchemaNFCe, prazoSegundos, indicaAcessoServidor);

                // The default-version URL entry is written here; a second one follows only for a
                // distinct minimum version.
                await GenerateWsSefazConfigAsync(dadosEmissor, dadosEmissor.VersaoSchemaPadraoNFCe, prazoSegundos, indicaAcessoServidor);

                await GenerateTokenAsync(dadosEmissor, prazoSegundos, indicaAcessoServidor);
                
                // Passes the full CnpjCpf; CheckCertificadoAsync takes its first eight characters
                // as the root.
                await GenerateCertificadoAsync(dadosEmissor.CnpjCpf, indicaAcessoServidor);

                // Example: a default of "4.00" with a minimum that is empty or "4.00" stores one
                // URL entry. A default of "4.00" with a minimum of "3.10" stores a second entry
                // keyed by "3.10".
                if (string.IsNullOrEmpty(dadosEmissor.MenorVersaoSchemaNFCe))
                    return true;

                if (dadosEmissor.VersaoSchemaPadraoNFCe == dadosEmissor.MenorVersaoSchemaNFCe)
                    return true;

                await GenerateWsSefazConfigAsync(dadosEmissor, dadosEmissor.MenorVersaoSchemaNFCe, prazoSegundos, indicaAcessoServidor);

                return true;
            }
            catch
            {
                // Server mode deletes the database row by key through a fresh scope, while local
                // mode removes the memory entry. The exception is then rethrown unchanged.
                if (indicaAcessoServidor)
                {                
                    using var scope = _scopeFactory.CreateScope();

                    var unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();

                    await unitOfWork.CacheDatabaseRepository.DeleteAsync(x => x.EmissorKey == EmissorKey);
                }
                else
                    _memoryCache.Remove(EmissorKey);

                throw;
            }
        }

        /// <summary>
        /// Returns default when the key is missing or when its stored value is not a T.
        /// </summary>
        public T? GetCache<T>(string key)
        {
            if (_memoryCache.TryGetValue(key, out T? value))
                return value!;

            return default;
        } 

        /// <summary>
        /// If the IndicaAmbiente flag is present, HomologationEnvironment takes its value and
        /// Register keeps its default; if it is absent, only Register is set to true.
        /// </summary>
        public RegisterEnvironment IndicatesEnvironment()
        {
            var request = new RegisterEnvironment();

            if (_memoryCache.TryGetValue("IndicaAmbiente", out bool value))
            {
                request.HomologationEnvironment = value;

                return request;
            }

            request.Register = true;

            return request;
        }

        /// <summary>
        /// Removes and then re-adds the key with a fixed six-hour lifetime, ignoring
        /// _expirationTimeSeconds.
        /// </summary>
        public void RegisterClientMemoryInCache<T>(string key, T value)
        {
            _memoryCache.Remove(key);

            using (var cacheEntry = _memoryCache.CreateEntry(key))
            {
                cacheEntry.AbsoluteExpirationRelativeToNow = TimeSpan.FromHours(6);

                cacheEntry.Value = value;
            }
        }
        
        /// <summary>
        /// Deserializes the issuer JSON, stores its homologation flag under IndicaAmbiente for 24
        /// hours and returns the same flag; IndicatesEnvironment reads this value.
        /// </summary>
        public bool RegisterEnvironment(string dadosEmit)
        {
            var dadoEmitJsonObj = JsonConvertHelper.Deserialize<DadosEmissor>(dadosEmit);

            // The using declaration disposes the entry at method end, which is when it is
            // committed to the cache.
            using var cacheEntry = _memoryCache.CreateEntry("IndicaAmbiente");

            cacheEntry.Value = dadoEmitJsonObj.GetIsAmbienteHomologacao();
            cacheEntry.AbsoluteExpirationRelativeToNow = TimeSpan.FromHours(24);

            return dadoEmitJsonObj.GetIsAmbienteHomologacao();
        } 

        /// <summary>
        /// The lookup only guards the remove; a missing key leaves the cache unchanged.
        /// </summary>
        public void RemoveCache(string key)
        {
            if (_memoryCache.TryGetValue(key, out _))
            {
                _memoryCache.Remove(key);
            }
        }

        /// <summary>
        /// A null key is ignored without error. The lifetime is the constructor's default, and Set
        /// replaces any existing value.
        /// </summary>
        public void SetCache<T>(string key, T value)
        {
            if (key == null) return;
            var cacheOptions = new MemoryCacheEntryOptions().SetAbsoluteExpiration(TimeSpan.FromSeconds(_expirationTimeSeconds));

            _memoryCache.Set(key, value, cacheOptions);
        }

        /// <summary>
        /// A null lifetime falls back to one day from ConstsCommon. Zero or a negative value is
        /// passed through, and MemoryCacheEntryOptions rejects a non-positive relative expiration
        /// with ArgumentOutOfRangeException.
        /// </summary>
        public void SetCache<T>(string key, T value, int? expirationTimeSeconds)
        {
            if (key == null) return;
            var cacheOptions = new MemoryCacheEntryOptions().SetAbsoluteExpiration(TimeSpan.FromSeconds(expirationTimeSeconds ?? ConstsCommon.UmDiaEmSegundos));

            _memoryCache.Set(key, value, cacheOptions);
        }

        /// <summary>
        /// ExistInCache is true when current data for the issuer is found and regeneration should
        /// be skipped; uf is not used in building the key.
        /// </summary>
        public async Task<(bool ExistInCache, string EmissorKey)> ThereIsNoCacheAsync(bool verifyExists, string cnpj, string uf)
        {
            var emissorKey = CacheKeyNameBuilder.GenerateDataEmissorKey(cnpj);

            // Verificar se é necessário análisar se existe uma key específica na memória
            if (!verifyExists)
                return (false, emissorKey);

            // A missing flag reads as false, so once it expires the database is consulted.
            _memoryCache.TryGetValue("ValuesInCache", out bool valuesInCache);

            // Prioridade em verificar em memória quando houver intens no cache 
            if (valuesInCache)
                return (ChecksIfIssuerExistsInCache(emissorKey), emissorKey);

            using var scope = _scopeFactory.CreateScope();

            var unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();

            // With no row, the issuer counts as absent. With a row, UpdateDatabase true marks it
            // as needing regeneration and false as current.
            var cacheDatabase = await unitOfWork.CacheDatabaseRepository.FirstOrDefaultAsync(x => x.EmissorKey == emissorKey);

            if (cacheDatabase == null)
                return (false, emissorKey);

            return (!cacheDatabase.UpdateDatabase, emissorKey);
        }
    }
}
