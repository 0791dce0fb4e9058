/*
 * Exposes the client's HTTP endpoints for reading and changing local settings: fiscal device and
 * manufacturer configuration, communication endpoints, backup and output paths, contingency mode
 * and the emitter list. Most actions go straight to repositories reached through the shared unit
 * of work and return entities or a RetornoSat carrying a status code and message.
 * UpdateConfigAsync does the most: it validates and creates directories, normalises the
 * manufacturer and model, unloads the SAT driver when the relevant settings changed, saves the
 * configuration, then reloads the driver and reads the device status. Several actions also set
 * ClientParameters.Processar.ShouldSeekSatSubscription so that later processing picks up device
 * changes.
 */
using Client.VALNENEX;
using Client.VALNENEX.Model;
using Client.Common.External.Model;
using Client.Common.Util;
using Client.Extensions;
using Client.Infrastructure.Classes;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Interfaces;
using Client.Tools.IO;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Client.Infrastructure.Services;
using System.Linq;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models;
using Client.Common.Helpers;
using System.Linq.Expressions;
using Client.Tools.Extensions;
using Client.Infrastructure.Security;
using Client.Common.Models;
using System.Threading.Tasks;
using Client.Common.External;
using Client.Infrastructure;
using Client.Infrastructure.Services.Core;
using Client.Common.Models.Configuracoes;
using Microsoft.AspNetCore.Http;
using Client.Common.Interfaces;
using Client.Models.Middlewares;
using System.Text.Json;



namespace Client.Controllers.API;

/// <summary>
/// Every action here reads or writes through the same injected unit of work, so repository calls
/// within one request share that instance.
/// </summary>
[ApiController]
[Route("[controller]")]
public class ClientController : ControllerBase
{
    /// <summary>
    /// Validates and applies the initial client configuration request in ConfiguracoesAsync.
    /// </summary>
    private readonly Interfaces.IConfigurationService _configurationService;
    /// <summary>
    /// Adapter that handles emitter updates and the client registration check.
    /// </summary>
    private readonly IAdapter _defaultAdapter;
    /// <summary>
    /// HTTP client handed to the configuration service, which may call out during ConfigureAsync.
    /// </summary>
    private readonly IHttpClientEvo _httpClientEvo;
    private readonly ILogger<ClientController> _logger;
    /// <summary>
    /// Wraps _logger so it can be passed to the Sat and GerenciadorSat services built in this
    /// controller.
    /// </summary>
    private readonly Common.Interfaces.ILoggerAdapter _loggerAdapter;
    private readonly IUnitOfWork _unitOfWork;

    public ClientController(
        IUnitOfWork unitOfWork,
        IAdapter defaultAdapter,
        IServiceScopeFactory serviceScopeFactory,
        IHttpClientEvo httpClientEvo,
        Interfaces.IConfigurationService configurationService)
    {
        _unitOfWork = unitOfWork;
        // The logger comes from the scope factory rather than being injected, and gets a context
        // id before first use so this request's log entries can be correlated.
        _logger = serviceScopeFactory.GetLogger<ClientController>();
        _logger.InitializeContextId();
        _loggerAdapter = new Infrastructure.LoggerDelegate(_logger);
        _defaultAdapter = defaultAdapter;
        _httpClientEvo = httpClientEvo;
        _configurationService = configurationService;
    }

    /// <summary>
    /// Decides whether the fabricante DLL should be loaded after a settings update: never for the
    /// emulator manufacturer, otherwise only when utilizaSAT equals the SAT member of
    /// TipoSolicitacaoVenda compared through GetHashCode. The second check already needs the first
    /// to be true, so the result equals check1.
    /// </summary>
    private static bool CarregaDll(Configuracoes? config, Emit? emissor)
    {
        if (config.fabricante != Convert.ToInt32(Fabricante.Emulador)) // emulador nao carrega a dll
        {
            var check1 = config.utilizaSAT == TipoSolicitacaoVenda.SAT.GetHashCode();
            var check2 = config.utilizaSAT == TipoSolicitacaoVenda.SAT.GetHashCode() && UtilizaIntegradorFiscal(config, emissor);
            return check1 || check2;
        }
        return false;
    }

