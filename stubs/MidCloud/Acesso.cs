// Plain stand-in for the maker's cloud service ("Mid"), which can't be had: its key pair, a plain
// sign-in, the issuer record (a licence answer that always says inactive), the issuer's A1
// certificate in the encrypted form Client downloads (and the signing of an XML with it), and the PDV
// registration.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Text.Json.Nodes;
using System.Xml;
using static MidCloud.Pedido;

namespace MidCloud;

static class Acesso
{
    /// <summary>
    /// The licence answer: this service grants no licence, so every issuer is inactive and Client
    /// refuses its documents (M0002).
    /// </summary>
    public const string MotivoInativacao = "Emissor sem licença ativa: este serviço local substitui a nuvem da fabricante e não concede licenças.";

    private sealed record Certificado(byte[] Pfx, string Senha, string NumeroSerie, DateTime Validade);

    private static readonly RSA Chave = CarregaChave();
    public static readonly string ChavePublica = Convert.ToBase64String(Chave.ExportRSAPublicKey());
    private static readonly DateTime Inicio = DateTime.Now;

    private static readonly ConcurrentDictionary<string, (string Senha, int Empresa)> Usuarios = new();
    private static readonly ConcurrentDictionary<string, string> Tokens = new();
    private static readonly ConcurrentDictionary<string, Certificado> Certificados = new();
    private static readonly ConcurrentDictionary<string, int> Emissores = new();
    private static readonly ConcurrentDictionary<string, (int Id, int Verificacoes)> Clients = new();

    /// <summary>
    /// Kept beside the program, so a restart keeps the key Client has stored with its encrypted
    /// login.
    /// </summary>
    private static RSA CarregaChave()
    {
        var arquivo = Path.Combine(AppContext.BaseDirectory, "midcloud-chave.pem");
        var rsa = RSA.Create(2048);
        if (File.Exists(arquivo))
            rsa.ImportFromPem(File.ReadAllText(arquivo));
        else
            File.WriteAllText(arquivo, rsa.ExportRSAPrivateKeyPem());
        return rsa;
    }

    private static IResult Erro(string codigo, string motivo) =>
        Results.Json(new { cStat = codigo, xMotivo = $"{codigo} - {motivo}", ErrorMessage = $"{codigo} - {motivo}" }, statusCode: 500);

    public static bool TokenValido(HttpRequest request) =>
        request.Headers.TryGetValue("AuthorizationToken", out var token) && Tokens.ContainsKey(token.ToString());

    /// <summary>
    /// Decrypts {"UserName","Password"} with the private key. A user's first sign-in sets the
    /// password; the reply is the four header pairs Client sends on every call.
    /// </summary>
    public static IResult Autentica(JsonObject pedido)
    {
        JsonObject credenciais;
        try
        {
            var claro = Chave.Decrypt(Convert.FromBase64String(Texto(pedido, "AuthenticationPayload")), RSAEncryptionPadding.OaepSHA256);
            credenciais = Json(Encoding.UTF8.GetString(claro));
        }
        catch (Exception e) when (e is CryptographicException or FormatException or ArgumentNullException)
        {
            return Erro("ERRAUT011", "Payload não foi cifrado com a chave pública deste serviço");
        }

        var usuario = Texto(credenciais, "UserName");
        var senha = Texto(credenciais, "Password");
        if (string.IsNullOrEmpty(usuario) || string.IsNullOrEmpty(senha))
            return Erro("ERRAUT005", "Usuário ou senha não informados");

        var conta = Usuarios.GetOrAdd(usuario, _ => (senha, Usuarios.Count + 1));
        if (conta.Senha != senha)
            return Erro("ERRAUT005", "Usuário ou senha inválidos");

        var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
        Tokens[token] = usuario;
        return Results.Json(new
        {
            AuthenticateJsonResult = new object[]
            {
                new { Key = 1, Value = conta.Empresa.ToString() },
                new { Key = 2, Value = token },
                new { Key = 3, Value = usuario },
                new { Key = 4, Value = conta.Empresa.ToString() }
            }
        });
    }

