/*
 * Shared base for the fiscal products that checks a request before it is sent. It finds the
 * issuer's CNPJ on the request object, loads the stored issuer and checks communication and
 * authorization data. InitialValidationsAsync and the Check methods report a failure by throwing
 * RetornoPadraoException, while ValidateDataBeforeSendingAsync and its callers return the error as
 * the first tuple item. The validations fill emitente, emissor, retorno and _dadosAutorizacao,
 * which later steps and the cloud calls read, so a validation must run first on the same instance.
 */
using Client.VALNENEX;
using Client.VALNENEX.Model;
using Client.Common;
using Client.Common.Exceptions;
using Client.Common.External;
using Client.Common.External.Model;
using Client.Common.Models.DTO;
using Client.VALNENEX.Domains;
using Microsoft.EntityFrameworkCore;
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Common.Util;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Tools.Extensions;
using Client.Tools.IO;
using DanfeGenerator.Interfaces;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using MidaZa.Domain.Models.RequestPayload.Cancelamento;
using MidaZa.Domain.Models.RequestPayload.Consulta;
using MidaZa.Domain.Models.RequestPayload.Inutilizacao;
using System;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;

namespace Client.Infrastructure.Services.Core;

public class AbstractProduto
{
    public AbstractProduto(IUnitOfWork unitOfWork, ILoggerAdapter logger, IDanfeFactory danfeGeneratorFactory = null)
    {
        _unitOfWork = unitOfWork;
        // danfeGeneratorFactory defaults to null, so the first form builds UtilCommon without one.
        _utilRetorno = new UtilCommon(unitOfWork, logger, danfeGeneratorFactory);
        msgErros = new Erros();
        _dadosAutorizacao = new DadosAutorizacao();
        _logger = logger;
        retorno = new RetornoPadrao();
        UrlEspecifica = "";

        // A '#'-separated list of codes with '#' at both ends, so every code is enclosed by the
        // delimiter on each side.
        CodigosRejeicaoIntegracaoSap = "#MC005#MC009#M0003#M0004#M0005#M0007#M0016#M0020#M0036#M0037#M0038#M9999#108#109#202#213#280#281#282#283#284#285#286#290#291#292#293#294#295#296#297#298#299#999#";
    }


    /// <summary>
    /// The form the products build: their own UtilCommon (with the DANFE factory they were given)
    /// and the HTTP client for the cloud.
    /// </summary>
    public AbstractProduto(IUnitOfWork unitOfWork, ILoggerAdapter loggerDelegate, UtilCommon utilCommon, IHttpClientEvo httpClient) : this(unitOfWork, loggerDelegate)
    {
        // Runs after the chained constructor, so it replaces the UtilCommon built there; readonly
        // fields may be reassigned in any constructor.
        _utilRetorno = utilCommon;
        _httpClient = httpClient;
    }

    /// <summary>
    /// Set only by the second constructor; it stays null when the first one is used.
    /// </summary>
    protected readonly IHttpClientEvo _httpClient;

    protected const string erroValidacao = "Erro na Validação";

    protected readonly IUnitOfWork _unitOfWork;

    protected readonly UtilCommon _utilRetorno;

    protected readonly Erros msgErros;

    /// <summary>
    /// Holds the cloud URL and token. ValidateAuthorizationDataAsync copies them from the first
    /// Comunicacao row, and RetornaDadosComunicacao may replace the whole object.
    /// </summary>
    protected DadosAutorizacao _dadosAutorizacao;

    protected ILoggerAdapter _logger;

    protected Comunicacao comunicacao;

    /// <summary>
    /// Deserialized from emitente.dadosEmissor by the validations. It is read by
    /// CheckIfIssuerIsActive, CheckEnvironmentType and CheckOfflineModeAsync.
    /// </summary>
    protected DadosEmissor emissor;

    protected Emit emitente;

    /// <summary>
    /// Overwritten by most steps of a request; the send paths treat null as no error so far.
    /// </summary>
    protected RetornoPadrao retorno;

    protected string UrlEspecifica;

    protected string xmlDistribuicaoEvento;