    /// <summary>
    /// Returns true when the loaded SAT driver no longer matches the new settings: the mode is no
    /// longer SAT, the manufacturer or model differs from the stored one, homologation integration
    /// was switched off, or the integrator is not used and the stored mode was not SAT. Any single
    /// condition is enough.
    /// </summary>
    private static bool DescarregaDll(Configuracoes? config, Configuracoes? confInDatabase, Emit? emissor)
    {
        var check1 = config.utilizaSAT != TipoSolicitacaoVenda.SAT.GetHashCode();
        var check2 = config.fabricante != confInDatabase.fabricante;
        var check3 = config.modeloSAT != confInDatabase.modeloSAT;
        var check4 = !config.UtilizaIntegradorHomol && confInDatabase.UtilizaIntegradorHomol;
        var check5 = !UtilizaIntegradorFiscal(config, emissor) && confInDatabase.utilizaSAT != TipoSolicitacaoVenda.SAT.GetHashCode();
        return check1 || check2 || check3 || check4 || check5;
    }


    /// <summary>
    /// Without an emitter the integrator is treated as unused; otherwise the emitter's dadosEmissor
    /// JSON is deserialised and the decision is left to AbstractIntegradorFiscal.
    /// </summary>
    private static bool UtilizaIntegradorFiscal(Configuracoes config, Emit? emissor)
    {
        if (emissor is null) return false;
        var emit = JsonSerializerHelper.Deserialize<DadosEmissor>(emissor.dadosEmissor);

        return AbstractIntegradorFiscal.UsaIntegradorFiscal(emit, config);
    }

    /// <summary>
    /// Forwards to Sat.UtilizaSAT, which takes the emitter first and the configuration second.
    /// </summary>
    private static bool UtilizaSAT(Configuracoes config, Emit? emissor)
    {
        return Sat.UtilizaSAT(emissor, config);
    }


    /// <summary>
    /// Replaces the set of active manufacturers with the requested one. A null return means success
    /// or nothing to do; a non-null RetornoSat carries the error code 08099 and a message. The
    /// validation loop finishes before any write, so a rejected list leaves the table unchanged.
    /// </summary>
    private async Task<RetornoSat> ConfigureFabricantesAutorizadosAsync(ConfiguracoesPdv configuracoesPdv)
    {
        if (configuracoesPdv is null) return null;
        if (configuracoesPdv.Fabricantes_AutorizadosList is null) return null;
        if (!configuracoesPdv.Fabricantes_AutorizadosList.Any()) return null;

        var oretorno = new RetornoSat();
        var contemEmulador = false;
        // Each request entry contributes only its Fabricante id; any entry whose name resolves to
        // "Não implementado" or "Desabilitado" rejects the whole request.
        var byteList = configuracoesPdv.Fabricantes_AutorizadosList.Select(dto => dto.Fabricante);
        foreach (var item in byteList)
        {
            if (NomeFabricante.RetornaNomeFabricante(item) == "Não implementado" || NomeFabricante.RetornaNomeFabricante(item) == "Desabilitado")
            {
                oretorno.EEEEE = "08099";
                oretorno.mensagem = "Fabricante inválido " + item;
                return oretorno;
            }
            if (NomeFabricante.RetornaNomeFabricante(item) == "Emulador")
            {
                contemEmulador = true;
            }

        }

        // The emulator is accepted only when the main emitter's data has Ambiente_Homologacao set
        // to true; this reads the main emitter and its Emit record, so both must exist.
        if (contemEmulador)
        {
            var ep = await _unitOfWork.EmissorPrincipalRepository.GetEmissorPrincipalAsync();
            var emissor = await _unitOfWork.EmitRepository.GetEmitByCNPJAsync(ep.CNPJ);
            var dadosEmissor = JsonSerializerHelper.Deserialize<DadosEmissor>(emissor.dadosEmissor);
            if (!Convert.ToBoolean(dadosEmissor.Ambiente_Homologacao))
            {
                oretorno.EEEEE = "08099";
                oretorno.mensagem = "Fabricante Emulador inválido";
                return oretorno;
            }
        }

        // First every stored manufacturer except DESABILITADO is marked inactive, then each one
        // whose id appears in the request is set active again. This order makes any manufacturer
        // left out of the request end up inactive, and DESABILITADO is never changed by either
        // loop.
        var oLista = await _unitOfWork.FabricantesAutorizadosRepository.GetFabricantesDTOAsync();
        foreach (VALNENEX.FabricantesAutorizados item in oLista)
        {
            if (item.Id_fabricante != (byte)Fabricante.DESABILITADO) // exclui tratativa do 90
            {
                item.Inativo = 1;
                await _unitOfWork.FabricantesAutorizadosRepository.UpdateFabricantesAutorizadosAsync(item);
            }
        }
        // Requested ids with no stored manufacturer are ignored, and an id listed twice is simply
        // updated twice.
        foreach (var dto in configuracoesPdv.Fabricantes_AutorizadosList)
        {
            foreach (VALNENEX.FabricantesAutorizados fab in oLista)
            {
                if ((fab.Id_fabricante == dto.Fabricante))
                {
                    fab.Inativo = 0;
                    await _unitOfWork.FabricantesAutorizadosRepository.UpdateFabricantesAutorizadosAsync(fab);
                }
            }
        }

        return null; //OK
    }


