// Plain stand-in for the maker's cloud service ("Mid"), which can't be had: how it reads what Client
// sends (JSON, or "=" + URL-encoded gzip/base64 form bodies, or plain XML) and packs what it answers.
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace MidCloud;

static class Pedido
{
    private static readonly JsonNodeOptions Opcoes = new() { PropertyNameCaseInsensitive = true };

    /// <summary>
    /// The body as text. A form body "=value" is URL-decoded and, when it is gzip in base64 (the
    /// compact bodies), unzipped; otherwise (a plain XML) it is kept as decoded.
    /// </summary>
    public static async Task<string> CorpoAsync(HttpRequest request)
    {
        using var leitor = new StreamReader(request.Body, Encoding.UTF8);
        var texto = await leitor.ReadToEndAsync();
        if (!texto.StartsWith('='))
            return texto;

        texto = WebUtility.UrlDecode(texto[1..]);
        try
        {
            return Descompacta(texto);
        }
        catch (Exception e) when (e is FormatException or InvalidDataException)
        {
            return texto;
        }
    }

    /// <summary>
    /// The body as a JSON object (names read case-insensitively, as Client writes them); a payload
    /// that travels compacted in JsonCompactado is opened in its place. Empty for other bodies.
    /// </summary>
    public static JsonObject Json(string texto)
    {
        if (!texto.TrimStart().StartsWith('{'))
            return new JsonObject(Opcoes);

        var objeto = JsonNode.Parse(texto, Opcoes)!.AsObject();
        var compactado = Texto(objeto, "JsonCompactado");
        return string.IsNullOrEmpty(compactado) ? objeto : Json(Descompacta(compactado));
    }

    public static string Texto(JsonObject objeto, string nome) =>
        objeto.TryGetPropertyValue(nome, out var valor) && valor is JsonValue v
            ? v.GetValueKind() == JsonValueKind.String ? v.GetValue<string>() : v.ToJsonString()
            : null;

    public static long Numero(JsonObject objeto, string nome) =>
        long.TryParse(Texto(objeto, nome), out var numero) ? numero : 0;

    /// <summary>
    /// The XML the request carries: the whole body when it is XML, else its Xml field.
    /// </summary>
    public static XElement Xml(string texto, JsonObject objeto)
    {
        var xml = texto.TrimStart().StartsWith('<') ? texto : Texto(objeto, "Xml");
        return string.IsNullOrWhiteSpace(xml) ? null : XElement.Parse(xml, LoadOptions.PreserveWhitespace);
    }

    public static XElement Elemento(XElement xml, string nome) =>
        xml?.DescendantsAndSelf().FirstOrDefault(e => e.Name.LocalName == nome);

    public static string Valor(XElement xml, string nome) => Elemento(xml, nome)?.Value;

    public static string Compacta(string texto)
    {
        using var memoria = new MemoryStream();
        using (var gzip = new GZipStream(memoria, CompressionMode.Compress, true))
            gzip.Write(Encoding.UTF8.GetBytes(texto));
        return Convert.ToBase64String(memoria.ToArray());
    }

    public static string Descompacta(string base64)
    {
        using var gzip = new GZipStream(new MemoryStream(Convert.FromBase64String(base64)), CompressionMode.Decompress);
        using var leitor = new StreamReader(gzip);
        return leitor.ReadToEnd();
    }
}
