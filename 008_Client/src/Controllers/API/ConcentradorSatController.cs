/*
 * Exposes HTTP POST endpoints that drive a SAT fiscal device: sale submission, cancellation of the
 * last sale, general, status and session-number queries, an end-to-end test, and a history lookup.
 * Each device endpoint follows one order: answer Excesso when the shared FilaRequisicaoSat queue
 * has reached the configured limit, build a new Sat for the operation, load the device DLL, answer
 * ErroInesperado if the static SatDeviceDriver is not initialized, and only then call the device.
 * Endpoints returning RetornoSatConcentradorSat stamp the manufacturer in a finally block.
 * Exceptions inside the try blocks are logged and turned into ErroInesperado.
 */
using System;
using System.Threading.Tasks;
using Client.Common.External.Model;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Extensions;
using Client.Infrastructure;
using Client.Infrastructure.Classes;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Services;
using DanfeGenerator.Interfaces;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using MidaZa.Domain.Models.RequestPayload.Consulta;

namespace Client.Controllers.API;

[ApiController]
[Route("[controller]")]
public class ConcentradorSatController : ControllerBase
{
    /// <summary>
    /// Logger used directly for error entries; the constructor gives it a context id before
    /// wrapping it in _loggerAdapter.
    /// </summary>
    private readonly ILogger<ConcentradorSatController> _logger;

    /// <summary>
    /// Adapter handed to every Sat and to _utilRetorno, so device and history code log through the
    /// same logger.
    /// </summary>
    private readonly ILoggerAdapter _loggerAdapter;

    private readonly IUnitOfWork _unitOfWork;

    /// <summary>
    /// Helper used only by ConsultaJSONAsync to read stored history; it is built without a DANFE
    /// factory.
    /// </summary>
    private readonly UtilCommon _utilRetorno;

    /// <summary>
    /// Reads the configuration from the database, refreshing the cache, on every call. A null
    /// maximoFilaSAT falls back to 5, so with 5 queued requests the answer is true and with 4 it is
    /// false. A limit of zero or below turns the check off and always yields false.
    /// </summary>
    private async Task<bool> ExcessoDeFilaAsync()
    {
        var configuracoes = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();
        var tamanhoFila = configuracoes.maximoFilaSAT ?? 5;
        return tamanhoFila > 0 && FilaRequisicaoSat.Queue.Count >= tamanhoFila;
    }

    /// <summary>
    /// Runs one general device query for ConsultarAsync. The queue size is read before the
    /// simulation check, and both the simulation case and a full queue report Excesso. When
    /// VerifySimulationInHomologacaoAsync returns true, the device query is not made.
    /// </summary>
    private async Task<RetornoSatConcentradorSat> PerformQueryOnTheSatAsync(bool checkSimulation)
    {
        // Starts with an empty RetornoSat so the finally block can set Fabricante on every path,
        // including the early returns.
        var ret_concentrador_sat = new RetornoSatConcentradorSat
        {
            Ret_Sat = new RetornoSat()
        };

        var sat = new Sat(_unitOfWork, _loggerAdapter, "Consultar_SAT", "");

        // The DLL load sits before the try, so an exception from it reaches the caller instead of
        // becoming ErroInesperado, and Fabricante is not set.
        await sat.Carrega_DLLAsync("Consultar_SAT", "");

        try
        {
            var exceededQueueSize = await ExcessoDeFilaAsync();

            if (await sat.VerifySimulationInHomologacaoAsync(checkSimulation))
            {
                ret_concentrador_sat.CodRetorno = (int)CodigosRetornoConcentradorSat.Excesso;
                return ret_concentrador_sat;
            }

            if (exceededQueueSize)
            {
                ret_concentrador_sat.CodRetorno = (int)CodigosRetornoConcentradorSat.Excesso;
                return ret_concentrador_sat;
            }

            // Initialized is read from the static SatDeviceDriver shared by all requests; when it
            // is false the device is not called and the reply carries a fixed message built by the
            // Sat.
            if (!SatDeviceDriver.Initialized)
            {
                ret_concentrador_sat.Ret_Sat = sat.RetornaMensagemComunicacaoSAT("Não foi possível carregar DLL do SAT");
                ret_concentrador_sat.CodRetorno = (int)CodigosRetornoConcentradorSat.ErroInesperado;
                return ret_concentrador_sat;
            }

            ret_concentrador_sat.Ret_Sat = await sat.ConsultarSATAsync();
        }
        catch (Exception erro)
        {
            // On this path the exception text is also put into Ret_Sat as the communication
            // message.
            _logger.LogAsError(erro, "Erro inesperado");
            ret_concentrador_sat.Ret_Sat = sat.RetornaMensagemComunicacaoSAT(erro.Message);
            ret_concentrador_sat.CodRetorno = (int)CodigosRetornoConcentradorSat.ErroInesperado;
        }
        finally
        {
            // Runs after every return above, so the manufacturer is filled even on Excesso or
            // error replies.
            ret_concentrador_sat.Ret_Sat.Fabricante = await _unitOfWork.ConfiguracaoRepository.FabricanteAsync();
        }

        return ret_concentrador_sat;
    }