    protected DateTime? DataAlteracao { get; set; } = null;

    public bool AtualizaEmissores { get; set; }

    public string CarregarNovoEmissor { get; set; }

    public string CodigosRejeicaoIntegracaoSap { get; }

    public string RecarregarCnpj { get; set; }

    /// <summary>
    /// The product whose licence EnviaCloudAsync checks; NFS-e (the default) skips the check.
    /// </summary>
    protected virtual TipoProduto Produto => TipoProduto.nfse;

    /// <summary>
    /// Returns (X012 error, null) when no authorization data is stored, otherwise (null, data),
    /// following the tuple convention of the returning validations.
    /// </summary>
    async Task<(RetornoPadrao, DataAutorizacaoBll)> ReturnAuthorizationData()
    {
        var dadosAutorizacao = await _unitOfWork.AutenticacaoRepository.BuscaDadosAutorizacaoAsync();

        if (dadosAutorizacao is null)
        {
            return (msgErros.RetornaErro(CodigosErro.X012), null);
        }

        return (null, dadosAutorizacao);
    }

    /// <summary>
    /// The local comunicacao hides the field of the same name. Throws X011 when no communication
    /// row exists; the URL and token are copied before the X012 check for authorization data.
    /// </summary>
    async Task ValidateAuthorizationDataAsync()
    {
        var comunicacao = await _unitOfWork.ComunicacaoRepository.FirstOrDefaultAsync();

        if (comunicacao is null)
        {
            throw new RetornoPadraoException(msgErros.RetornaErro(CodigosErro.X011));
        }

        _dadosAutorizacao.UrlAutorizacao = comunicacao.URL;
        _dadosAutorizacao.TokenAutorizacao = comunicacao.token_autenticacao;

        if (await _unitOfWork.AutenticacaoRepository.BuscaDadosAutorizacaoAsync() is null)
        {
            throw new RetornoPadraoException(msgErros.RetornaErro(CodigosErro.X012));
        }
    }