    [HttpPost]
    [Route("AtualizaEmissoresMID")]
    public async Task<string> AtualizaEmissoresMidAsync()
    {
        // The adapter's string result is returned to the caller as it is.
        var atualizou = await _defaultAdapter.AtualizaEmissoresMidAsync();
        return atualizou;
    }

    [HttpPost]
    [Route("CheckClient")]
    public async Task<IList<DadosRetorno>> CheckClientAsync()
    {
        return await _defaultAdapter.VerificaCadastroClientAsync();
    }

    [AllowDuringConfiguration]
    [HttpPost]
    [Route("Configuracoes")]
    public async Task<IActionResult> ConfiguracoesAsync([FromBody] ClientConfigRequest config)
    {
        var (isValid, validationResponse) = await _configurationService.ValidateClientConfigRequestAsync(config);
        if (!isValid)
        {
            return BadRequest(validationResponse);
        }

        var configResponse = await _configurationService.ConfigureAsync(config, HttpContext, _httpClientEvo);
        // The request object is logged in both branches below, so the password is blanked after
        // configuring and before any logging.
        config.AuthConfig.Senha = string.Empty;
        
        if (configResponse.Success)
        {
            _logger.LogAsInformation(configResponse.Message, config);
            return Ok(configResponse);
        }
        else
        {
            _logger.LogAsError(configResponse.Message, config);
            // On failure the HTTP status comes from the configuration response itself.
            return StatusCode(configResponse.StatusCode, configResponse);
        }
    }


    [HttpPost]
    [Route("Configuracoes_PDV")]
    public async Task<RetornoSat> ConfiguracoesPdvAsync(ConfiguracoesPdv configuracoesPdv)
    {
        _logger.LogAsInformation(nameof(ConfiguracoesPdv), configuracoesPdv);
        var retornoErro = await ConfigureFabricantesAutorizadosAsync(configuracoesPdv);
        // An invalid manufacturer list stops the action here, before any other setting is touched.
        if (retornoErro is not null) return retornoErro;

        var changeConfiguration = false;
        var configDataBase = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();

        if (configuracoesPdv.Permite_Salvar_XML_Danfe is not null)
        {
            // The stored flag is numeric, so true becomes 1 and false becomes 0; the same mapping
            // is used for Agendar_Cancelamento_M0020.
            configDataBase.Permite_Salvar_XML_Danfe = configuracoesPdv.Permite_Salvar_XML_Danfe.Value == false ? 0 : 1;
            changeConfiguration = true;
        }

        if (configuracoesPdv.Agendar_Cancelamento_M0020 is not null)
        {
            configDataBase.Agendar_Cancelamento_M0020 = configuracoesPdv.Agendar_Cancelamento_M0020.Value == false ? 0 : 1;
            changeConfiguration = true;
        }

        if (configuracoesPdv.TipoIntegracao is not null)
        {
            configDataBase.TipoIntegracao = configuracoesPdv.TipoIntegracao.Value;
            changeConfiguration = true;
        }

        if (configuracoesPdv.CheckValidHost is not null)
        {
            configDataBase.CheckValidHost = configuracoesPdv.CheckValidHost.Value;
            changeConfiguration = true;
        }

        if (changeConfiguration)
        {
            await _unitOfWork.ConfiguracaoRepository.UpdateConfiguracoesInDatabaseAndCacheAsync(configDataBase);
        }

        // Success always reports code 08000, whether or not any setting was actually changed.
        return new RetornoSat
        {
            mensagem = "Atualização efetuada com Sucesso",
            EEEEE = "08000"
        };
    }