    /// <summary>
    /// One self-signed A1 certificate per CNPJ root, made on first use, with a password of its own.
    /// </summary>
    private static Certificado CertificadoDaRaiz(string cnpj) => Certificados.GetOrAdd(cnpj[..8], raiz =>
    {
        using var rsa = RSA.Create(2048);
        var pedido = new CertificateRequest($"CN=EMISSOR {raiz} (MidCloud stand-in):{cnpj}", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        pedido.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.NonRepudiation | X509KeyUsageFlags.KeyEncipherment, false));
        using var certificado = pedido.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
        var senha = Convert.ToHexString(RandomNumberGenerator.GetBytes(12));
        return new Certificado(certificado.Export(X509ContentType.Pfx, senha), senha, certificado.SerialNumber, certificado.NotAfter);
    });

    private static byte[] CifraPara(string chavePublica, byte[] dados)
    {
        using var rsa = RSA.Create();
        rsa.ImportRSAPublicKey(Convert.FromBase64String(chavePublica), out _);
        return rsa.Encrypt(dados, RSAEncryptionPadding.OaepSHA256);
    }

    private static string Sha256(string texto) => Convert.ToHexString(SHA256.HashData(Encoding.ASCII.GetBytes(texto))).ToLowerInvariant();

    /// <summary>
    /// The registry this stand-in keeps is plain: every CNPJ is registered under a name made from
    /// it, at one address (São Paulo, SP), under the Simples Nacional.
    /// </summary>
    public static (string Nome, string UF, int CodUF, int CodMunicipio, string Municipio) Cadastro(string cnpj) =>
        ($"EMISSOR {cnpj}", "SP", 35, 3550308, "SAO PAULO");

    /// <summary>
    /// GET api/MIDWebApi/GetDadosEmissor?cnpj=: the issuer record, always inactive, for every
    /// product too. The certificate password goes RSA-encrypted with the key pair Client sends in
    /// X-Public-Key.
    /// </summary>
    public static IResult DadosEmissor(HttpRequest request)
    {
        string cnpj = request.Query["cnpj"];
        if (cnpj?.Length != 14 || !cnpj.All(char.IsAsciiDigit))
            return Results.Json(new { cStat = "M0001", xMotivo = "O CNPJ não está cadastrado para emissão." });

        Emissores.TryAdd(cnpj, Emissores.Count + 1);
        var certificado = CertificadoDaRaiz(cnpj);
        var cadastro = Cadastro(cnpj);
        string chavePublica = request.Headers["X-Public-Key"];
        return Results.Json(new
        {
            CnpjCpf = cnpj,
            RazaoSocial = cadastro.Nome,
            NomeFantasia = cadastro.Nome,
            CRT = 1,
            UF = cadastro.UF,
            CodUF = cadastro.CodUF,
            CodMunicipioIBge = cadastro.CodMunicipio.ToString(),
            DescMunicipio = cadastro.Municipio,
            Inativo = 1,
            MotivoInativacao,
            Emissor_Situacao_ProdutosList = new[] { 1, 2, 5, 6, 7 }.Select(produto => new { Produto = produto, Ativo = 0, MotivoInativacao }),
            Ambiente = 2,
            Ambiente_Homologacao = 1,
            Tempo_Nova_Consulta = 15,
            DataAlteracao = Inicio,
            VersaoSchemaPadraoNFCe = "4.00",
            VersaoSchemaPadraoNFe = "4.00",
            NumeroSerieCertificado = certificado.NumeroSerie,
            ValidadeCertificado = certificado.Validade,
            SenhaCertificadoEncrypt = string.IsNullOrEmpty(chavePublica)
                ? null
                : Convert.ToBase64String(CifraPara(chavePublica, Encoding.UTF8.GetBytes(certificado.Senha)))
        });
    }

    /// <summary>
    /// POST certificadomanager/download {Cnpj, Password (SHA-256 of the certificate password),
    /// PublicKey}: the PFX, as base64 text, AES-CBC encrypted; its key and IV RSA-encrypted with
    /// the PublicKey.
    /// </summary>
    public static IResult DownloadCertificado(JsonObject pedido)
    {
        var cnpj = Texto(pedido, "Cnpj");
        if (cnpj?.Length != 14 || !Certificados.TryGetValue(cnpj[..8], out var certificado))
            return Results.Json(new { error = $"Não há certificado para o CNPJ {cnpj}" });
        if (Texto(pedido, "Password") != Sha256(certificado.Senha))
            return Results.Json(new { error = "A senha do certificado não confere" });

        using var aes = Aes.Create();
        var conteudo = aes.EncryptCbc(Encoding.UTF8.GetBytes(Convert.ToBase64String(certificado.Pfx)), aes.IV);
        var chavePublica = Texto(pedido, "PublicKey");
        return Results.Json(new
        {
            chave = Convert.ToBase64String(CifraPara(chavePublica, aes.Key)),
            conteudo = Convert.ToBase64String(conteudo),
            numeroSerie = certificado.NumeroSerie,
            vetor = Convert.ToBase64String(CifraPara(chavePublica, aes.IV))
        });
    }

    /// <summary>
    /// POST api/MIDWebApi/UploadCertificado: a PFX that opens with its password replaces the
    /// certificate served for its CNPJ root.
    /// </summary>
    public static IResult UploadCertificado(JsonObject pedido)
    {
        var cnpj = Texto(pedido, "CnpjMock");
        var senha = Texto(pedido, "senha");
        try
        {
            var pfx = Convert.FromBase64String(Texto(pedido, "certificado"));
            using var certificado = X509CertificateLoader.LoadPkcs12(pfx, senha);
            cnpj ??= certificado.GetNameInfo(X509NameType.SimpleName, false).Split(':').Last();
            Certificados[cnpj[..8]] = new Certificado(pfx, senha, certificado.SerialNumber, certificado.NotAfter);
            return Results.Json(new { cStat = "OK", xMotivo = $"Certificado {certificado.SerialNumber} recebido para a raiz {cnpj[..8]}, válido até {certificado.NotAfter:dd/MM/yyyy}" });
        }
        catch (Exception e) when (e is CryptographicException or FormatException or ArgumentException)
        {
            return Results.Json(new { cStat = "999", xMotivo = $"Certificado não pôde ser aberto: {e.Message}" });
        }
    }

    /// <summary>
    /// POST api/NFWebApi/AssinarXML {Xml}: the first element with an Id (infNFe, infEvento,
    /// infInut) is signed with the A1 certificate this service holds for the issuer's CNPJ root
    /// (enveloped, C14N, RSA-SHA1, the certificate in KeyInfo), and comes back compacted.
    /// </summary>
    public static IResult AssinaXml(string texto)
    {
        var documento = new XmlDocument { PreserveWhitespace = true };
        try
        {
            documento.LoadXml(Xml(texto, Json(texto))?.ToString(System.Xml.Linq.SaveOptions.DisableFormatting) ?? "");
        }
        catch (XmlException)
        {
        }
        var alvo = documento.SelectSingleNode("//*[@Id]") as XmlElement;
        // The first CNPJ: the issuer's in a note (emit), the author's in an event or a void.
        var cnpj = documento.SelectSingleNode("//*[local-name()='CNPJ']")?.InnerText;
        if (alvo is null || cnpj?.Length != 14)
            return Results.Json(new { cStat = "225", xMotivo = Documentos.Codigos["225"].Descricao });

        var certificadoDaRaiz = CertificadoDaRaiz(cnpj);
        using var certificado = X509CertificateLoader.LoadPkcs12(certificadoDaRaiz.Pfx, certificadoDaRaiz.Senha);
        var assinatura = new SignedXml(documento) { SigningKey = certificado.GetRSAPrivateKey() };
        assinatura.SignedInfo!.SignatureMethod = SignedXml.XmlDsigRSASHA1Url;
        var referencia = new Reference("#" + alvo.GetAttribute("Id")) { DigestMethod = SignedXml.XmlDsigSHA1Url };
        referencia.AddTransform(new XmlDsigEnvelopedSignatureTransform());
        referencia.AddTransform(new XmlDsigC14NTransform());
        assinatura.AddReference(referencia);
        assinatura.KeyInfo = new KeyInfo();
        assinatura.KeyInfo.AddClause(new KeyInfoX509Data(certificado));
        assinatura.ComputeSignature();
        alvo.ParentNode!.AppendChild(documento.ImportNode(assinatura.GetXml(), true));

        var chave = new string(alvo.GetAttribute("Id").Where(char.IsAsciiDigit).ToArray());
        return Results.Json(new
        {
            chNFe = chave.Length == 44 ? chave : null,
            xMotivo = $"XML assinado com o certificado {certificadoDaRaiz.NumeroSerie} da raiz {cnpj[..8]}",
            dhRetorno = DateTimeOffset.Now.ToString("yyyy-MM-ddTHH:mm:sszzz"),
            XmlCompactado = Compacta(documento.OuterXml)
        });
    }

    /// <summary>
    /// POST api/NFCWebApi/GetValidadeCertificado {Cnpj}: the validity of the certificate served
    /// for the CNPJ's root.
    /// </summary>
    public static IResult ValidadeCertificado(JsonObject pedido)
    {
        var cnpj = Texto(pedido, "Cnpj");
        return cnpj?.Length == 14 && Certificados.TryGetValue(cnpj[..8], out var certificado)
            ? Results.Json(new { cStat = "OK", xMotivo = $"Certificado {certificado.NumeroSerie} da raiz {cnpj[..8]} válido até {certificado.Validade:dd/MM/yyyy HH:mm:ss}" })
            : Results.Json(new { cStat = "999", xMotivo = $"Não há certificado para o CNPJ {cnpj}" });
    }

    /// <summary>
    /// The issuers this service has been asked about that share the CNPJ's root.
    /// </summary>
    public static IResult EmissoresVinculados(string cnpj)
    {
        if (cnpj?.Length != 14)
            return Results.Json(new { cStat = "M0001", xMotivo = "O CNPJ não está cadastrado para emissão." });

        Emissores.TryAdd(cnpj, Emissores.Count + 1);
        return Results.Json(Emissores.Where(e => e.Key[..8] == cnpj[..8]).OrderBy(e => e.Value).Select(e => new
        {
            Cnpj = e.Key,
            IdCadastro = e.Value,
            IsMatriz = e.Key[8..12] == "0001",
            LxTipoFilial = e.Key[8..12] == "0001" ? 1 : 2
        }));
    }

    /// <summary>
    /// POST client/CheckClient: registers the PDV by CNPJ and digital identification and reports
    /// the service online.
    /// </summary>
    public static IResult CheckClient(JsonObject pedido)
    {
        var chave = $"{Texto(pedido, "Cnpj")}|{Texto(pedido, "IdentificacaoDigital")}|{Texto(pedido, "HostName")}";
        var registro = Clients.AddOrUpdate(chave, _ => (Clients.Count + 1, 1), (_, r) => (r.Id, r.Verificacoes + 1));
        return Results.Json(new[]
        {
            new
            {
                HttpStatusCode = 200,
                Id = registro.Id,
                IdProduto = 4,
                LxSituacaoServico = 1,
                Mensagem = $"PDV {Texto(pedido, "IdentificacaoPdv")} ({Texto(pedido, "EnderecoIp")}, versão {Texto(pedido, "Versao")}) verificado {registro.Verificacoes} vez(es); pendências: {Texto(pedido, "QuantidadeContingenciaOffline")} em contingência, {Texto(pedido, "QuantidadeProcessoIncompletoRepresado")} processos incompletos, {Texto(pedido, "QuantidadeCfePendente")} CF-e."
            }
        });
    }

    /// <summary>
    /// POST api/CFeSATWebApi/GetAssinaturaSAT: a licence answer. The issuer is inactive, so in
    /// place of the AC signature comes its inactivation reason, as Client stores it for an inactive
    /// issuer.
    /// </summary>
    public static IResult AssinaturaSat(JsonObject pedido) => Results.Json(new
    {
        CNPJ = Texto(pedido, "CNPJ"),
        SerieSAT = Texto(pedido, "SerieSAT"),
        Assinatura = MotivoInativacao
    });
}
