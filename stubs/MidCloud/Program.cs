// Plain stand-in for the maker's cloud service ("Mid"), which can't be had. A small local server
// that answers every path Client calls, in the shapes Client reads, computing each answer from the
// request and from what it was sent before (kept in memory): sign-in, the issuer's licence record
// (always inactive) and certificate in Acesso; the fiscal documents in Documentos; and, under
// sap/, the issuer's SAP API in Sap.
// Start beside Client: dotnet run --project stubs/MidCloud --urls http://127.0.0.1:5081
using System.Text.Encodings.Web;
using System.Text.Json.Serialization;
using MidCloud;
using static MidCloud.Pedido;

var builder = WebApplication.CreateBuilder(args);
builder.Services.ConfigureHttpJsonOptions(opcoes =>
{
    opcoes.SerializerOptions.PropertyNamingPolicy = null;
    opcoes.SerializerOptions.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;
    opcoes.SerializerOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
});
var app = builder.Build();

// Every call but the key, the sign-in, the connectivity test, the bundles and SAP's carries the header
// pairs of a sign-in; an unknown token is answered as Client reads an expired one.
app.Use(async (contexto, proximo) =>
{
    var caminho = contexto.Request.Path.Value!.ToLowerInvariant();
    if (caminho is "/services/getpublickey" or "/auth/authentication" or "/api/midwebapi/getmid"
        || caminho.StartsWith("/downloads/") || caminho.StartsWith("/sap/") || Acesso.TokenValido(contexto.Request))
    {
        await proximo();
        return;
    }
    await Results.Json(new { cStat = "ERRAUT003", xMotivo = "ERRAUT003 - Token de autorização não encontrado !" }).ExecuteAsync(contexto);
});

string[] verbos = ["GET", "POST", "PUT"];

app.MapGet("/services/getpublickey", () => Results.Json(new { publicKey = Acesso.ChavePublica }));
app.MapPost("/auth/authentication", async (HttpRequest request) => Acesso.Autentica(Json(await CorpoAsync(request))));
app.MapPost("/certificadomanager/download", async (HttpRequest request) => Acesso.DownloadCertificado(Json(await CorpoAsync(request))));
app.MapGet("/downloads/{id:int}", (int id) => Documentos.Download(id));
app.MapPost("/sap/{cnpj}", async (string cnpj, HttpRequest request) => Sap.Autorizacao(request, cnpj, await CorpoAsync(request)));
app.MapPut("/sap/{tipo:int}/{cnpj}/{numero}/{serie}", async (int tipo, string cnpj, string numero, HttpRequest request) =>
    Sap.CancelamentoInutilizacao(request, tipo, cnpj, numero, await CorpoAsync(request)));

app.MapMethods("/client/{acao}", verbos, async (string acao, HttpRequest request) => acao.ToLowerInvariant() switch
{
    "checkclient" => Acesso.CheckClient(Json(await CorpoAsync(request))),
    "getemissoresvinculadosaocnpj" => Acesso.EmissoresVinculados(request.Query["cnpj"]),
    _ => Results.NotFound()
});

app.MapMethods("/api/{servico}/{acao}", verbos, async (string servico, string acao, HttpRequest request) =>
{
    var texto = await CorpoAsync(request);
    var modelo = Documentos.Modelo(servico, acao);
    return (servico.ToLowerInvariant(), acao.ToLowerInvariant()) switch
    {
        ("midwebapi", "getmid") => Results.Json(new { Servico = "MidCloud (stand-in local da nuvem da fabricante)", DataHora = DateTimeOffset.Now }),
        ("midwebapi", "getdadosemissor") => Acesso.DadosEmissor(request),
        ("midwebapi", "getchavepublica") => Results.Json(Acesso.ChavePublica),
        ("midwebapi", "gerarassinaturasat") => Results.Text(string.Empty),
        ("midwebapi", "uploadcertificado") => Acesso.UploadCertificado(Json(texto)),
        ("midwebapi", "getultimanota") => Documentos.UltimaNota(request),
        ("midwebapi", "consulta_status_sefaz") => Documentos.StatusSefaz(),
        ("midwebapi", "agendardownload") => Documentos.AgendarDownload(texto, request),
        ("midwebapi", "consultafechamento") => Documentos.ConsultaFechamento(texto),
        ("midwebapi", "consultanfsintetico") => Documentos.ConsultaNfSintetico(texto),
        ("midwebapi", "consultanotasinutilizadascanceladas") => Documentos.NotasInutilizadasCanceladas(texto),
        ("midwebapi", "consultanotasrange") => Documentos.NotasRange(texto),
        ("midwebapi", "getnotadetalhes") => Documentos.NotaDetalhes(texto),
        ("midwebapi", "consultagtin") => Documentos.ConsultaGtin(request),
        ("midwebapi", "enviadadospdv") => Documentos.EnviaDadosPdv(texto),
        // The DANFE renderer is not rebuilt here: any answer but M0072 makes Client print it locally.
        ("midwebapi", "gerardanfe") => Results.Json(new { cStat = "999", xMotivo = "Este serviço local não gera DANFE; gere-o localmente." }),
        ("nfcwebapi", "getvalidadecertificado") => Acesso.ValidadeCertificado(Json(texto)),
        ("cfesatwebapi", "getassinaturasat") => Acesso.AssinaturaSat(Json(texto)),
        ("nfcwebapi", "atualiza_status_cfe") => Documentos.StatusCfe(texto),
        ("nfentradawebapi", "recebenfeentrada") => Documentos.RecebeEntrada(texto),
        ("nfentradawebapi", "consultanfeentradalista") => Documentos.ListaEntradas(texto),
        ("nfentradawebapi", "alteranfeentradastatushubfiscal") => Documentos.AlteraStatusHubFiscal(texto),
        // The e-Conf (financial reconciliation) events, before the prefixes below take them.
        ("nfcwebapi", "conciliacaofinanceira" or "cancelaconciliacaofinanceira") => Documentos.Evento(modelo, texto),
        ("nfwebapi", "assinarxml") => Acesso.AssinaXml(texto),
        ("nfwebapi", "consultacadastro") => Documentos.ConsultaCadastro(texto),
        ("nfwebapi", "consultaeventoentrega") => Documentos.EventosEntrega(texto),
        ("nfwebapi", "envia_efd_reinf") => Documentos.EfdReinf(texto),
        ("nfwebapi", "getchaves_manifestacao") => Documentos.ChavesDestinadas(texto),
        ("nfwebapi", var a) when a.StartsWith("autoriza") => Documentos.Autoriza(modelo, texto, guarda: false, entrada: a.EndsWith("entrada")),
        ("nfcwebapi" or "nfwebapi", var a) when a.StartsWith("envia") => Documentos.Autoriza(modelo, texto, guarda: false),
        ("nfcwebapi", var a) when a.StartsWith("guarda") => Documentos.Autoriza(modelo, texto, guarda: true),
        ("nfcwebapi" or "nfwebapi", var a) when a.StartsWith("consulta") => Documentos.Consulta(modelo, texto),
        ("nfcwebapi" or "nfwebapi", var a) when a.StartsWith("cancela") => Documentos.Cancela(modelo, texto),
        ("nfcwebapi" or "nfwebapi", var a) when a.StartsWith("inutiliza") => Documentos.Inutiliza(modelo, texto),
        // Correction letter, interested party, delivery, recipient manifest and the other events.
        ("nfwebapi" or "nfentradawebapi", _) => Documentos.Evento(modelo, texto),
        _ => Results.NotFound()
    };
});

app.Run();