    [HttpPost]
    [Route("Decode")]
    public string Decode(ClasseCriptografia classe)
    {
        return Util.Descriptografa(classe.Palavra);
    }

    [HttpPost]
    [Route("Encode")]
    public string Encode(ClasseCriptografia classe)
    {
        return Util.Criptografa(classe.Palavra);
    }

    [HttpGet]
    [Route("Fabricantes_Disponiveis")]
    public async Task<IList<VALNENEX.FabricantesAutorizados>> FabricantesDisponiveisAsync()
    {
        // Only manufacturers the repository treats as active are listed, which reflects the last
        // Configuracoes_PDV call.
        var oListFabricantes = await _unitOfWork.FabricantesAutorizadosRepository.GetFabricantesAtivosAsync();
        return oListFabricantes;
    }

    [HttpGet]
    [Route("GetComunicacaoMID")]
    public async Task<Comunicacoes> GetComunicacaoMidAsync()
    {
        var comunic = await _unitOfWork.ComunicacaoRepository.GetLastComunicacaoAsync();
        // The authentication token is cleared on the returned object so it never reaches the
        // response.
        comunic.token_autenticacao = null;
        return comunic;
    }

    [HttpGet]
    [Route("GetComunicacoes")]
    public async Task<IList<Comunicacoes>> GetComunicacoesAsync()
    {
        var comunic = await _unitOfWork.ComunicacaoRepository.GetAllAsync();
        // Tokens are cleared on every record before they are copied into the list that is
        // returned.
        foreach (var item in comunic)
        {
            item.token_autenticacao = null;
        }

        var listReturn = new List<Comunicacoes>();
        listReturn.AddRange(comunic);

        return listReturn;
    }