    [HttpPost]
    [Route("CancelarUltimaVenda")]
    public async Task<RetornoPadraoConcentradorSat> CancelarUltimaVendaAsync(DadosCancelamentoSat dadosCancelamentoSAT)
    {
        // The queue check here comes before any Sat is built, so a full queue skips the DLL load
        // entirely.
        var ret_concentrador_padrao = new RetornoPadraoConcentradorSat();
        try
        {
            if (await ExcessoDeFilaAsync())
            {
                ret_concentrador_padrao.codRetorno = (int)CodigosRetornoConcentradorSat.Excesso;
                return ret_concentrador_padrao;
            }

            var sat = new Sat(_unitOfWork, _loggerAdapter, "Cancela_NFCe", string.Empty);

            await sat.Carrega_DLLAsync("Cancela_NFCe", string.Empty);

            if (!SatDeviceDriver.Initialized)
            {
                ret_concentrador_padrao.ret_padrao = sat.RetornaMensagemComunicacaoPadrao("Não foi possível carregar DLL do SAT");
                ret_concentrador_padrao.codRetorno = (int)CodigosRetornoConcentradorSat.ErroInesperado;
                return ret_concentrador_padrao;
            }

            // The request Json is converted with ConvertObjectDSjson2BMDjson before being sent
            // with the cancellation data; the device result replaces the whole reply object.
            ret_concentrador_padrao = await sat.CancelarUltimaVendaAsync(
                dadosCancelamentoSAT.DadosCancelamento,
                UtilCommon.ConvertObjectDSjson2BMDjson(dadosCancelamentoSAT.Json)
            );

            // Only a completed device call is compacted; the early returns and the catch return
            // the reply as built.
            return UtilCommon.CompactaCamposRetornoPadraoConcentradorSAT(ret_concentrador_padrao);
        }
        catch (Exception erro)
        {
            _logger.LogAsError(erro, "Erro inesperado");
            ret_concentrador_padrao.codRetorno = (int)CodigosRetornoConcentradorSat.ErroInesperado;
            return ret_concentrador_padrao;
        }
    }

    [HttpPost]
    [Route("ConsultaJSON")]
    public async Task<RetornoJsonConcentradorSat> ConsultaJSONAsync(DadosConsulta dadosConsulta)
    {
        // The two operation names are the ones EnviarDadosVendaAsync and CancelarUltimaVendaAsync
        // give their Sat instances; the lookup is keyed by the request protocol.
        return await _utilRetorno.ConsultaHistoricoAsync(dadosConsulta.Protocolo, "Autoriza_NFCe", "Cancela_NFCe");
    }

    [HttpPost]
    [Route("Consultar")]
    public async Task<RetornoSatConcentradorSat> ConsultarAsync()
    {
        // The first pass runs with the simulation check, which can end it with Excesso before the
        // device is queried.
        var ret_concentrador_sat = await PerformQueryOnTheSatAsync(true);

        // verifica se aconteceu algum erro antes da consulta
        if (ret_concentrador_sat.CodRetorno != CodigosRetornoConcentradorSat.Sucesso.GetHashCode())
        {
            return ret_concentrador_sat;
        }

        // When the device's EEEEE field is "08000" the first pass is the final answer and no
        // second query runs.
        if (ret_concentrador_sat.Ret_Sat.EEEEE == "08000")
        {
            return ret_concentrador_sat;
        }

        // The driver is unloaded before the second pass, which builds a new Sat and loads the DLL
        // again, this time without the simulation check.
        SatDeviceDriver.Unload();

        // consulta completa
        ret_concentrador_sat = await PerformQueryOnTheSatAsync(false);
        return ret_concentrador_sat;
    }

