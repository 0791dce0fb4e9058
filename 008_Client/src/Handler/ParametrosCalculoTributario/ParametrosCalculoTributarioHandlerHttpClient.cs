/*
 * Fetches the tax-calculation parameter string from the remote client API, waiting up to 30
 * seconds.
 */
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Interfaces.ParametrosCalculoTributario;
using System.Threading.Tasks;

namespace Client.Handler.ParametrosCalculoTributario;

public class ParametrosCalculoTributarioHandlerHttpClient : IParametrosCalculoTributarioHandler
{
    public ParametrosCalculoTributarioHandlerHttpClient(IHttpClientEvo httpClientEvo)
    {
        _httpClientEvo = httpClientEvo;
    }

    private const char TrimChar = '"';
    private const string UriSuffix = "/client/GetParametrosCalculoTributarioZipped";
    private readonly IHttpClientEvo _httpClientEvo;

    public async Task<string> GetAsync(string baseAddress, string header)
    {
        // FullUrl carries the caller's base address and Api the fixed path suffix; the header
        // string is passed through unchanged.
        var httpClientData = new HttpClientData
        {
            Api = UriSuffix,
            FullUrl = baseAddress,
            TimeOutSeconds = 30,
            Header = header
        };

        var parametros = await _httpClientEvo.GetAsync(httpClientData); //Retória a string com aspas duplas (conforme a API retorna)
        
        // Trim removes every leading and trailing double-quote character, not just one pair;
        // quotes inside the text stay.
        return parametros.Trim(TrimChar); //Retira a string com aspas duplas (conforme necessidade do client)
    }
}
