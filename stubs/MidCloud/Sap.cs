// Plain stand-in for the issuer's SAP API, which can't be had: the two calls of Client's SAP
// integration (TransferDataToRepositoryResolve through Comunicacao.ExecutaHttpSAP), under sap/ of
// this server. A call without HTTP Basic credentials is refused. Each answer is read from the
// request as SAP's RetornoSap: the note sent (its number and key, from the XML in base64 that the
// body holds, alone or in the middleware's cuponsfiscais/cupomfiscal JSON) gets a sales order of
// its CNPJ, kept in memory, so a note sent again gets its order back; a voided range (its CNPJ,
// series and first number) is taken without an order; a body with neither is answered "E" (Client
// keeps the row pending).
using System.Collections.Concurrent;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using static MidCloud.Pedido;

namespace MidCloud;

static class Sap
{
    /// <summary>What each CNPJ sent: the sales order of each note key, in the order received.</summary>
    private static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, int>> Recebidos = new();

    /// <summary>POST sap/{cnpj}: an authorized note; the answer is a list of one RetornoSap.</summary>
    public static IResult Autorizacao(HttpRequest request, string cnpj, string texto) =>
        Credenciais(request) ? Results.Json(new[] { Retorno(cnpj, texto, "Cupom integrado") }) : Results.Unauthorized();

    /// <summary>PUT sap/{1 cancellation | 2 voiding}/{cnpj}/{number}/{series}: one RetornoSap.</summary>
    public static IResult CancelamentoInutilizacao(HttpRequest request, int tipo, string cnpj, string numero, string texto) =>
        !Credenciais(request) ? Results.Unauthorized()
            : Results.Json(Retorno(cnpj, texto, tipo == 1 ? $"Cancelamento do cupom {numero} integrado" : $"Inutilização do cupom {numero} integrada", numero));

    private static bool Credenciais(HttpRequest request)
    {
        if (!AuthenticationHeaderValue.TryParse(request.Headers.Authorization, out var autorizacao) || autorizacao.Scheme != "Basic")
            return false;
        try
        {
            var usuarioSenha = Encoding.UTF8.GetString(Convert.FromBase64String(autorizacao.Parameter ?? ""));
            return usuarioSenha.IndexOf(':') > 0;
        }
        catch (FormatException)
        {
            return false;
        }
    }

    private static object Retorno(string cnpj, string texto, string mensagem, string numero = null)
    {
        var nota = Nota(texto);
        var chave = Valor(nota, "chNFe") ?? Elemento(nota, "infNFe")?.Attribute("Id")?.Value[3..];
        var inicio = Valor(nota, "nNFIni");
        if (string.IsNullOrEmpty(chave) && !string.IsNullOrEmpty(inicio))
            return new { CupomFiscal = inicio, Mensagem = $"{mensagem}: {Valor(nota, "CNPJ")} série {Valor(nota, "serie")}", StatusProcessamento = "S" };
        if (string.IsNullOrEmpty(chave))
            return new { CupomFiscal = "", Mensagem = "Nenhum cupom fiscal no corpo da requisição", StatusProcessamento = "E" };

        var ordens = Recebidos.GetOrAdd(cnpj, _ => new());
        var ordem = ordens.GetOrAdd(chave, _ => ordens.Count + 1);
        return new { CupomFiscal = Valor(nota, "nNF") ?? numero, Mensagem = $"{mensagem}: {chave}", OrdemVenda = $"{cnpj[..8]}{ordem:D6}", StatusProcessamento = "S" };
    }

    /// <summary>The note's XML: base64 alone, or in xmlNfe / xmlProc of the middleware's JSON.</summary>
    private static XElement Nota(string texto)
    {
        var base64 = texto.Trim().Trim('"');
        try
        {
            if (base64.StartsWith('{'))
            {
                var json = JsonNode.Parse(base64)!;
                base64 = (string)(json["cuponsfiscais"]?[0]?["xmlNfe"] ?? json["cupomfiscal"]?["xmlProc"]) ?? "";
            }
            return XDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(base64))).Root;
        }
        catch (Exception e) when (e is FormatException or System.Xml.XmlException or System.Text.Json.JsonException)
        {
            return null;
        }
    }
}