    [HttpGet]
    [Route("GetComunicacoesHist")]
    public async Task<IList<ComunicacoesHist>> GetComunicacoesHistAsync(string DataInicial, string DataFinal)
    {
        // Sets the culture of the current thread; the parsing below passes the invariant culture
        // explicitly, so it does not depend on this setting.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR", false);
        var dtInicial = DateTime.Today;
        var dtFinal = DateTime.Today.AddDays(1);

        if (!string.IsNullOrEmpty(DataInicial) && !string.IsNullOrEmpty(DataFinal))
        {
            dtInicial = DateTime.Parse(DataInicial, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
            // The end bound has " 23:59:59" appended so that all records from the final day fall
            // in range; the start bound is exclusive, so a record timestamped exactly at the start
            // instant is left out.
            dtFinal = DateTime.Parse(DataFinal + " 23:59:59", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
        }

        // The whole history is loaded and the date filter is applied in memory.
        var chist = await _unitOfWork.ComunicacoesHistRepository.GetComunicacoesHistDTOAsync();

        var listReturn = new List<ComunicacoesHist>();
        listReturn.AddRange(chist.Where(f => f.data > dtInicial && f.data <= dtFinal));

        return listReturn;
    }

    [HttpGet]
    [Route("GetConfig")]
    public async Task<Configuracoes?> GetConfigAsync()
    {
        var aplicacaoPronta = ClientParameters.ApplicationIsReady && ClientParameters.DataBaseIsReady;
        if (!aplicacaoPronta)
        {
            return null;
        }
        var existe = await _unitOfWork.ComunicacaoRepository.GetAllAsync();
        if (!existe.Any()) return null;

        var configuracao = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();
        // A blank PDV identification is filled with the machine's host name on the returned object
        // only; it is not saved here.
        if (string.IsNullOrWhiteSpace(configuracao.IdentificacaoPdv))
        { configuracao.IdentificacaoPdv = Util.GetHostName(); }


        return configuracao;
    }

    [HttpGet]
    [Route("GetConfigHOSTsSAT")]
    public async Task<IList<HostComunicacaoSat>> GetConfigHostSatAsync()
    {
        try
        {
            var oListHostComunicacaoSATs = await _unitOfWork.HostComunicacaoSatRepository.GetHostComunicacaoSatAsync();
            return oListHostComunicacaoSATs;
        }
        catch (Exception ex)
        {
            // The error is logged and then rethrown, so the caller still sees the failure.
            _logger.LogAsError(ex, "Erro inesperado");
            throw;
        }
    }

    [HttpGet]
    [Route("GetContingenciaOff")]
    public async Task<IList<AutorizacoesPendentes>> GetContingenciaOffAsync()
    {
        var autorizacoesPendentes = await _unitOfWork.AutorizacoesPendentesRepository.GetContingenciaOffAsync((int)TipoProduto.NFCe);
        // At most 50 pending NFC-e authorisations are returned, in whatever order the repository
        // gives them.
        var oLista = autorizacoesPendentes.Take(50).ToList();
        return oLista;
    }

    [HttpPost]
    [Route("GetContingenciaOffFiltros")]
    public async Task<IList<AutorizacoesPendentes>> GetContingenciaOffFiltrosAsync(Filtros filtros)
    {
        var autorizacoesPendentes = await _unitOfWork.AutorizacoesPendentesRepository.GetContigenciaOffFiltrosAsync(filtros, (int)TipoProduto.NFCe);
        return autorizacoesPendentes;
    }

    [HttpPost]
    [Route("GetContingenciaOffSAT")]
    public async Task<IList<AutorizacoesPendentes>> GetContingenciaOffSatAsync()
    {
        // An empty Filtros object is passed, so CF-e results depend only on the repository's
        // defaults for an unfilled filter.
        var filtros = new Filtros();
        var autorizacoesPendentes = await _unitOfWork.AutorizacoesPendentesRepository.GetContigenciaOffFiltrosAsync(filtros, (int)TipoProduto.CFe);
        return autorizacoesPendentes;
    }

    [HttpGet]
    [Route("GetEmissorCNPJ")]
    public async Task<Emit?> GetEmissorCnpjAsync()
    {
        var ep = await _unitOfWork.EmissorPrincipalRepository.GetEmissorPrincipalAsync();
        if (ep is null)
        {
            _logger.LogAsInformation("Emissor principal não está cadastrado", nameof(GetEmissorCnpjAsync));
            return null;
        }

        var emissor = await _unitOfWork.EmitRepository.GetEmitByIndicaAutorizacaoAsync();
        return emissor;
    }

    [HttpGet]
    [Route("GetEmissores")]
    public async Task<IList<Emit>> GetEmissoresAsync()
    {
        try
        {
            var emissores = new List<Emit>();
            var ep = await _unitOfWork.EmissorPrincipalRepository.GetEmissorPrincipalAsync();
            if (ep is not null)
            {
                var emissorPrincipal = await _unitOfWork.EmitRepository.GetEmitByCNPJAsync(ep.CNPJ);
                if (emissorPrincipal is not null)
                {
                    if (ep.Indica_Acesso_Servidor == 1)
                        emissorPrincipal.Central_Contingencia = 0;
                    emissores.Add(emissorPrincipal);
                }
            }

            if (ep is not null)
            {
                if (ep.Indica_Acesso_Servidor == 0)
                {
                    var emissoresNaoPrincipais = await _unitOfWork.EmitRepository.GetEmissoresAsync();
                    if (emissoresNaoPrincipais is not null && emissoresNaoPrincipais.Any())
                    {
                        var demaisEmissores = new List<Emit>();
                        // Emitters with the main CNPJ are removed, and Union then drops duplicates
                        // using Emit's default equality while keeping the main emitter first,
                        // because Union yields the first sequence before the second.
                        demaisEmissores.AddRange(emissoresNaoPrincipais.Where(x => !x.CNPJ.Equals(ep.CNPJ)));
                        var listaCompletaEmissores = new List<Emit>();
                        listaCompletaEmissores.AddRange(emissores.Union(demaisEmissores));
                        emissores = listaCompletaEmissores;
                    }
                }
            }

            return emissores;
        }
        catch (Exception ex)
        {
            _logger.LogAsError(ex, "Erro inesperado");
            throw;
        }
    }

    [HttpPost]
    [Route("GetGuardaNFCeIntegrador")]
    public IList<RetornoAutorizacoes> GetGuardaNFCeIntegradorAsync()
    {
        var listaRetAutorizacoes = new List<RetornoAutorizacoes>();

        listaRetAutorizacoes.AddRange(
            _unitOfWork.RetornoAutorizacoesRepository.GetRetornoAutorizacoes()
                .Where(o => o.StatusSincronizacaoMID > 0)
                .OrderBy(o => o.StatusSincronizacaoMID)
                .ThenByDescending(m => m.data_alteracao)
                .Take(100)
            );

        return listaRetAutorizacoes;
    }

    [HttpGet]
    [Route("GetUltimaComunicacaoHist")]
    public async Task<ComunicacoesHist> GetUltimaComunicacaoHistAsync()
    {
        var chist = await _unitOfWork.ComunicacoesHistRepository.GetUltimaComunicacaoHistDTOAsync();
        return chist;
    }

    [HttpGet]
    [Route("Hc")]
    public IActionResult HealthCheck()
    {
        return Ok();
    }

    [HttpGet]
    [Route("ModelosSAT_Disponiveis")]
    public async Task<IList<ModeloSat>> ModelosSatDisponiveisAsync(byte idFabricante)
    {
        // Lists the SAT models the repository holds for the given manufacturer id, the same byte
        // id used for FabricantesAutorizados.
        var oListModelosSAT = await _unitOfWork.ModeloSatRepository.GetByFabricanteAsync(idFabricante);
        return oListModelosSAT;
    }

    [HttpPost]
    [Route("SaveComunicacao")]
    public async Task<Comunicacoes> SaveComunicacaoAsync(Comunicacoes comunicacao)
    {
        // A record without a URL is not saved and the caller gets null.
        if (string.IsNullOrEmpty(comunicacao.URL)) return null;

        // Indica_PDE is always forced to 0 here, whatever the caller sent.
        comunicacao.Indica_PDE = 0;
        if (comunicacao.Id_comunicacoes > 0)
        {
            await _unitOfWork.ComunicacaoRepository.UpdateInDataBaseAndCacheAsync(comunicacao);

            // After updating an existing record, every other record with the same URL is deleted
            // so one entry remains per URL; inserting a new record does not remove duplicates.
            var duplicados = await _unitOfWork.ComunicacaoRepository.SearchListAsync(x => x.Id_comunicacoes != comunicacao.Id_comunicacoes && x.URL == comunicacao.URL);
            foreach (var item in duplicados)
            {
                await _unitOfWork.ComunicacaoRepository.DeleteByIdAsync(item.Id_comunicacoes);
            }
        }
        else
        {
            await _unitOfWork.ComunicacaoRepository.SaveAsync(comunicacao);
        }

        // The token is cleared only after saving, so the stored value is kept while the response
        // hides it.
        comunicacao.token_autenticacao = null;
        return comunicacao;
    }

    [HttpPost]
    [Route("SaveConfigHOSTsSAT")]
    public async Task<string> SaveConfigHostSatAsync(IList<HostComunicacaoSat> oListHostComunicacaoSATs)
    {
        _logger.LogAsInformation("ListHostComunicacaoSATs", oListHostComunicacaoSATs);
        try
        {
            var message = await _unitOfWork.HostComunicacaoSatRepository.SalvarAsync(oListHostComunicacaoSATs);
            try
            {
                // The instance is discarded, so only the work done by the GerenciadorSat
                // constructor matters here; its failures are logged and do not stop the save from
                // being reported.
                _ = new GerenciadorSat(_unitOfWork, _loggerAdapter);
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Erro inesperado");
            }
            // Set after a successful save even when building GerenciadorSat failed.
            ClientParameters.Processar.ShouldSeekSatSubscription = true;
            return message;
        }
        catch (Exception ex)
        {
            _logger.LogAsError(ex, "Erro inesperado");
            return ex.Message;
        }
    }

    [HttpPost]
    [Route("SetContingenciaOffLine")]
    public async Task<bool> SetContingenciaOffLineAsync(bool modooffline)
    {
        try
        {
            _logger.LogAsInformation($"modooffline={modooffline}");
            var config = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();

            config.modoOffline = (byte)(modooffline ? ModoOffline.Sim : ModoOffline.Nao);

            await _unitOfWork.ConfiguracaoRepository.UpdateConfiguracoesInDatabaseAndCacheAsync(config);

            return true;
        }
        catch (Exception ex)
        {
            _logger.LogAsError(ex, "Erro inesperado");
            return false;
        }
    }

    [HttpPost]
    [Route("UpdateConfig")]
    public async Task<RetornoSat> UpdateConfigAsync(Configuracoes config)
    {
        var retorno = new RetornoSat();
        // Blank paths become empty strings before normalising, so NormalizeToOSPlatform never
        // receives null. Positions 0 to 2 are backup, XML and DANFE; positions 3 and 4 are the
        // integrator input and output.
        var paths = new[]{
          string.IsNullOrWhiteSpace(config.pathBackup) ? "" : config.pathBackup,
          string.IsNullOrWhiteSpace(config.PathXML) ? "" : config.PathXML,
          string.IsNullOrWhiteSpace(config.PathDanfe) ? "" : config.PathDanfe,
          string.IsNullOrWhiteSpace(config.IntegradorInput) ? "" : config.IntegradorInput,
          string.IsNullOrWhiteSpace(config.IntegradorOutput) ? "" : config.IntegradorOutput
        }.Select(x => x.NormalizeToOSPlatform()).ToArray();

        if (string.IsNullOrWhiteSpace(paths[0]))
        {
            retorno.mensagem = "Caminho Backup não informado!";
            return retorno;
        }

        // A true result from CreateSettingsDirectory is treated as failure. Any stops at the first
        // such path, so later directories are not attempted.
        if (paths.Take(3).Any(UtilCommon.CreateSettingsDirectory))
        {
            retorno.mensagem = "Caminho incorreto ou inexistente!";
            return retorno;
        }

        if (config.tempoBackup < 1)
        {
            retorno.mensagem = "Intervalo do backup deve ser maior que 0!";
            return retorno;
        }

        var ep = await _unitOfWork.EmissorPrincipalRepository.GetEmissorPrincipalAsync();
        var emissor = ep is null ? null : await _unitOfWork.EmitRepository.GetEmitByCNPJAsync(ep.CNPJ);

        if (UtilizaIntegradorFiscal(config, emissor))
        {
            // Integrator directories are created only when the integrator is used, and their
            // results are ignored.
            paths.Skip(3).ToList().ForEach(x => UtilCommon.CreateSettingsDirectory(x));
        }

        // In NFC-e mode the manufacturer is forced to the emulator, which also makes CarregaDll
        // return false below, so no driver is loaded.
        if (config.utilizaSAT == TipoSolicitacaoVenda.NFCe.GetHashCode())
        {
            config.fabricante = Convert.ToByte(Fabricante.Emulador); //99
        }

        // The integrator forces model 98 onto the incoming config before it is compared with the
        // stored one and saved.
        if (UtilizaIntegradorFiscal(config, emissor))
        {
            config.modeloSAT = 98;
        }

        var configInDatabase = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();

        // The driver is unloaded before saving only when the settings changed in a way that
        // invalidates it and SAT is still in use; an unload error is logged and the update goes
        // on.
        if (DescarregaDll(config, configInDatabase, emissor) && UtilizaSAT(config, emissor))
        {
            try
            {
                SatDeviceDriver.Unload();
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Não foi possível descarregar a DLL do SAT");
            }
        }

        // The stored record is updated field by field from the request, so any column not listed
        // here keeps its database value.
        configInDatabase.tipoCertificadoSAT = config.tipoCertificadoSAT;
        configInDatabase.codigoAtivacaoSAT = config.codigoAtivacaoSAT;
        configInDatabase.cnpjContribuinteSAT = config.cnpjContribuinteSAT;
        configInDatabase.cnpjSoftwareSAT = config.cnpjSoftwareSAT;
        configInDatabase.modoOffline = config.modoOffline;
        configInDatabase.pathBackup = config.pathBackup;
        configInDatabase.tempoBackup = config.tempoBackup;
        configInDatabase.IdentificacaoPdv = config.IdentificacaoPdv;
        configInDatabase.LogSAT = config.LogSAT;
        configInDatabase.utilizaSAT = config.utilizaSAT;
        configInDatabase.fabricante = config.fabricante;
        configInDatabase.modeloSAT = config.modeloSAT;
        configInDatabase.tempoTimeOut = config.tempoTimeOut;
        configInDatabase.Ciclo_Threads = config.Ciclo_Threads;
        configInDatabase.Ciclo_Thread_Contingencia = config.Ciclo_Thread_Contingencia;
        configInDatabase.Ciclo_Thread_Comunica_Central = config.Ciclo_Thread_Comunica_Central;
        configInDatabase.PathXML = config.PathXML;
        configInDatabase.PathDanfe = config.PathDanfe;
        configInDatabase.maximoFilaSAT = config.maximoFilaSAT;
        configInDatabase.tempoTimeOutSAT = config.tempoTimeOutSAT;
        configInDatabase.Contingencia_apos_M0020 = config.Contingencia_apos_M0020;
        configInDatabase.IntegradorInput = config.IntegradorInput;
        configInDatabase.IntegradorOutput = config.IntegradorOutput;
        configInDatabase.UtilizaIntegradorHomol = config.UtilizaIntegradorHomol;
        configInDatabase.CheckValidHost = config.CheckValidHost;

        // Settings are saved before any driver load, so they persist even when loading or the
        // status query fails afterwards.
        await _unitOfWork.ConfiguracaoRepository.UpdateConfiguracoesInDatabaseAndCacheAsync(configInDatabase);

        _logger.LogAsInformation(nameof(config), config);
        // Both early exits return 08000 with an empty message: the settings were saved and no
        // device needs to be queried.
        if (!CarregaDll(config, emissor))
        {
            retorno.EEEEE = "08000";
            return retorno;
        }

        if (!UtilizaSAT(config, emissor))
        {
            retorno.EEEEE = "08000";
            return retorno;
        }

        try
        {
            var sat = new Infrastructure.Services.Sat(_unitOfWork, _loggerAdapter, "UpdateConfig ConsultarStatusOperacional");
            // Carrega_DLLAsync reports a failed load through SatDeviceDriver.Initialized, which is
            // checked next.
            await sat.Carrega_DLLAsync("UpdateConfig ConsultarStatusOperacional");

            if (!SatDeviceDriver.Initialized)
            {
                retorno.EEEEE = "08001";
                retorno.mensagem = "Não foi possível carregar a DLL do Fabricante.";
                _logger.LogAsDebug(retorno.mensagem);
                return retorno;
            }

            retorno = await sat.ConsultarStatusOperacionalAsync(config.codigoAtivacaoSAT);
            if (retorno is null)
            {
                return new RetornoSat { EEEEE = "08001", mensagem = "Não houve retorno do SAT" };
            }

            // Any code other than 10000 is passed back to the caller, and the model and serial
            // number are left unchanged.
            if (retorno.EEEEE != "10000")
            {
                return retorno;
            }

            var modelo = await _unitOfWork.ModeloSatRepository.GetByIdModeloSatAsync(config.modeloSAT);
            modelo.Versao_SAT = retorno.VER_SB;
            // Replace acts on every occurrence, so for example "00.07" becomes "0.07".
            modelo.Versao_layout = retorno.VER_LAYOUT.StartsWith("00") ? retorno.VER_LAYOUT.Replace("00", "0") : retorno.VER_LAYOUT;
            if (modelo.Versao_layout == "0.06") modelo.Versao_layout = "0.07"; // ignora 0.06 e apresenta 0.07
            await _unitOfWork.ModeloSatRepository.UpdateModeloSatAsync(modelo);
            // The local serial number is saved from the status reply, and the subscription flag is
            // raised so the new device is picked up.
            await _unitOfWork.HostComunicacaoSatRepository.UpdateNumeroSerieSatLocalAsync(retorno.NSERIE);
            ClientParameters.Processar.ShouldSeekSatSubscription = true;
            return retorno;
        }
        catch (Exception ex)
        {
            _logger.LogAsError(ex, "Não foi possível carregar a DLL do Fabricante.");
            retorno = new RetornoSat { EEEEE = "08001", mensagem = "Não foi possível carregar a DLL do Fabricante." + ". Erro=" + ex.Message };
            return retorno;
        }
        finally
        {
            // Logs whatever retorno holds when the method leaves; on the path that returns a fresh
            // "Não houve retorno do SAT" result, this is the null value from the status query.
            _logger.LogAsInformation(nameof(retorno), retorno);
        }
    }


    [HttpGet]
    [Route("Verifica_Ambiente_Testes")]
    public string Verifica_Ambiente_Testes()
    {
        // The answer depends only on whether any file with the ".teste" extension exists in the
        // working directory: "SIM" if one does, the other literal if not.
        var arqs = Directory.GetFiles(AppDirectories.WorkingDirectory, "*.teste");
        return arqs is null || arqs.Length == 0 ? "NéO" : "SIM";
    }
}
