/*
 * Exposes the fiscal integrator endpoints: a check of whether the SAT is activated, sale start,
 * payment validation, sale completion with NFC-e authorization, the fiscal answer and a
 * conciliation lookup by access key. Apart from the SAT check, each endpoint reloads configuration
 * from the database and hands the work to a VFPe built for that request. The SAT check picks
 * GerenciadorSat or the Sat created in the constructor and reports through the _retornoPadrao
 * field.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Client.VALNENEX;
using Client.Common;
using Client.Common.Interfaces;
using Client.Common.External.Model;
using Client.Common.Models;
using Client.Common.Models.IntegradorFiscal;
using Client.Extensions;
using Client.Interfaces.Workers;
using Client.Infrastructure;
using Client.Infrastructure.Classes;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Services;
using Client.Models.IntegradorFiscal;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using MidaZa.Domain.Models;

namespace Client.Controllers.API;

[ApiController]
[Route("[controller]")]
public class IntegradorController : ControllerBase
{
    /// <summary>
    /// Used by the SAT check when Sat.UtilizaSAT approves the main emitter and the configuration;
    /// _sat serves the other branch.
    /// </summary>
    private readonly GerenciadorSat _gerenciadorSAT;

    private readonly ILogger<IntegradorController> _logger;

    private readonly Sat _sat;

    private readonly IUnitOfWork _unitOfWork;

    /// <summary>
    /// Starts empty in the constructor and is replaced only when the device reports MC042, so every
    /// other outcome returns an empty reply.
    /// </summary>
    private RetornoPadrao _retornoPadrao;

    [HttpGet]
    [Route("ConsultaIntegrador")]
    public async Task<RetornoPadrao> ConsultaIntegradorAsync()
    {
        try
        {
            // Without any emitter that has Utiliza_Integrador_Sefaz set to 1, including when the
            // list is empty, no device is queried.
            var emissoresBanco = await _unitOfWork.EmitRepository.GetEmissoresAsync();
            var existeIntegradorNaBase = emissoresBanco.Any(
                o => o.Utiliza_Integrador_Sefaz == 1
            );

            if (!existeIntegradorNaBase)
            {
                return new RetornoPadrao();
            }

            RetornoSat ret_sat = null;
            var config = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();
            var emissor = await _unitOfWork.EmissorPrincipalRepository.GetEmissorPrincipalAsync();

            // The emitter is found through the main emitter's CNPJ; it and the configuration
            // decide which query path runs.
            var emit = await _unitOfWork.EmitRepository.GetEmitByCNPJAsync(emissor.CNPJ);
            if (Sat.UtilizaSAT(emit, config))
            {
                ret_sat = await _gerenciadorSAT.ConsultarAsync();
            }
            else
            {
                // This branch loads the DLL on the Sat built in the constructor before querying
                // it.
                await _sat.Carrega_DLLAsync("Consultar_SAT", "");
                ret_sat = await _sat.ConsultarSATAsync();
            }

            // Only this cStat changes the reply; it becomes the SatNaoAtivado error.
            if (ret_sat.cStat == "MC042")
            {
                var erros = new Erros();
                _retornoPadrao = erros.RetornaErro(Common.Models.CodigosErro.SatNaoAtivado, "");
                // Timestamp in local time followed by its UTC offset.
                _retornoPadrao.dhRetorno = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
                _logger.LogAsInformation("retornoPadrao", _retornoPadrao);
            }
        }
        catch (Exception erro)
        {
            // Errors are only logged; the reply returned is whatever _retornoPadrao held at that
            // point.
            _logger.LogAsError(erro, "Erro inesperado");
        }

        return _retornoPadrao;
    }

    [HttpPost]
    [Route("FinalizarVenda")]
    public async Task<RetornoPadraoClient> FinalizarVendaAsync(
        [ModelBinder(typeof(JsonBodyBinder<PagamentoPosEfEntity>))]
        PagamentoPosEfEntity pagamentoPOSTEFEntity,
        IAutorizacaoNfCe autorizacaoNfceWorker)
    {
        // The sale is marked as normal emission before the worker authorizes it.
        pagamentoPOSTEFEntity?.DadosVenda.SetTipoEmissao((int)TipoEmissao.NORMAL);
        var retornoPadrao = await autorizacaoNfceWorker.ExecuteAsync(pagamentoPOSTEFEntity?.DadosVenda);

        // The sale's approved payments are joined to its authorized note for their fiscal answer.
        if (ConstsCommon.CodStatusFinalAutorizacao.Contains(retornoPadrao?.cStat) && pagamentoPOSTEFEntity.PagamentosPOS is { Count: > 0 } pagamentos)
        {
            var config = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();
            // The queue id of each approved payment is linked to the access key chNFe returned by
            // the authorization.
            await new VFPe(config, new Erros(), _unitOfWork, new LoggerDelegate(_logger)).VinculaNotaAsync(pagamentos.Select(p => p.IdFila), retornoPadrao.chNFe);
        }

        return retornoPadrao;
    }

    [HttpPost]
    [Route("GetRetornoConciliacaoByChaveNota")]
    public async Task<RetornoPadrao> GetRetornoConciliacaoByChaveNotaAsync(string chaveAcesso)
    {
        var config = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();
        var vfPeService = new VFPe(config, new Erros(), _unitOfWork, new LoggerDelegate(_logger));
        var retPadrao = await vfPeService.GetRetornoConciliacaoByChaveNotaAsync(chaveAcesso);

        return retPadrao;
    }

    [HttpPost]
    [Route("IniciarVenda")]
    public async Task<RetornoPadrao> IniciarVendaAsync(EnviarPagamentoEntity enviarPagamentoEntity)
    {
        var config = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();
        var vfpeService = new VFPe(config, new Erros(), _unitOfWork, new LoggerDelegate(_logger));
        var retPadrao = await vfpeService.IniciarVendaAsync(enviarPagamentoEntity);

        return retPadrao;
    }

    public IntegradorController(IUnitOfWork unitOfWork, ILogger<IntegradorController> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
        _logger.InitializeContextId();

        var loggerAdapter = new LoggerDelegate(_logger);
        _retornoPadrao = new RetornoPadrao();
        // Set up for the Consultar_SAT operation used by ConsultaIntegradorAsync.
        _sat = new Sat(unitOfWork, loggerAdapter, "Consultar_SAT", "");
        _gerenciadorSAT = new GerenciadorSat(unitOfWork, loggerAdapter);
    }

    [HttpPost]
    [Route("Resposta_Fiscal")]
    public async Task Resposta_FiscalAsync(ConfiguracoesPdv configuracoes_pdv)
    {
        var config = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();
        var vfPeService = new VFPe(config, new Erros(), _unitOfWork, new LoggerDelegate(_logger));
        // The endpoint returns no body.
        await vfPeService.Resposta_FiscalAsync(configuracoes_pdv);
    }

    [HttpPost]
    [Route("ValidarPagamento")]
    public async Task<RetornoPadrao> ValidarPagamentoAsync(VerificarStatusValidadorEntity verificarStatusValidadorEntity)
    {
        var config = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();
        var vfPeService = new VFPe(config, new Erros(), _unitOfWork, new LoggerDelegate(_logger));
        // ValidarPagamento runs synchronously; only the configuration load is awaited.
        return vfPeService.ValidarPagamento(verificarStatusValidadorEntity);
    }
}
