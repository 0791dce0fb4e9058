/*
 * Checks the client's status every hour through CadastroMidHandler.CheckClientAsync and writes the
 * result into the configuration. MonitoriaClientAsync reads the authentication record without
 * decryption and fills it in once if it has no Identificacaodigital. It then builds the check data
 * through the injected IAdapter and sends it. In the returned list, the first entry with IdProduto
 * 2 sets modoOffline and inativo, which are saved to the database and the cache, and any later
 * entries are ignored. Any failure is logged and the cycle ends.
 */
using Client.VALNENEX;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Common.Util;
using Client.Extensions;
using Client.Handler;
using Client.Infrastructure;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Services;
using Client.Interfaces;

namespace Client.HostedServices;

public class MonitoriaWorker : BackgroundRecurrentWorker
{
    /// <summary>
    /// These byte values are written to config.modoOffline; _clientOnline (0) is also the inativo
    /// value written on every update.
    /// </summary>
    private const byte _clientOffline = 1;
    private const byte _clientOnline = 0;

    private readonly IAdapter _defaultAdapter;
    private readonly ILoggerAdapter _loggerAdapter;

    private static async Task ChangeDadosAutenticacaoAsync(Autenticacao dadosAutenticacao, IAutenticacaoRepository autenticacaoRepository)
    {
        // Runs only while Identificacaodigital is null; once it is set and saved, later cycles
        // return here at once.
        if (dadosAutenticacao.Identificacaodigital is not null)
            return;

        dadosAutenticacao.Identificacaodigital = Util.Valor();
        // The record was read with GetAutenticacaoWithoutDecryptAsync, so Password and, when
        // present, Proxy_Senha_Usuario go through UtilCommon.DecriptyPassword before the record is
        // saved.
        dadosAutenticacao.Password = UtilCommon.DecriptyPassword(dadosAutenticacao.Password);

        if (!string.IsNullOrEmpty(dadosAutenticacao.Proxy_Senha_Usuario))
            dadosAutenticacao.Proxy_Senha_Usuario = UtilCommon.DecriptyPassword(dadosAutenticacao.Proxy_Senha_Usuario);

        await autenticacaoRepository.AtualizarAutenticacaoAsync(dadosAutenticacao);
    }

    private static byte DefineSituacaoServico(int lxSituacaoServico)
    {
        // Only SituacaoServico.OFFLINE maps to 1; any other value, whether known or not, maps to
        // 0.
        if (lxSituacaoServico == (int)SituacaoServico.OFFLINE) return _clientOffline;

        return _clientOnline;
    }

    private async Task MonitoriaClientAsync()
    {
        try
        {
            var autenticacaoRepository = _unitOfWork.AutenticacaoRepository;
            var dadosAutenticacao = await autenticacaoRepository.GetAutenticacaoWithoutDecryptAsync();

            // With no authentication record there is nothing to check, so the cycle ends without a
            // log line.
            if (dadosAutenticacao is null)
                return;

            await ChangeDadosAutenticacaoAsync(dadosAutenticacao, autenticacaoRepository);

            var cadastroMID = new CadastroMidHandler(_unitOfWork, _loggerAdapter);

            var dadosCheck = await _defaultAdapter.GetDadosCheckAsync(dadosAutenticacao);
            var retornos = await cadastroMID.CheckClientAsync(dadosCheck);

            _logger.LogAsInformation("Retorno Monitoria", retornos);

            // A null or empty result leaves the configuration untouched; the result is logged
            // before this check either way.
            if (retornos is null) return;
            if (retornos.Count == 0) return;

            foreach (var retorno in retornos)
            {
                // Stops at the first entry that UpdateConfiguracoesAsync accepts, so at most one
                // entry changes the configuration per cycle.
                var result = await UpdateConfiguracoesAsync(retorno);
                if (result) break;
            }

            return;
        }
        catch (Exception e)
        {
            _logger.LogAsError(e, "Erro inesperado");
        }
    }

    private async Task<bool> UpdateConfiguracoesAsync(Common.External.Model.DadosRetorno retorno)
    {
        // Finaliza método se o ID de resposta do ERP não for GarviRen EVO MID
        if (retorno.IdProduto != 2) return false;

        // Reads the configuration fresh from the database before overwriting two fields. For
        // example, an LxSituacaoServico equal to OFFLINE gives modoOffline 1 and inativo 0.
        var config = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();

        var status = DefineSituacaoServico(retorno.LxSituacaoServico);
        config.modoOffline = status;
        config.inativo = _clientOnline;

        await _unitOfWork.ConfiguracaoRepository.UpdateConfiguracoesInDatabaseAndCacheAsync(config);

        _logger.LogAsInformation("Config", config);

        return true;
    }

    protected override async Task ExecuteRecurrenceAsync(CancellationToken stoppingToken)
    {
        _logger.LogAsInformation("Monitoria Client (START)");

        await MonitoriaClientAsync();

        _logger.LogAsInformation("Monitoria Client (END)");

        await Task.CompletedTask;
    }

    protected override TimeSpan IntervalConfiguration()
    {
        return TimeSpan.FromHours(1);
    }

    public MonitoriaWorker(
        ILogger<MonitoriaWorker> logger,
        IServiceScopeFactory serviceScopeFactory,
        IHttpClientEvo httpClientEvo,
        IAdapter defaultAdapter
        ) : base(logger, serviceScopeFactory, httpClientEvo)
    {
        _logger.InitializeContextId();
        _loggerAdapter = new LoggerDelegate(_logger);
        _defaultAdapter = defaultAdapter;
    }
}
