/*
 * Drives one CF-e send to a SAT device and answers lookups of earlier sends. EnviarDadosCfeAsync
 * checks the configuration, builds the XML, loads the manufacturer library and reserves a session
 * under a process-wide lock by inserting a JsonTable row. It then waits in a device queue, sends
 * the XML or replays homologation simulation files, parses the pipe-separated reply and passes it
 * to the return handling that persists the result. Subclasses supply Parse, the operation code,
 * the handler name and SendCfe. Lookups by number, series or protocol rebuild a response from a
 * stored raw reply.
 */
using System.Diagnostics;
using System.Linq.Expressions;
using System.Xml.Linq;
using Client.VALNENEX;
using Client.Common.Exceptions;
using Client.Common.External;
using Client.Common.External.Model;
using Client.Common.Helpers;
using Client.Common.Models;
using Client.Extensions;
using Client.Infrastructure.Classes;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Services;
using Client.Interfaces;
using Client.Models;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Interfaces.RequestPayload;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using Microsoft.EntityFrameworkCore;
using RetornoPadraoClient = Client.Common.Models.RetornoPadraoClient;

namespace Client.Handler;

/// <summary>
/// The semaphore lives in a file-local non-generic class so every closed
/// CfeBaseHandler&lt;TPayload&gt; shares one instance; a static field initialised inside the
/// generic class would be separate for each TPayload.
/// </summary>
file static class CfeSessionLock
{
    internal static readonly SemaphoreSlim Instance = new(1, 1);
}

