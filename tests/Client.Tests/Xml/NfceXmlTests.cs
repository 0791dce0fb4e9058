/*
 * Builds fiscal XML through the authorization handlers without any network. An in-memory cache is
 * seeded as the issuer's load would leave it, and a self-signed certificate stands in for the
 * issuer's. The NFC-e test checks the 44-digit access key, element order, QR code text and that
 * the signature verifies with .NET's SignedXml. The CF-e test checks layout order and how a CSOSN
 * is mapped to its ICMS group.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Extensions.Configuration;
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using XmlFactory;
using XmlFactory.Handlers;

namespace Client.Tests.Xml;

public class NfceXmlTests
{
    /// <summary>
    /// The same CNPJ appears in the payload, the issuer, the certificate subject and the token
    /// cache key.
    /// </summary>
    private const string Cnpj = "11222333000181";
    private static readonly XNamespace Nfe = "http://www.portalfiscal.inf.br/nfe";

    /// <summary>The cache as the program fills it: plain values by key.</summary>
    private sealed class MemoryCache : ICache
    {
        public Dictionary<string, object> Values { get; } = new();

        /// <summary>
        /// A missing key yields default(T); a stored value of another type throws
        /// InvalidCastException on the cast.
        /// </summary>
        public Task<T> GetAsAsync<T>(string key) =>
            Task.FromResult(Values.TryGetValue(key, out var value) ? (T)value : default);

        public async Task<T[]> GetAsAsync<T>(string[] keys) =>
            await Task.WhenAll(keys.Select(GetAsAsync<T>));

        /// <summary>
        /// Hash reads throw NotSupportedException.
        /// </summary>
        public Task<IDictionary<string, string>> GetHashEntriesValuesAsync(string hashKey) => throw new NotSupportedException();

        public Task<T> GetHashFieldAsync<T>(string hashKey, string field) => throw new NotSupportedException();

        /// <summary>
        /// TryAdd keeps the first value for a key; a second set returns false and changes nothing.
        /// </summary>
        public Task<bool> SetAsync<T>(string key, T value) where T : class => Task.FromResult(Values.TryAdd(key, value));

        /// <summary>
        /// The expiry is ignored; entries live as long as the instance.
        /// </summary>
        public Task<bool> SetAsync<T>(string key, T value, TimeSpan expirationTime) where T : class => SetAsync(key, value);
    }

    /// <summary>
    /// The NFC-e product is registered for homologation, which sets the environment the handler
    /// writes.
    /// </summary>
    private static DataEmissor Emissor() => new()
    {
        Pessoa = new Pessoa
        {
            CNPJCPF = Cnpj,
            RazaoSocialNome = "LOJA TESTE LTDA",
            InscricaoEstadual = "111111111111",
            CodigoRegimeTributario = 1,
            IdSolucao = 1,
            Contato = new Contato { CodigoArea = "11", Telefone = "33334444" },
            Endereco = new Endereco
            {
                UF = "SP", Logradouro = "RUA A", Numero = "10", Bairro = "CENTRO",
                CodigoIBGEMunicipio = 3550308, DescMunicipio = "SAO PAULO", Cep = "01001000"
            }
        },
        Produtos = new List<Produto> { new() { Id = (int)TipoProduto.NFCe, TipoAmbiente = (int)SefazEnvironment.Homologation } }
    };

    /// <summary>
    /// Totals, item value and payment all equal 10, so the figures agree with each other.
    /// </summary>
    private static DadosNFCe Payload() => new()
    {
        CNPJ = Cnpj, versao = "4.00", natOp = "VENDA", serie = 1, nNF = 123, dhEmi = "2025-03-10T10:00:00-03:00",
        tpEmis = 1, tpImp = 4, finNFe = 1, IndPres = 1, modFrete = "9", vProd = 10, vNF = 10, DadosFat = new FaturaPayload(),
        ItemNFCeList = new List<IItemNFCe>
        {
            new ItemNFCe
            {
                cProd = "1", cEAN = "SEM GTIN", xProd = "PRODUTO", NCM = "21069090", CFOP = "5102", uCom = "UN",
                qCom = 1, vUnCom = 10, vProd = 10, orig = "0", CST_CSOSN = "102", CST_PIS = "07", CST_COF = "07"
            }
        },
        PagNFCeList = new List<PagNFCePayload> { new() { TPag = 1, VPag = 10 } }
    };

    private static Certificado SelfSignedCertificado()
    {
        using var rsa = RSA.Create(2048);
        // The subject joins the company name and the CNPJ with a colon.
        var request = new CertificateRequest("CN=LOJA TESTE LTDA:" + Cnpj, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        // The validity starts a day back, so the certificate is already valid when the signature
        // is made.
        using var certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
        // The PFX is protected with "senha", and Senha holds that password encrypted by
        // CryptographyHelper.
        return new Certificado { Conteudo = certificate.Export(X509ContentType.Pfx, "senha"), Senha = CryptographyHelper.Encrypt("senha") };
    }

    /// <summary>Modulo 11 over the first 43 digits, weights 2 to 9 from the right.</summary>
    private static int CheckDigit(string digits)
    {
        // For "123": 3×2 + 2×3 + 1×4 = 16, and 16 % 11 = 5 gives 11 − 5 = 6; remainders 0 and 1
        // give 0.
        int sum = 0, weight = 2;
        for (int i = digits.Length - 1; i >= 0; i--)
        {
            sum += (digits[i] - '0') * weight;
            weight = weight == 9 ? 2 : weight + 1;
        }
        return sum % 11 < 2 ? 0 : 11 - sum % 11;
    }

    [Fact]
    public async Task Nfce_is_built_with_a_model_65_key_a_qr_code_and_a_signature_that_verifies()
    {
        var cache = new MemoryCache();
        // The DANFE URLs and the CSC token as the issuer's cache load stores them.
        await cache.SetAsync(CacheKeyNameBuilder.GenerateWsSefazKey(new WsSefazConfig
        {
            Produto = TipoProduto.NFCe, SefazActionType = SefazAction.Autorizacao, UF = "SP",
            Version = "4.00", Enviroment = SefazEnvironment.Homologation
        }), new WsSefazCacheValue { UrlDanfe = "https://sefaz.test/qrcode?", UrlDanfeConsulta = "https://sefaz.test/nfce", UrlDanfeVersao = "2" });
        // The CSC token is keyed by CNPJ and state; its IdGov appears in the QR code.
        await cache.SetAsync(CacheKeyNameBuilder.GenerateTokenKey(Cnpj, "SP"), new Token { IdGov = 1, Valor = "CSC" });
        // Only the minimal schema version is configured, and it matches the payload's versao.
        var configuration = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string> { ["MinimalSchemaVersionToUse"] = "4.00" }).Build();
        var handler = new AutorizacaoXmlSefazHandler(cache, new XmlSignatureGenerator(), new AutorizacaoKeyGenerator(), configuration);
        var certificado = SelfSignedCertificado();

        var xml = await handler.TransformAsync(Payload(), Emissor(), certificado);
        // The signature is added to the same XDocument, which is why it appears after infNFeSupl
        // below.
        await handler.SignAsync(xml, certificado, null);

        // The Id attribute carries a three-character prefix before the key.
        var key = xml.Descendants(Nfe + "infNFe").Single().Attribute("Id").Value.Substring(3);
        Assert.Matches("^[0-9]{44}$", key);
        // Model 65 sits at positions 20 and 21 of the key.
        Assert.Equal("65", key.Substring(20, 2));
        Assert.Equal(CheckDigit(key.Substring(0, 43)), key[43] - '0');
        Assert.Equal("infNFe infNFeSupl Signature", string.Join(" ", xml.Root.Elements().Select(e => e.Name.LocalName)));
        Assert.Equal("ide emit det total transp pag", string.Join(" ", xml.Root.Element(Nfe + "infNFe").Elements().Select(e => e.Name.LocalName)));
        // After the key come the QR version from UrlDanfeVersao, environment 2 for homologation
        // and the token's IdGov.
        Assert.StartsWith($"https://sefaz.test/qrcode?p={key}|2|2|1|", xml.Descendants(Nfe + "qrCode").Single().Value);

        var document = new XmlDocument();
        // SignedXml works on XmlDocument, so the XDocument is reloaded from its text.
        document.LoadXml(xml.ToString());
        var signedXml = new SignedXml(document);
        signedXml.LoadXml((XmlElement)document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
        // CheckSignature takes the key from the signature's KeyInfo and checks both the digest and
        // the signature value.
        Assert.True(signedXml.CheckSignature());
    }

    [Fact]
    public async Task Cfe_sale_is_built_in_layout_order_with_csosn_500_under_icmssn102()
    {
        // This handler is built with a null second argument and empty configuration; only
        // TransformAsync is called.
        var handler = new AutorizacaoCfeXmlSefazHandler(new MemoryCache(), null, new ConfigurationBuilder().Build());
        var payload = new DadosCfe
        {
            CNPJ = Cnpj, VersaoLayout = "0.08", CNPJ_Software_House = "99888777000166", SignAC = "SGR-SAT", NumeroCaixa = 1,
            ItemNFCeList = new List<IItemNFCe>
            {
                new ItemNFCe
                {
                    cProd = "1", xProd = "PRODUTO", NCM = "21069090", CFOP = "5405", uCom = "UN", qCom = 1, vUnCom = 10,
                    indRegra = "A", orig = "0", CST_CSOSN = "500", CST_PIS = "49", CST_COF = "49"
                }
            },
            PagNFCeList = new List<PagNFCePayload> { new() { TPag = 1, VPag = 10 } }
        };

        var xml = await handler.TransformAsync(payload, Emissor());

        var infCFe = xml.Root.Element("infCFe");
        Assert.Equal("0.08", infCFe.Attribute("versaoDadosEnt").Value);
        Assert.Equal("ide emit dest det total pgto", string.Join(" ", infCFe.Elements().Select(e => e.Name.LocalName)));
        // The register number 1 is padded to three digits.
        Assert.Equal("001", infCFe.Element("ide").Element("numeroCaixa").Value);
        // CSOSN 500 is written inside the ICMSSN102 group.
        Assert.Equal("500", infCFe.Descendants("ICMSSN102").Single().Element("CSOSN").Value);
        // Payment amounts are written with two decimals.
        Assert.Equal("10.00", infCFe.Element("pgto").Element("MP").Element("vMP").Value);
    }
}
