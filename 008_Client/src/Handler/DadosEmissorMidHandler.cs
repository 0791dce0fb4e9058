/*
 * Fetches issuer data from the remote MID API and lists the issuers linked to a CNPJ. Each method
 * builds a new Comunicacao, stores it in the shared field and asks it for connection data, failing
 * with UrlNotFound if that step returns an error. It then issues an HTTP GET, deserializes the
 * JSON and logs the elapsed time along with the authentication and authorization timings. The two
 * methods differ in failure handling: the first returns a null issuer, while the second rethrows
 * unless the body carries the M0001 status.
 */
using Client.VALNENEX.Model;
using Client.Common.External.Model;
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Common.Util;
using Client.Infrastructure;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Resources;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Client.Handler;

public class DadosEmissorMidHandler
{
    private IUnitOfWork _unitOfWork;
    private ILoggerAdapter _logger;
    /// <summary>
    /// Replaced on every call and read afterwards for the timing log; being protected, derived
    /// classes can reach the last instance.
    /// </summary>
    protected Comunicacao comunicacao;

    public DadosEmissorMidHandler(IUnitOfWork unitOfWork, ILoggerAdapter logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<(DadosEmissor midDe, DadosAutorizacao dadosAutorizacao, string retornoComunicacao)> GetDadosEmissorMidAsync(string cnpj, DadosAutorizacao _dadosAutorizacao, string publicKey)
    {
        DateTime dtInicio = DateTime.Now;
        comunicacao = new Comunicacao(_unitOfWork, _dadosAutorizacao, _logger);

        RetornoPadrao retorno;

        (retorno, _dadosAutorizacao) = await comunicacao.RetornaDadosComunicacao(_dadosAutorizacao);

        // A non-null RetornoPadrao means connection data could not be resolved, so the call fails
        // before any HTTP request. Otherwise the refreshed authorization replaces the argument and
        // goes back to the caller in every returned tuple.
        if (retorno is not null)
        {
            throw new InvalidOperationException(ConfigurationMessages.UrlNotFound);
        }

        string retornoComunicacao = string.Empty;
        DadosEmissor dadosEmissor;
        try
        {
            // The CNPJ travels as a query string, and publicKey is forwarded with the other fixed
            // request arguments.
            retornoComunicacao = await comunicacao.ExecutaHttpAsync(TipoHttp.Get, "api/MIDWebApi/GetDadosEmissor", $"?cnpj={cnpj}", "application/json; charset=utf-8", 0, false, publicKey);
            if (string.IsNullOrWhiteSpace(retornoComunicacao))
            {
                // Both exceptions thrown in this block are caught below, so an empty body or an
                // M0001 status ends in a null issuer instead of an error reaching the caller.
                throw new ArgumentNullException($"Cnpj {cnpj} inexistente");
            }
            else if (retornoComunicacao.Contains("\"cStat\":\"M0001\""))
            {
                // The M0001 body is read as RetornoPadrao only to put its xMotivo into the
                // exception message that gets logged.
                RetornoPadrao retornoPadrao = JsonSerializerHelper.Deserialize<RetornoPadrao>(retornoComunicacao);
                throw new ArgumentNullException($"Cnpj {cnpj} {retornoPadrao.xMotivo}");
            }

            dadosEmissor = JsonSerializerHelper.Deserialize<DadosEmissor>(retornoComunicacao);
        }
        catch (Exception e)
        {
            _logger.LogAsError(e, "Erro inesperado");
            // The raw response is still returned for the caller to inspect; it stays empty if the
            // request itself threw.
            return (null, _dadosAutorizacao, retornoComunicacao);
        }

        // Elapsed time since dtInicio, combined with the Comunicacao timings, is logged with the
        // deserialized issuer.
        _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio, comunicacao?.Tempo_Autenticacao, comunicacao?.Tempo_Autorizacao), dadosEmissor);

        return (dadosEmissor, _dadosAutorizacao, retornoComunicacao);
    }

    public async Task<IList<Emissor>> GetEmissoresVinculadosAoCnpjAsync(string cnpj)
    {
        DateTime dtInicio = DateTime.Now;
        // Starts from empty authorization data; the copy updated by RetornaDadosComunicacao serves
        // only this request and is not returned.
        DadosAutorizacao dadosAutorizacao = new();

        comunicacao = new Comunicacao(_unitOfWork, dadosAutorizacao, _logger);

        RetornoPadrao retorno;
        (retorno, dadosAutorizacao) = await comunicacao.RetornaDadosComunicacao(dadosAutorizacao);

        if (retorno is not null)
        {
            throw new InvalidOperationException(ConfigurationMessages.UrlNotFound);
        }

        string retornoComunicacao = "";
        IList<Emissor> emissores;
        try
        {
            retornoComunicacao = await comunicacao.ExecutaHttpAsync(TipoHttp.Get, "client/getemissoresvinculadosaocnpj", $"?cnpj={cnpj}", "application/json; charset=utf-8");
            _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio, comunicacao?.Tempo_Autenticacao, comunicacao?.Tempo_Autorizacao), retornoComunicacao);

            emissores = JsonSerializerHelper.Deserialize<IList<Emissor>>(retornoComunicacao);
        }
        catch (Exception e)
        {
            _logger.LogAsError(e, "Erro inesperado");
            // Only a body containing M0001 turns a failure into an empty list. If the request
            // threw, the body is still empty and the exception propagates, as does a parse error
            // on any other body.
            if (!retornoComunicacao.Contains("\"cStat\":\"M0001\""))
            {
                throw;
            }

            emissores = new List<Emissor>();
        }

        return emissores;
    }
}