    [HttpPost]
    [Route("ConsultarNumeroSessao")]
    public async Task<RetornoSatConcentradorSat> ConsultarNumeroSessaoAsync(DadosConsultarNumeroSessaoSat dadosConsultarNumeroSessao)
    {
        // Starts with an empty RetornoSat so the finally block can set Fabricante even on an early
        // return or an exception.
        var ret_concentrador_sat = new RetornoSatConcentradorSat
        {
            Ret_Sat = new RetornoSat()
        };

        try
        {
            if (await ExcessoDeFilaAsync())
            {
                ret_concentrador_sat.CodRetorno = (int)CodigosRetornoConcentradorSat.Excesso;
                return ret_concentrador_sat;
            }

            // The session number is passed as text to the Sat and to the DLL load, while the
            // numeric value goes to the query itself.
            var sat = new Sat(_unitOfWork, _loggerAdapter, "ConsultarNumeroSessao_SAT", dadosConsultarNumeroSessao.NumeroSessao.ToString());

            await sat.Carrega_DLLAsync("ConsultarNumeroSessao_SAT", dadosConsultarNumeroSessao.NumeroSessao.ToString());

            if (!SatDeviceDriver.Initialized)
            {
                ret_concentrador_sat.Ret_Sat = sat.RetornaMensagemComunicacaoSAT("Não foi possível carregar DLL do SAT");
                ret_concentrador_sat.CodRetorno = (int)CodigosRetornoConcentradorSat.ErroInesperado;
                return ret_concentrador_sat;
            }

            ret_concentrador_sat.Ret_Sat = await sat.ConsultarNumeroSessaoAsync(dadosConsultarNumeroSessao.NumeroSessao, true);
        }
        catch (Exception erro)
        {
            // Ret_Sat is left as it was, so after an exception the reply carries the empty object
            // or the last assigned value alongside ErroInesperado.
            _logger.LogAsError(erro, "Erro inesperado");
            ret_concentrador_sat.CodRetorno = (int)CodigosRetornoConcentradorSat.ErroInesperado;
        }
        finally
        {
            ret_concentrador_sat.Ret_Sat.Fabricante = await _unitOfWork.ConfiguracaoRepository.FabricanteAsync();
        }

        return ret_concentrador_sat;
    }

    [HttpPost]
    [Route("ConsultarStatus")]
    public async Task<RetornoSatConcentradorSat> ConsultarStatusAsync(DadosConsultarStatusSat dadosConsultarStatus)
    {
        var ret_concentrador_sat = new RetornoSatConcentradorSat
        {
            Ret_Sat = new RetornoSat()
        };

        try
        {
            if (await ExcessoDeFilaAsync())
            {
                ret_concentrador_sat.CodRetorno = (int)CodigosRetornoConcentradorSat.Excesso;
                return ret_concentrador_sat;
            }

            // The same activation code is given to the Sat, the DLL load and the status query.
            var sat = new Sat(_unitOfWork, _loggerAdapter, "ConsultarStatus_SAT", dadosConsultarStatus.CodigoDeAtivacao);

            await sat.Carrega_DLLAsync("ConsultarStatus_SAT", dadosConsultarStatus.CodigoDeAtivacao);

            if (!SatDeviceDriver.Initialized)
            {
                ret_concentrador_sat.Ret_Sat = sat.RetornaMensagemComunicacaoSAT("Não foi possível carregar DLL do SAT");
                ret_concentrador_sat.CodRetorno = (int)CodigosRetornoConcentradorSat.ErroInesperado;
                return ret_concentrador_sat;
            }

            ret_concentrador_sat.Ret_Sat = await sat.ConsultarStatusOperacionalAsync(dadosConsultarStatus.CodigoDeAtivacao);

            // Stores the serial number the device reported; if this save throws, Ret_Sat still
            // holds the status read but CodRetorno becomes ErroInesperado.
            await _unitOfWork.HostComunicacaoSatRepository.UpdateNumeroSerieSatLocalAsync(ret_concentrador_sat.Ret_Sat.NSERIE);
        }
        catch (Exception erro)
        {
            _logger.LogAsError(erro, "Erro inesperado");
            ret_concentrador_sat.CodRetorno = (int)CodigosRetornoConcentradorSat.ErroInesperado;
        }
        finally
        {
            ret_concentrador_sat.Ret_Sat.Fabricante = await _unitOfWork.ConfiguracaoRepository.FabricanteAsync();
        }

        return ret_concentrador_sat;
    }

