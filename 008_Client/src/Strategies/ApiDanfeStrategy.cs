/*
 * Produces Danfe bytes by posting the serialized data to a remote endpoint with a 15 second
 * timeout. When the reply carries any other cStat, or when anything throws, it falls back to the
 * local report generator. If both paths fail, it returns an empty array instead of throwing.
 */
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Interfaces.DanfeGenerator;
using Client.Extensions;
using DanfeGenerator.Interfaces;
using DanfeGenerator.Models;
using MidaZa.Domain.Interfaces;

namespace Client.Strategies;
public class ApiDanfeStrategy : IDanfeGeneratorStrategy
{
    private readonly IHttpClientEvo _httpClientEvo;
    private readonly IScoppedLoggerClient<ApiDanfeStrategy> _logger;
    private readonly IDanfeFactory _danfeGeneratorFactory;

    public ApiDanfeStrategy(IHttpClientEvo httpClientEvo, IScoppedLoggerClient<ApiDanfeStrategy> logger, IDanfeFactory danfeGeneratorFactory)
    {
        _httpClientEvo = httpClientEvo;
        _logger = logger;
        _danfeGeneratorFactory = danfeGeneratorFactory;
    }

    public async Task<byte[]> GenerateDanfeAsync(DanfeType type, DadosDanfe dados, string baseAdress)
    {
        // Set just before the local fallback inside the try, so if that generation throws, the
        // catch returns an empty array instead of running the same generation again.
        bool localDanfeFailure = false;
        try
        {
            var queryParams = new
            {
                TipoDanfe = type,
                ImprimirEmpresa = true,
                DadosTransporte = JsonSerializerHelper.Serialize(dados)
            };

            var danfeRequestParams = new HttpClientData
            {
                Api = "api/MIDWebApi/GerarDanfe",
                FullUrl = baseAdress,
                TimeOutSeconds = 15
            };

            var response = await _httpClientEvo.PostAsync(danfeRequestParams, queryParams);
            HttpResponseHelper.EnsureSuccess(response);

            var retorno = JsonSerializerHelper.Deserialize<RetornoPadraoClient>(response);

            // Only this cStat value returns the document from the reply, and every other value
            // leads to local generation.
            if (retorno.cStat == "M0072")
            {
                return retorno.GetDanfe();
            }
            
            localDanfeFailure = true;
            _logger.LoggerInformation("API de geração de Danfe retornou status inesperado (cStat: {cStat}). Gerando Danfe localmente.", retorno.cStat);
            return _danfeGeneratorFactory.Create(type).GetReportBytes(dados);
        }
        catch (Exception ex)
        {
            // The inner try keeps an exception from the fallback from escaping the method.
            try
            {
                _logger.LoggerError(ex, "Erro ao tentar gerar Danfe via API. Iniciando fallback para geração local.");
                if(localDanfeFailure)
                {
                    return Array.Empty<byte>();
                }
                return _danfeGeneratorFactory.Create(type).GetReportBytes(dados);
            }
            catch (Exception localEx)
            {
                _logger.LoggerError(localEx, "Erro ao gerar Danfe localmente após falha na API.");
                return Array.Empty<byte>();
            }
        }
    }
}