    /// <summary>
    /// Matches public instance properties ignoring case, so "cnpj" finds a property named Cnpj.
    /// </summary>
    private static bool ExistsProperty(object objectRef, string propertyName)
    {
        return objectRef.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase) != null;
    }

    /// <summary>
    /// Same lookup as ExistsProperty. Any failure, such as a throwing getter, gives null instead of
    /// an exception.
    /// </summary>
    private static object GetPropertyValue(object objectRef, string propertyName)
    {
        object propertyValue = null;

        try
        {
            var propertyInfo = objectRef.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);

            if (propertyInfo != null)
            {
                propertyValue = propertyInfo.GetValue(objectRef, null);
            }
        }
        catch
        {
            propertyValue = null;
        }

        return propertyValue;
    }

    private static string Valida_Email(string email)
    {
        if (string.IsNullOrWhiteSpace(email))
        {
            return string.Empty;
        }

        email = UtilTransformadores.RemoveAccent(email.ToLower());

        if (!Regex.IsMatch(email, @"^[A-Za-z0-9]([A-Za-z0-9._-]*[A-Za-z0-9])?@[A-Za-z0-9]([A-Za-z0-9.-]*[A-Za-z0-9])?\.[A-Za-z]{2,}$"))
        {
            return string.Empty;
        }

        return email;
    }

    /// <summary>
    /// Returns the CNPJ when the main issuer allows server access, otherwise the empty string; the
    /// callers use it to choose X999 over X003 for an unknown issuer.
    /// </summary>
    async Task<string> Carrega_Emissor_Acesso_ServidorAsync(string cnpj)
    {
        var emissor_principal = await _unitOfWork.EmissorPrincipalRepository.GetEmissorPrincipalAsync();

        if (emissor_principal.Indica_Acesso_Servidor == 1)
        {
            return cnpj;
        }

        return "";
    }

    /// <summary>
    /// An object with an xml property gives null, leaving the XML to the caller. Otherwise the CNPJ
    /// property is used, then a chNFe access key from which GetCNPJByChave takes the CNPJ. A
    /// present but blank value throws X003, and an object with none of these gives null.
    /// </summary>
    private string GetCnpjFromObject(object objeto)
    {
        if (ExistsProperty(objeto, "xml"))
        {
            return null;
        }

        if (ExistsProperty(objeto, "CNPJ"))
        {
            var cnpjObj = GetPropertyValue(objeto, "CNPJ");

            if (cnpjObj is null || string.IsNullOrWhiteSpace(cnpjObj.ToString()))
            {
                throw new RetornoPadraoException(msgErros.RetornaErro(CodigosErro.X003, [""]));
            }

            if (string.IsNullOrWhiteSpace(cnpjObj.ToString()))
            {
                throw new RetornoPadraoException(msgErros.RetornaErro(CodigosErro.X003, [""]));
            }

            return cnpjObj.ToString();
        }

        if (ExistsProperty(objeto, "chNFe"))
        {
            var chaveAcessoObj = GetPropertyValue(objeto, "chNFe");

            if (chaveAcessoObj is null || string.IsNullOrWhiteSpace(chaveAcessoObj.ToString()))
            {
                throw new RetornoPadraoException(msgErros.RetornaErro(CodigosErro.X003, [""]));
            }

            var cnpjStr = UtilCommon.GetCNPJByChave(chaveAcessoObj.ToString());

            if (string.IsNullOrWhiteSpace(cnpjStr))
            {
                throw new RetornoPadraoException(msgErros.RetornaErro(CodigosErro.X003, [""]));
            }

            return cnpjStr;
        }
        return null;
    }

    /// <summary>
    /// An explicit cnpj wins, then one found on the object, and last the CNPJ inside the emit
    /// element of the xml property. That XML must parse (else X002) and must hold emit and CNPJ
    /// (else X003).
    /// </summary>
    private string GetCnpjInXml(object objeto, string cnpj)
    {
        if (!string.IsNullOrWhiteSpace(cnpj))
        {
            return cnpj;
        }

        cnpj = GetCnpjFromObject(objeto);
        if (!string.IsNullOrWhiteSpace(cnpj))
        {
            return cnpj;
        }

        // Reached only when no CNPJ or chNFe is found. If there is no xml property either, the
        // null value is rejected with X002 below.
        var xml = GetPropertyValue(objeto, "xml")?.ToString();

        if (string.IsNullOrWhiteSpace(xml))
        {
            throw new RetornoPadraoException(msgErros.RetornaErro(CodigosErro.X002));
        }

        try
        {
            var xmlDoc = new XmlDocument();
            // Parsed only to prove the text is well-formed; the values are then read from the raw
            // string.
            xmlDoc.LoadXml(xml);
        }
        catch
        {
            throw new RetornoPadraoException(msgErros.RetornaErro(CodigosErro.X002));
        }

        var emit = UtilTransformadores.GetConteudoTag(xml, "emit");

        if (string.IsNullOrEmpty(emit))
        {
            throw new RetornoPadraoException(msgErros.RetornaErro(CodigosErro.X003, [""]));
        }
        cnpj = UtilTransformadores.GetConteudoTag(emit, "CNPJ");

        if (string.IsNullOrWhiteSpace(cnpj))
        {
            throw new RetornoPadraoException(msgErros.RetornaErro(CodigosErro.X003, [""]));
        }

        return cnpj;
    }

    protected static bool CheckEnvironment(DadosEmissor emissor)
    {
        return emissor.Ambiente_Homologacao == 1;
    }

    protected static string ValidateEmail(string email)
    {
        if (string.IsNullOrWhiteSpace(email))
        {
            return null;
        }

        var emailsValidos = new StringBuilder();
        var emails = email.Replace("\r", "").Replace("\n", "").Replace("\t", "").Replace(",", ";").Trim().Split(';');

        for (int x = 0; x < emails.Length; x++)
        {
            emails[x] = emails[x].Trim();

            if (string.IsNullOrEmpty(emails[x]) || emails[x][0] == '@')
            {
                continue;
            }

            var aux = Valida_Email(emails[x]);

            if (string.IsNullOrWhiteSpace(aux))
            {
                continue;
            }

            if (emailsValidos.Length > 0)
            {
                emailsValidos.Append(';');
            }

            emailsValidos.Append(aux);
        }

        if (emailsValidos.Length == 0)
        {
            return null;
        }

        return emailsValidos.ToString();
    }

    /// <summary>
    /// Fills a zero TpAmb from the loaded issuer, so emissor must already be set.
    /// </summary>
    protected void CheckEnvironmentType(ref DadosNFCe dadosVenda)
    {
        if (dadosVenda.TpAmb == 0)
        {
            dadosVenda.TpAmb = emissor.Ambiente;
        }
    }

    /// <summary>
    /// Returns silently for NFS-e, when no issuer is loaded, or when the issuer is active.
    /// Otherwise it sets retorno to X001 with cStat M0002 and the inactivation reason, logs the
    /// timing and throws.
    /// </summary>
    protected void CheckIfIssuerIsActive(DateTime dtInicioAutorizacao, TipoProduto produto = TipoProduto.nfse)
    {
        if (produto == TipoProduto.nfse)
        {
            return;
        }

        if (emissor is null)
        {
            return;
        }

        if (emissor.Inativo == (int)SituacaoEmissor.Ativo)
        {
            return;
        }

        retorno = msgErros.RetornaErro(CodigosErro.X001);
        retorno.cStat = "M0002";
        retorno.xMotivo = emissor.MotivoInativacao;

        _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicioAutorizacao), retorno, false, "CheckIfIssuerIsActive");
        throw new RetornoPadraoException(retorno);
    }

    protected void CheckIfUserIsInvalid(DateTime dtInicioAutorizacao, Configuracoes config)
    {
        if (!config.UsuarioSenhaInvalidos)
        {
            return;
        }

        retorno = msgErros.RetornaErro(CodigosErro.Y003);
        _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicioAutorizacao), retorno, false, "CheckIfUserIsInvalid");

        throw new RetornoPadraoException(retorno);
    }

    /// <summary>
    /// Only in homologation: returns the first code, in array order, whose &lt;code&gt;.txt file
    /// exists in the working directory, otherwise null.
    /// </summary>
    protected virtual string UtilizaTesteFimAFim(bool ambienteHomologacao)
    {
        if (!ambienteHomologacao)
        {
            return null;
        }

        foreach (var testes in new[] { "M0020", "M9999", "999", "105", "136", "656", "108", "109", "202", "203", "301", "302", "464", "656" })
        {
            if (System.IO.File.Exists(PathExtensions.CombineOSPlatform(new[] { AppDirectories.WorkingDirectoryFullPath, testes + ".txt" })))
            {
                return testes;
            }
        }

        return null;
    }

    /// <summary>
    /// When the issuer's state uses CFe SAT and offline mode is on, it switches the mode off on the
    /// passed config and saves that to the database and cache.
    /// </summary>
    protected async Task CheckOfflineModeAsync(Configuracoes config)
    {
        if (emissor.Estado_Utiliza_CFe_SAT.Value == (int)EstadoUtilizaCfeSat.Sim && config.modoOffline == (byte)ModoOffline.Sim)
        {
            config.modoOffline = (byte)ModoOffline.Nao;

            await _unitOfWork.ConfiguracaoRepository.UpdateConfiguracoesInDatabaseAndCacheAsync(config);

            _logger.LogAsInformation("Estado não permite Contingência", "CheckOfflineModeAsync");
        }
    }

    /// <summary>
    /// Throwing form of the checks, in this order: null object X001; unknown issuer X999 when
    /// server access is allowed, else X003 with the CNPJ; inactive issuer X001 with cStat M0002;
    /// missing communication or authorization data; missing configuration Z022; invalid user Y003.
    /// On success emitente, emissor and _dadosAutorizacao are filled and the freshly loaded
    /// configuration is returned.
    /// </summary>
    protected async Task<Configuracoes> InitialValidationsAsync(object objeto)
    {
        if (objeto is null)
        {
            throw new RetornoPadraoException(msgErros.RetornaErro(CodigosErro.X001));
        }

        var cnpj = GetCnpjInXml(objeto, null);

        emitente = await _unitOfWork.EmitRepository.GetEmitByCNPJAsync(cnpj);

        if (emitente is null)
        {
            // Left set on the instance when server access is allowed, holding the CNPJ that was
            // not found.
            CarregarNovoEmissor = await Carrega_Emissor_Acesso_ServidorAsync(cnpj);

            if (string.IsNullOrWhiteSpace(CarregarNovoEmissor))
            {
                throw new RetornoPadraoException(msgErros.RetornaErro(CodigosErro.X003, [cnpj]));
            }
            else
            {
                throw new RetornoPadraoException(msgErros.RetornaErro(CodigosErro.X999));
            }
        }

        emissor = JsonSerializerHelper.Deserialize<DadosEmissor>(emitente.dadosEmissor);

        if (emissor.Inativo == (int)SituacaoEmissor.Inativo)
        {
            retorno = msgErros.RetornaErro(CodigosErro.X001);
            retorno.cStat = "M0002";
            retorno.xMotivo = emissor.MotivoInativacao;

            throw new RetornoPadraoException(retorno);
        }

        if (emissor.DataAlteracao.HasValue)
        {
            DataAlteracao = emissor.DataAlteracao;
        }


        await ValidateAuthorizationDataAsync();

        var configuracoes = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();

        if (configuracoes is null)
        {
            throw new RetornoPadraoException(msgErros.RetornaErro(CodigosErro.Z022));
        }

        if (configuracoes.UsuarioSenhaInvalidos)
        {
            throw new RetornoPadraoException(msgErros.RetornaErro(CodigosErro.Y003));
        }

        return configuracoes;
    }

    /// <summary>
    /// Returning form of the checks: a RetornoPadraoException from the CNPJ lookup comes back as
    /// (error, null). It neither rejects an inactive issuer nor loads the configuration. The
    /// dadosAutorizacao passed in is returned only on the early errors; on success the stored
    /// authorization data is returned.
    /// </summary>
    protected async Task<(RetornoPadrao, DataAutorizacaoBll)> ValidateDataBeforeSendingAsync(object objeto, DataAutorizacaoBll dadosAutorizacao, string cnpjAux = null)
    {
        try
        {
            if (objeto is null)
            {
                return (msgErros.RetornaErro(CodigosErro.X001), dadosAutorizacao);
            }

            var cnpj = GetCnpjInXml(objeto, cnpjAux);

            emitente = await _unitOfWork.EmitRepository.GetEmitByCNPJAsync(cnpj);

            if (emitente is null)
            {                
                CarregarNovoEmissor = await Carrega_Emissor_Acesso_ServidorAsync(cnpj);

                if (string.IsNullOrEmpty(CarregarNovoEmissor))
                {
                    return (msgErros.RetornaErro(CodigosErro.X003, [""]), dadosAutorizacao);
                }
                else
                {
                    return (msgErros.RetornaErro(CodigosErro.X999), dadosAutorizacao);
                }
            }

            emissor = JsonSerializerHelper.Deserialize<DadosEmissor>(emitente.dadosEmissor);

            if (emissor.DataAlteracao.HasValue)
            {
                DataAlteracao = emissor.DataAlteracao;
            }

            return await ReturnAuthorizationData();
        }
        catch (RetornoPadraoException ex)
        {
            return (ex.RetornoPadrao, null);
        }
    }

    /// <summary>
    /// Turns a returned validation error into a logged exception.
    /// </summary>
    protected async Task ValidateEmitDataBeforeCancelingAsync(DateTime dtInicioAutorizacao, DadosCancelamento dadosCancelamento, DataAutorizacaoBll dadosAutorizacao)
    {
        var resultadoValidacao = await ValidateDataBeforeSendingAsync(dadosCancelamento, dadosAutorizacao);

        retorno = resultadoValidacao.Item1;

        if (retorno is not null)
        {
            _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicioAutorizacao) + erroValidacao, retorno, false, "ValidateEmitDataBeforeCancelingAsync");
            
            throw new RetornoPadraoException(retorno);
        }
    }

    /// <summary>
    /// Asks the cloud for the note without the local checks of the product; the string is the URL
    /// that answered.
    /// </summary>
    protected async Task<(RetornoPadrao?, string)> ConsultaNFSecundaria(DadosConsulta dadosConsulta, bool bGravarLog = false)
    {
        var dtInicio = DateTime.Now;
        comunicacao = new Comunicacao(_unitOfWork, _dadosAutorizacao, _logger);
        (retorno, _dadosAutorizacao) = await comunicacao.RetornaDadosComunicacao(_dadosAutorizacao);
        // If the communication data cannot be obtained, that error is returned with no URL.
        if (retorno is not null)
            return (retorno, null);

        try
        {
            retorno = JsonSerializerHelper.Deserialize<RetornoPadrao>(await comunicacao.ExecutaHttpAsync(TipoHttp.POST, "api/NFCWebApi/ConsultaNFCeNumero", JsonSerializerHelper.Serialize(dadosConsulta)));
        }
        catch (Exception ex)
        {
            // An HTTP or parsing failure becomes an ErroRetorno result rather than an exception.
            retorno = msgErros.RetornaErro(CodigosErro.ErroRetorno, ex.Message);
        }

        if (bGravarLog)
            _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio, comunicacao.Tempo_Autenticacao, comunicacao.Tempo_Autorizacao), retorno, false, nameof(ConsultaNFSecundaria));

        return (retorno, _dadosAutorizacao.UrlAutorizacao);
    }

    /// <summary>
    /// Validates the request's issuer, sends it to the cloud path and returns the answer. For a
    /// RetornoPadrao answer the failures come back as results; for any other a validation failure
    /// throws RetornoPadraoException and a sending failure its own exception.
    /// </summary>
    protected async Task<T> EnviaCloudAsync<T>(object dados, string api, string cnpj = null, TipoHttp tipoHttp = TipoHttp.POST, string conteudo = null) where T : class
    {
        var dtInicio = DateTime.Now;
        _logger.LogAsInformation(api, dados, false, nameof(EnviaCloudAsync));

        (retorno, _) = await ValidateDataBeforeSendingAsync(dados, new DataAutorizacaoBll(), cnpj);
        // CheckIfIssuerIsActive reads the emissor just loaded by the validation; its exception
        // becomes retorno in the catch below.
        try
        {
            if (retorno is null)
            {
                // The licence check of the product that sends (M0002 for an inactive issuer).
                CheckIfIssuerIsActive(dtInicio, Produto);
                comunicacao = new Comunicacao(_unitOfWork, _dadosAutorizacao, _logger);
                (retorno, _dadosAutorizacao) = await comunicacao.RetornaDadosComunicacao(_dadosAutorizacao);
            }
        }
        catch (RetornoPadraoException ex)
        {
            retorno = ex.RetornoPadrao;
        }

        if (retorno is not null)
        {
            _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio) + erroValidacao, retorno, false, api);
            // When a RetornoPadrao can be cast to T, the error is returned as the answer;
            // otherwise the cast gives null and the error is thrown.
            return retorno as T ?? throw new RetornoPadraoException(retorno);
        }

        T resposta;
        try
        {
            // conteudo, when given, is sent as-is in place of the serialized dados.
            resposta = JsonSerializerHelper.Deserialize<T>(await comunicacao.ExecutaHttpAsync(tipoHttp, api, conteudo ?? JsonSerializerHelper.Serialize(dados)));
        }
        catch (Exception ex) when (typeof(T) == typeof(RetornoPadrao))
        {
            _logger.LogAsError(ex, "Erro inesperado", api);
            resposta = msgErros.RetornaErro(CodigosErro.WEB, ex.Message) as T;
        }

        _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio, comunicacao.Tempo_Autenticacao, comunicacao.Tempo_Autorizacao), resposta, false, api);
        return resposta;
    }

    /// <summary>
    /// The stored notes of the product for the CNPJ (and series and number when given), newest
    /// change first.
    /// </summary>
    protected async Task<IEnumerable<NotaDetalheRetorno>> ListaNotasAlteradasAsync(DadosConsulta dadosConsulta, TipoProduto produto)
    {
        // Serie and NNF of 0 leave that field unfiltered. Only the 500 most recently changed rows
        // are fetched, and the mapping to NotaDetalheRetorno runs in memory.
        var query = _unitOfWork.RetornoAutorizacoesRepository.GetRetornoAutorizacoes().Where(f => f.cnpj == dadosConsulta.Cnpj && f.id_produto == (int)produto);
        if (dadosConsulta.Serie != 0)
            query = query.Where(f => f.serie == dadosConsulta.Serie);
        if (dadosConsulta.NNF != 0)
            query = query.Where(f => f.numeroNota == dadosConsulta.NNF);

        var notas = await query.OrderByDescending(f => f.data_alteracao).Take(500).ToListAsync();
        return notas.Select(f => new NotaDetalheRetorno
        {
            IdNota = f.id_nota,
            Nota = f.numeroNota,
            Serie = f.serie.ToString(),
            DataNota = f.data_solicitacao,
            Motivo = f.retorno,
            StatusMID = f.CodStatus,
            TipoProduto = f.id_produto
        });
    }

    /// <summary>
    /// Records the e-Conf (financial reconciliation) event as pending and sends it; when the cloud
    /// cannot be reached the row stays pending for ProcessarConciliacaoFinanceiraWorker.
    /// </summary>
    public async Task<RetornoPadrao> GeraEventoConciliacaoFinanceiraAsync(DadosConciliacaoFinanceira dadosConciliacao, TipoConciliacaoFinanceira tipoConciliacao)
    {
        (retorno, _) = await ValidateDataBeforeSendingAsync(dadosConciliacao, new DataAutorizacaoBll());
        if (retorno is not null)
            return retorno;

        // The CNPJ is taken from the access key. Together with the protocol it finds an existing
        // pending row, which is updated, so repeating the call does not add a second row.
        var cnpj = UtilCommon.GetCNPJByChave(dadosConciliacao.ChNFe);
        var pendente = await _unitOfWork.ConciliacaoPendenteRepository.GetConciliacaoPendenteByProtocoloECnpjAsync(dadosConciliacao.Protocolo, cnpj)
            ?? new ConciliacaoPendente { Cnpj = cnpj, Protocolo = dadosConciliacao.Protocolo };
        pendente.DadosConciliacaoFinanceira = JsonSerializerHelper.Serialize(dadosConciliacao);
        pendente.TipoConciliacao = (int)tipoConciliacao;
        pendente.LxStatus = (int)ConciliacaoPendenteStatus.Pendente;
        pendente.Data = DateTime.Now;
        pendente.DataLimite = DateTime.Now.AddDays(1);
        // Saved as pending with a one-day limit before the send, so the record survives a failed
        // send.
        await _unitOfWork.ConciliacaoPendenteRepository.SalvarAsync(pendente);

        try
        {
            return await _utilRetorno.AutorizaECONFAsync(dadosConciliacao, tipoConciliacao, _dadosAutorizacao.UrlAutorizacao, _dadosAutorizacao);
        }
        catch (Exception ex)
        {
            // On failure the pending row stays as saved and a WEB error is returned.
            _logger.LogAsError(ex, ex.Message);
            return msgErros.RetornaErro(CodigosErro.WEB, ex.Message);
        }
    }

    /// <summary>
    /// Deconstructs into locals, so the retorno field is left untouched. On success it clears a
    /// CarregarNovoEmissor value left over from an earlier unknown-issuer lookup.
    /// </summary>
    public async Task<(RetornoPadrao, DataAutorizacaoBll)> ValidateRequestData(object objeto, DataAutorizacaoBll dadosAutorizacao, string cnpjAux = null)
    {
        var (retorno, dadosAutorizacaoAux) = await ValidateDataBeforeSendingAsync(objeto, dadosAutorizacao, cnpjAux);

        if (retorno is null && !string.IsNullOrWhiteSpace(CarregarNovoEmissor))
        {
            CarregarNovoEmissor = string.Empty;
        }

        return (retorno, dadosAutorizacaoAux);
    }
}