    [HttpPost]
    [Route("EnviarDadosVenda")]
    public async Task<RetornoPadraoConcentradorSat> EnviarDadosVendaAsync(DadosVendaSat dadosVendaSAT)
    {
        var ret_concentrador_padrao = new RetornoPadraoConcentradorSat();

        try
        {
            if (await ExcessoDeFilaAsync())
            {
                ret_concentrador_padrao.codRetorno = (int)CodigosRetornoConcentradorSat.Excesso;
                return ret_concentrador_padrao;
            }

            var sat = new Sat(_unitOfWork, _loggerAdapter, "Autoriza_NFCe", string.Empty);

            await sat.Carrega_DLLAsync("Autoriza_NFCe", string.Empty);

            if (!SatDeviceDriver.Initialized)
            {
                ret_concentrador_padrao.ret_padrao = sat.RetornaMensagemComunicacaoPadrao("Não foi possível carregar DLL do SAT");
                ret_concentrador_padrao.codRetorno = (int)CodigosRetornoConcentradorSat.ErroInesperado;
                return ret_concentrador_padrao;
            }

            // The sale JSON is converted once and reused if the submission has to be repeated.
            var json = UtilCommon.ConvertObjectDSjson2BMDjson(dadosVendaSAT.Json);
            try
            {
                ret_concentrador_padrao = await sat.EnviarDadosVendaAsync(dadosVendaSAT.DadosVenda, json);
            }
            catch (Common.Exceptions.AssinaturaSatInvalidaException _)
            {
                // When the first submission throws AssinaturaSatInvalidaException, the same sale
                // is sent once more with the extra argument false; an exception from this second
                // call goes to the outer catch.
                ret_concentrador_padrao = await sat.EnviarDadosVendaAsync(dadosVendaSAT.DadosVenda, json, false);
            }
        }
        catch (Exception erro)
        {
            _logger.LogAsError(erro, "Erro inesperado");
            ret_concentrador_padrao.codRetorno = (int)CodigosRetornoConcentradorSat.ErroInesperado;
            return ret_concentrador_padrao;
        }

        // Compaction happens only after a device reply; the Excesso, DLL and exception paths
        // return the reply uncompacted.
        return UtilCommon.CompactaCamposRetornoPadraoConcentradorSAT(ret_concentrador_padrao);
    }

    [HttpPost]
    [Route("TesteFimAFim")]
    public async Task<RetornoPadraoConcentradorSat> TesteFimAFimAsync(DadosTesteFimAFimSat dadosTesteFimAFimSAT)
    {
        var ret_concentrador_padrao = new RetornoPadraoConcentradorSat();

        try
        {
            if (await ExcessoDeFilaAsync())
            {
                ret_concentrador_padrao.codRetorno = (int)CodigosRetornoConcentradorSat.Excesso;
                return ret_concentrador_padrao;
            }

            var sat = new Sat(_unitOfWork, _loggerAdapter, "TesteFimAFim_SAT", dadosTesteFimAFimSAT.codigoDeAtivacao);

            await sat.Carrega_DLLAsync("TesteFimAFim_SAT", dadosTesteFimAFimSAT.codigoDeAtivacao);

            if (!SatDeviceDriver.Initialized)
            {
                ret_concentrador_padrao.ret_padrao = sat.RetornaMensagemComunicacaoPadrao("Não foi possível carregar DLL do SAT");
                ret_concentrador_padrao.codRetorno = (int)CodigosRetornoConcentradorSat.ErroInesperado;
                return ret_concentrador_padrao;
            }

            // Only ret_padrao comes from the device; codRetorno keeps its initial value on this
            // path.
            ret_concentrador_padrao.ret_padrao = await sat.TesteFimAFimAsync(dadosTesteFimAFimSAT.codigoDeAtivacao, dadosTesteFimAFimSAT.dadosVenda);

            return UtilCommon.CompactaCamposRetornoPadraoConcentradorSAT(ret_concentrador_padrao);
        }
        catch (Exception erro)
        {
            _logger.LogAsError(erro, "Erro inesperado");
            ret_concentrador_padrao.codRetorno = (int)CodigosRetornoConcentradorSat.ErroInesperado;
            return ret_concentrador_padrao;
        }
    }

    /// <summary>
    /// Builds the per-controller helpers from the injected logger: the context id is set before the
    /// adapter wraps the logger.
    /// </summary>
    public ConcentradorSatController(IUnitOfWork unitOfWork, ILogger<ConcentradorSatController> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
        _logger.InitializeContextId();
        _loggerAdapter = (new LoggerDelegate(_logger));
        _utilRetorno = new UtilCommon(_unitOfWork, (_loggerAdapter), (IDanfeFactory)null);
    }
}