public abstract partial class CfeBaseHandler<TPayload>(
    IUnitOfWork unitOfWork,
    IScoppedLoggerClient logger,
    IGenerateXmlHandler<TPayload> cfeHandler,
    IFileIOWrapper fileIOWrapper
) : ICfeHandler<TPayload> where TPayload : IDadosCfe, ICustomData
{
    /// <summary>
    /// Width of the accepted return-code range: with operation code 6000, codes 6000 through 6099
    /// pass CheckRetornoCfe.
    /// </summary>
    private const int LimiteCodigoCfe = 99;
    private const string tagIde = "ide";
    private const string tagNumeroCfe = "nCFe";
    private const string tagSerieCfe = "nserieSAT";
    private static readonly SemaphoreSlim _asyncLock = CfeSessionLock.Instance;

    /// <summary>
    /// Per-instance state written across generation, session reservation and return handling.
    /// </summary>
    protected readonly ContextCfe _contextCfe = new();

    #region ICfeHandler<TPayload> Members

    public async Task<RetornoPadraoClient> ConsultaNumeroSerieAsync(long numeroCfe, int serieCfe)
    {
        var numero = numeroCfe.ToString();
        var serie = serieCfe.ToString();

        // Only rows with status "C" are considered; when several match, the newest by data wins.
        var listJson = await unitOfWork.JsonRepository.SearchListAsync(x =>
            x.numeroNota == numero && x.serie == serie && x.status == "C");

        var jsonTable = listJson?.OrderByDescending(x => x.data).FirstOrDefault();
        var result = await GenerateRetornoByDocumentFoundAsync(jsonTable);
        return result;
    }

    public async Task<RetornoPadraoClient> ConsultaProtocoloAsync(string protocolo)
    {
        if (string.IsNullOrWhiteSpace(protocolo))
        {
            return null;
        }

        var listJson = await unitOfWork.JsonRepository.SearchListAsync(x =>
            x.protocolo == protocolo && x.status == "C");

        var jsonTable = listJson?.OrderByDescending(x => x.data).FirstOrDefault();
        var result = await GenerateRetornoByDocumentFoundAsync(jsonTable);
        return result;
    }

    public async Task<RetornoPadraoClient> EnviarDadosCfeAsync(TPayload payload, DadosEmissor emissor, string numeroSerie)
    {
        var configuracoes = await unitOfWork.ConfiguracaoRepository.GetConfiguracoesAsync();
        // A missing device or activation code produces a communication-style error response rather
        // than an exception.
        if (configuracoes.fabricante == Convert.ToInt32(Fabricante.Vazio))
        {
            return RetornaMensagemComunicacaoPadrao("Não existe SAT configurado para esta estação");
        }

        if (string.IsNullOrWhiteSpace(configuracoes.codigoAtivacaoSAT))
        {
            return RetornaMensagemComunicacaoPadrao("Não existe Código de ativação do Cfe");
        }

        // These flags must be set before GenerateXmlAsync and GetUtilizarSatMFe read them.
        _contextCfe.IsHmlEnvironment = emissor.GetIsAmbienteHomologacao();
        _contextCfe.UtilizaIntegradorSefaz = emissor.Utiliza_Integrador_Sefaz == UtilizaIntegradorSefaz.Sim.ToIntValue();

        var xmlAndTime = await GenerateXmlAsync(payload, emissor, configuracoes);
        var xml = xmlAndTime.Item1;
        var timeXml = xmlAndTime.Item2;

        _contextCfe.IsMFe = GetUtilizarSatMFe();
        CarregaDllFabricante(_contextCfe.Fabricante, _contextCfe.ModeloCfe);

        // Inserts the row whose Session becomes this send's session; this happens before the
        // device queue is entered.
        await CalculatesSessionAsync(payload.GetProtocolo(), GetMessage(), numeroSerie);
        var session = _contextCfe.JsonTableIntegracao.Session.Value;
        var threadId = GenerateThreadId();

        var retornoCfe = string.Empty;
        RetornoSat retornoSat = null;
        var retornoPadraoClient = new RetornoPadraoClient();
        var totalTime = new Stopwatch();
        // Starts true so the finally block leaves the queue if something fails after entering; it
        // is false only when the wait for a turn fails, and then SairDaFila is not called.
        var removeThreadFromQueue = true;
        try
        {
            FilaRequisicaoSat.EntrarNaFila(threadId);
            // False means the turn never came because another transaction held the device.
            removeThreadFromQueue = FilaRequisicaoSat.AguardaMinhaVezNew(threadId, logger, 25);

            if (!removeThreadFromQueue)
            {
                return RetornaMensagemComunicacaoPadrao("Não foi possivel acessar aparelho, outra transação em processamento");
            }

            totalTime.Start();

            // In homologation a reply from the before-processing file replaces the real device
            // call entirely.
            retornoCfe = await RunSimulationsBeforeProcessingAsync(session);
            if (string.IsNullOrWhiteSpace(retornoCfe))
            {
                retornoCfe = SendCfe(session, configuracoes.codigoAtivacaoSAT, xml);
                logger.LoggerInformation("Retorno", retornoCfe, false, "EnviarDadosCfeAsync");
            }

            // A reply from the after-processing file overrides whatever the device returned.
            var message = await RunSimulationsAfterProcessingAsync(session);
            if (!string.IsNullOrWhiteSpace(message))
            {
                retornoCfe = message;
            }

            // With the base SendCfe returning "", ExecuteParse yields a synthetic no-return result
            // because the first field is empty.
            retornoSat = ExecuteParse(retornoCfe);
            retornoPadraoClient = await CheckRetornoCfeAsync(retornoSat, session, configuracoes.codigoAtivacaoSAT, xml, retornoCfe, emissor.CnpjCpf, payload.GetEmail());
        }
        catch (RetornoPadraoClientException rp)
        {
            retornoPadraoClient = rp.RetornoPadraoClient;
        }
        catch (Exception e)
        {
            logger.LoggerError(e);
            // Any other failure still runs return handling with whatever retornoSat exists; a null
            // retornoSat makes CheckRetornoCfe ask the device by session.
            retornoPadraoClient = await CheckRetornoCfeAsync(retornoSat, session, configuracoes.codigoAtivacaoSAT, xml, retornoCfe, emissor.CnpjCpf, payload.GetEmail());
        }
        finally
        {
            retornoPadraoClient.TimeXml = timeXml;
            retornoPadraoClient.TimeCommunication = totalTime.ToString();

            if (removeThreadFromQueue)
            {
                FilaRequisicaoSat.SairDaFila(threadId);
            }
        }

        return retornoPadraoClient;
    }

    #endregion

    #region Abstract Methods 

    protected abstract RetornoSat Parse(string[] retorno);

    #endregion

    #region Virtual Methods

    /// <summary>
    /// The base returns empty, but CheckRetornoCfe reads this with int.Parse, so any subclass that
    /// reaches that check must return a numeric code.
    /// </summary>
    protected virtual string GetCodigoOperacao()
    {
        return string.Empty;
    }

    /// <summary>
    /// The base returns null; the value feeds the JsonTable API column, the queue thread id and log
    /// titles.
    /// </summary>
    protected virtual string GetHandleName()
    {
        return default;
    }

    protected virtual string GetMessage()
    {
        return string.Empty;
    }

    /// <summary>
    /// Action do Schema Sefaz para validar o Schema
    /// </summary>
    /// <returns></returns>
    protected virtual SefazActionSchema GetSefazActionSchema()
    {
        return SefazActionSchema.Cfe;
    }

    protected virtual int GetStatusContingencia()
    {
        return StatusContingencia.Sat.ToIntValue();
    }

    /// <summary>
    /// Faz o Parse do retorno do SAT
    /// </summary>
    /// <param name="retornoSat">Retorno do equipamento SAT</param>
    /// <returns>RetornoSat com o retorno Parseado</returns>
    public RetornoSat ExecuteParse(string retornoSat)
    {
        // retornoSat must be non-null. A reply whose first field is empty or blank becomes a
        // synthetic no-return result without calling Parse.
        var retorno = retornoSat.Split('|');
        var treatErrorMessage = HasErrorMessage(retorno);
        if (treatErrorMessage)
        {
            return new RetornoSat
            {
                cStat = GenerateRetornoPadraoHelper.DefineCodStatus(CodigosErro.NenhumRetornoSAT),
                dhRetorno = DateTime.Now.ToStandardFormat(),
                mensagem = "O comando não obteve retorno. Erro de comunicação com o SAT."
            };
        }

        return Parse(retorno);
    }

    /// <summary>
    /// Faz o Parse do retorno do SAT para autorização e cancelamento
    /// </summary>
    /// <param name="retorno">Retorno do equipamento SAT separado por '|'</param>
    /// <returns>RetornoSat com o retorno Parseado</returns>
    protected RetornoSat ParseAutorizacaoCancelamento(string[] retorno)
    {
        // Fields are positional, and missing trailing ones become "". For example, "123|A|B" gives
        // numeroSessao "123", EEEEE "A", CCCC "B" and all others empty. Field 6 is Base64-decoded
        // into the CF-e XML.
        return new RetornoSat
        {
            numeroSessao = retorno[0],
            EEEEE = retorno.Length > 1 ? retorno[1] : string.Empty,
            CCCC = retorno.Length > 2 ? retorno[2] : string.Empty,
            mensagem = retorno.Length > 3 ? retorno[3] : string.Empty,
            cod = retorno.Length > 4 ? retorno[4] : string.Empty,
            mensagemSEFAZ = retorno.Length > 5 ? retorno[5] : string.Empty,
            arquivoCFeBase64 = retorno.Length > 6 ? retorno[6].ToBase64Decode() : string.Empty,
            timeStamp = retorno.Length > 7 ? retorno[7] : string.Empty,
            chaveConsulta = retorno.Length > 8 ? retorno[8] : string.Empty,
            valorTotalCFe = retorno.Length > 9 ? retorno[9] : string.Empty,
            CPFCNPJValue = retorno.Length > 10 ? retorno[10] : string.Empty,
            assinaturaQRCOD = retorno.Length > 11 ? retorno[11] : string.Empty
        };
    }

    /// <summary>
    /// Example: "|X" splits into an empty first field, so the result is true.
    /// </summary>
    private static bool HasErrorMessage(string[] retorno)
    {
        if (retorno.Length == 0)
        {
            return true;
        }

        if (string.IsNullOrEmpty(retorno[0]))
        {
            return true;
        }

        if (string.IsNullOrWhiteSpace(retorno[0]))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Retorna os Dados do Destinatário a partir do Xml
    /// </summary>
    /// <returns></returns>
    private string GetDestinatario()
    {
        // Without a dest element no recipient is reported. Otherwise CPF is preferred over CNPJ,
        // and both are searched from the document root.
        if (_contextCfe.XmlDocument?.GetFirstElementByName("dest") == null)
        {
            return string.Empty;
        }

        var cpf = _contextCfe.XmlDocument?.GetFirstElementByName("CPF")?.Value;
        if (!string.IsNullOrWhiteSpace(cpf))
        {
            return cpf;
        }

        return _contextCfe.XmlDocument?.GetFirstElementByName("CNPJ")?.Value;
    }

    /// <summary>
    /// Faz o complemento informações do RetornoPadraoClient com o retorno do SAT
    /// Exemple dhRetorno, xUrlDanfe, ValorTotalCFe
    /// </summary>
    /// <param name="retornoPadraoClient"></param>
    /// <param name="retornoCfe"></param>
    private void ComplementRetornoPadraoClient(RetornoPadraoClient retornoPadraoClient, RetornoSat retornoCfe)
    {
        retornoPadraoClient.ValorTotalCFe = retornoCfe.valorTotalCFe;

        // dhRetorno keeps the current-time value set by GenerateRetornoPadraoClientAsync unless
        // the device supplied a timestamp.
        if (!string.IsNullOrEmpty(retornoCfe.timeStamp))
        {
            retornoPadraoClient.dhRetorno = GenerateDateRetornoCfe(retornoCfe.timeStamp);
        }

        // Pipe-joined QR payload in the order key|timestamp|total|recipient|signature; empty parts
        // keep their slot, e.g. "K|T|10.00||S".
        retornoPadraoClient.xUrlDanfe = $"{retornoCfe.chaveConsulta}|{retornoCfe.timeStamp}|{retornoCfe.valorTotalCFe}|{GetDestinatario()}|{retornoCfe.assinaturaQRCOD}";
    }

    private async Task<string> DescrisaoCodigoAsync(string cod)
    {
        var errorsSat = await GetErrosSatAsync(cod);
        return errorsSat == null ? string.Empty : errorsSat.descricao;
    }

    private async Task<string> DescricaoEEEEAsync(string mensagemSat, string EEEEE)
    {
        // The caller's message wins whenever present; the database description is used only when
        // the message is empty and a code exists.
        if (string.IsNullOrWhiteSpace(EEEEE))
        {
            return mensagemSat;
        }

        if (!string.IsNullOrEmpty(mensagemSat))
        {
            return mensagemSat;
        }

        var erroSat = await GetErrosSatAsync(EEEEE);
        if (erroSat == null)
        {
            return mensagemSat;
        }

        var message = erroSat.descricao;
        if (!string.IsNullOrWhiteSpace(erroSat.tag_xml))
        {
            // Example: description "X" with tag "Y" gives "X Tag Xml = Y".
            message = message + " Tag Xml = " + erroSat.tag_xml;
        }

        return message;
    }

    /// <summary>
    /// Gera o Retorno Client a partir da Tabela JsonTable
    /// </summary>
    /// <param name="jsonTable"></param>
    /// <returns></returns>
    private async Task<RetornoPadraoClient> GenerateRetornoByDocumentFoundAsync(JsonTable jsonTable)
    {
        if (string.IsNullOrEmpty(jsonTable?.retornoSAT))
        {
            return null;
        }

        // Rebuilds the response from the stored raw reply; number and series are read from the XML
        // without throwing and default to 0.
        var retornoCfe = ExecuteParse(jsonTable.retornoSAT);
        var numerosCfeAndSerie = GetNumberAndSerial(retornoCfe.arquivoCFeBase64);
        var numeroCfe = numerosCfeAndSerie.Item1;
        var serieCfe = numerosCfeAndSerie.Item2;
        var retornoPadraoClient = await GenerateRetornoPadraoClientAsync(retornoCfe, numeroCfe, serieCfe);

        // Only cStat "07000" triggers the authorization URL lookup from the zipped XML.
        if ("07000".Equals(retornoPadraoClient.cStat))
        {
            retornoPadraoClient.xURLDanfeAutorizacao = await GetUrlAutorizacaoAsync(retornoPadraoClient.XmlCompactado);
        }

        return retornoPadraoClient;
    }

    /// <summary>
    /// Faz o Retorno padrão quando o comando não retorna Retorno do "SAT|
    /// </summary>
    /// <param name="mensagem"></param>
    /// <returns></returns>
    protected static RetornoPadraoClient RetornaMensagemComunicacaoPadrao(string mensagem)
    {
        // Shared error response for every communication failure in this class.
        return GenerateRetornoPadraoHelper.DefaultResponse(CodigosErro.NenhumRetornoSAT, descricao: mensagem);
    }

    #endregion Virtual Methods

    #region Methods

    private void CarregaDllFabricante(byte fabricante, string nomeModelo)
    {
        // Returns early once the driver reports it is initialized, so the first loaded
        // manufacturer and model stay in use.
        if (SatDeviceDriver.Initialized)
        {
            return;
        }

        // The byte is converted through its decimal text, e.g. 3 becomes "3" and then the
        // Fabricante member with value 3.
        var fabricanteSat = Enum.Parse<Fabricante>(fabricante.ToString());
        logger.LoggerTrace("Carregamento da biblioteca", $"Fabricante:{NomeFabricante.RetornaNomeFabricante(fabricante)} | Modelo:{nomeModelo} | MFe:{_contextCfe.IsMFe}");
        SatDeviceDriver.Load(fabricanteSat, nomeModelo, _contextCfe.IsMFe);
        logger.LoggerTrace("Caminho da biblioteca do fabricante", SatDeviceDriver.LibraryPath);
    }

    private string GenerateThreadId(int timeOutQueueSat = 30)
    {
        // Combines the current time to the second, the timeout number and the handler name.
        return $"{DateTime.Now:dd/MM/yyyy HH:mm:ss}-{timeOutQueueSat}-{GetHandleName()}";
    }

    public async Task<(RetornoPadraoClient, XDocument, TimeSpan)> GenerateAndValidateXmlSchemaAsync(TPayload payload, SefazActionSchema sefazActionSchema)
    {
        // Every CF-e uses the same validation settings: contingency mode, schema checking on and
        // the national UF code.
        var parameters = new ValidateSchemaParameters
        {
            IsContingencia = true,
            CheckSchema = true,
            SefazActionSchema = sefazActionSchema,
            UfCodeEmissor = UfCode.AN
        };

        var result = await cfeHandler.GenerateAndValidateXmlSchemaAsync(payload, parameters);
        return result;
    }

    protected async Task CalculatesSessionAsync(string protocolo, string msgRetornoCfe, string numeroSerie)
    {
        var json = new JsonTable
        {
            jsonRecebido = string.Empty,
            data = DateTime.Now,
            API = GetHandleName(),
            serie = numeroSerie,
            status = "E",
            protocolo = protocolo
        };

        // The 30 000 ms token makes WaitAsync throw OperationCanceledException if the lock is not
        // acquired in time; the await sits before the try, so Release runs only after a successful
        // wait.
        var time = 30000;
        CancellationTokenSource cancellationToken = new(time);

        await _asyncLock.WaitAsync(cancellationToken.Token);

        try
        {
            // Picking the session and inserting its row under one lock keeps two concurrent sends
            // from choosing the same number, since GetSessionAsync checks collisions only against
            // stored rows.
            var session = await GetSessionAsync();

            json.Session = session;
            // Seeds the raw reply with the six-digit session, e.g. 42 gives "000042" followed by
            // the handler message.
            json.retornoSAT = session.ToString().PadLeft(6, '0') + msgRetornoCfe;

            await unitOfWork.JsonRepository.AddAsync(json);
            _contextCfe.JsonTableIntegracao = json;
        }
        finally
        {
            cancellationToken.Dispose();
            _asyncLock.Release();
        }
    }

    /// <summary>
    /// True means the reply cannot be used as is and the device should be queried by session. That
    /// happens for a null reply, a code outside the operation's range, or a different session
    /// number.
    /// </summary>
    protected bool CheckRetornoCfe(RetornoSat retornoSat, int session)
    {
        if (retornoSat == null)
        {
            return true;
        }

        int.TryParse(retornoSat.EEEEE, out var codigoRetorno);
        // Numeric parsing means a reply "000123" matches session 123 here.
        int.TryParse(retornoSat.numeroSessao, out var sessionRetorno);

        var initialLimit = int.Parse(GetCodigoOperacao());
        // Example: operation code "06000" gives initialLimit 6000; EEEEE "06099" passes, while
        // "07000" and an unparsable value (read as 0) fail.
        if (codigoRetorno < initialLimit || codigoRetorno > initialLimit + LimiteCodigoCfe)
        {
            logger.LogInformation("Houve um retorno inexperado do SAT", $"EEEEE={retornoSat.EEEEE}");
            return true;
        }

        if (sessionRetorno != session)
        {
            logger.LogInformation(GetHandleName(), $"Não retornou mesma Session. Session Enviada={session} Session Retorno={sessionRetorno}");
            return true;
        }

        return false;
    }

    private async Task<RetornoPadraoClient> CheckRetornoCfeAsync(RetornoSat retornoSat, int session, string codigoAtivacaoCfe, string xml, string retornoCfe, string cnpjCpf, string email)
    {
        bool consultarSession = CheckRetornoCfe(retornoSat, session);
        // A matching query result replaces the original reply; otherwise the original is kept.
        var retorno = await ConsultarSessionAsync(consultarSession, session, codigoAtivacaoCfe);
        if (retorno != null)
        {
            retornoSat = retorno;
        }

        // Null here means no reply was parsed and the session query produced nothing.
        if (retornoSat == null)
        {
            return RetornaMensagemComunicacaoPadrao("Não foi possível tratar retorno Cfe");
        }

        var retornoPadrao = await TreatsCfeReturnAsync(xml, retornoSat, retornoCfe, cnpjCpf, email);
        return retornoPadrao;
    }

    protected async Task<(string CCCC, string descricao, string codigoDescricao)> DescricaoErrosCfeAsync(RetornoSat retornoSat, string CCCC = "0000")
    {
        var mensagemCfe = retornoSat.mensagem;

        const string sessaoTimeOut = "06010";
        // For these two codes the device message is dropped so that the database description is
        // used instead.
        if (retornoSat.EEEEE == sessaoTimeOut)
        {
            mensagemCfe = default;
        }

        const string reInit = "07007";
        if (retornoSat.EEEEE == reInit)
        {
            mensagemCfe = default;
        }

        mensagemCfe = await DescricaoEEEEAsync(mensagemCfe, retornoSat.EEEEE) ?? string.Empty;
        var mensagemCodigo = await DescrisaoCodigoAsync(retornoSat.cod);
        string codigoRetorno;

        // With the default "0000", the reply's EEEEE is the result code; any other CCCC becomes
        // the code and has its own description appended.
        if (string.IsNullOrWhiteSpace(CCCC) || CCCC == "0000")
        {
            codigoRetorno = retornoSat.EEEEE;
        }
        else
        {
            codigoRetorno = CCCC;
            var descricaoCCCC = await DescricaoEEEEAsync(string.Empty, CCCC);
            mensagemCfe += " " + descricaoCCCC;
        }

        return (codigoRetorno, mensagemCfe.Trim(), mensagemCodigo);
    }

    protected async Task<RetornoPadraoClient> GenerateRetornoPadraoClientAsync(RetornoSat retornoCfe, int numero, int serie)
    {
        var descriptionsErrors = await DescricaoErrosCfeAsync(retornoCfe);
        var codigoRetorno = descriptionsErrors.CCCC;
        var mensagemCfe = descriptionsErrors.descricao;

        var retornoPadraoClient = new RetornoPadraoClient
        {
            chNFe = retornoCfe.chaveConsulta?.Replace("CFe", string.Empty),
            nCFe = numero.ToString(),
            nSerieSAT = serie.ToString(),
            NumeroSessao = retornoCfe.numeroSessao,
            cStat = retornoCfe.EEEEE,
            CCCC = retornoCfe.CCCC,
            xMotivo = mensagemCfe,
            Cod = retornoCfe.cod,
            MensagemSEFAZ = retornoCfe.mensagemSEFAZ,
            dhRetorno = DateTime.Now.ToStandardFormat()
        };

        if (!string.IsNullOrWhiteSpace(retornoCfe.arquivoCFeBase64))
        {
            retornoPadraoClient.XmlCompactado = retornoCfe.arquivoCFeBase64.EncodeToZIP();
        }

        // An empty EEEEE means no usable reply: cStat becomes the no-return code and the QR
        // payload is not built.
        if (string.IsNullOrEmpty(codigoRetorno))
        {
            retornoPadraoClient.cStat = GenerateRetornoPadraoHelper.DefineCodStatus(CodigosErro.NenhumRetornoSAT);
            return retornoPadraoClient;
        }

        ComplementRetornoPadraoClient(retornoPadraoClient, retornoCfe);
        return retornoPadraoClient;
    }

    protected virtual async Task<string> RunSimulationsAfterProcessingAsync(int session)
    {
        if (!_contextCfe.IsHmlEnvironment)
        {
            return default;
        }

        var message = await fileIOWrapper.GetFileSimulationsAsync("ErroSimuladosAfterSat.txt");
        if (!string.IsNullOrEmpty(message))
        {
            // Example: session 42 replaces "#SESSION#" with "000042"; the session-mismatch file
            // below is returned without substitution.
            return message.Replace("#SESSION#", session.ToString().PadLeft(6, '0'));
        }

        message = await fileIOWrapper.GetFileSimulationsAsync("ErroSimuladosSessionDiferentSat.txt");
        if (!string.IsNullOrEmpty(message))
        {
            return message;
        }

        return default;
    }

    protected virtual async Task<string> RunSimulationsBeforeProcessingAsync(int session)
    {
        if (!_contextCfe.IsHmlEnvironment)
        {
            return default;
        }

        var message = await fileIOWrapper.GetFileSimulationsAsync("ErroSimuladosBeforeSat.txt");
        if (!string.IsNullOrEmpty(message))
        {
            // A non-empty result makes EnviarDadosCfeAsync skip SendCfe.
            return message.Replace("#SESSION#", session.ToString().PadLeft(6, '0'));
        }

        return default;
    }

    #endregion Methods

    #region Abstracts and Virtual methods

    protected virtual async Task SaveAutorizacoesPendentesAsync(AutorizacoesPendentes integracaoCfe)
    {
        await unitOfWork.AutorizacoesPendentesRepository.AddAsync(integracaoCfe);
    }

    /// <summary>
    /// The base sends nothing, so the empty reply is parsed as a communication failure.
    /// </summary>
    protected virtual string SendCfe(int session, string codigoAtivacaoCfe, string xml)
    {
        return string.Empty;
    }

    #endregion
}
