/*
 * Runs the SAT end-to-end test through the shared CF-e handler flow, using its own operation code
 * and error message and sending the XML via the driver's TesteFimAFim call. The overrides turn the
 * before- and after-processing simulation hooks into no-ops that yield a null result. Saving of
 * pending authorizations is skipped as well. The parser maps the driver's positional reply fields
 * onto RetornoSat.
 */
using Client.VALNENEX;
using Client.Common.External.Model;
using Client.Infrastructure.Classes;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Interfaces;
using Client.Models.RequestPayload;
using Client.Resources;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces;
using System.Threading.Tasks;

namespace Client.Handler;

public class CfeTesteFimAFimHandler : CfeBaseHandler<TesteFimAFim>
{
    #region Private Fields

    private readonly string _handlerName = "CfeTesteFimAFimHandler".ToLower();

    #endregion Private Fields

    #region Public Constructors

    public CfeTesteFimAFimHandler(
        IUnitOfWork unitOfWork,
        IScoppedLoggerClient<CfeTesteFimAFimHandler> logger,
        IGenerateXmlHandler<TesteFimAFim> autorizacaoHandler,
        IFileIOWrapper fileIOWrapper) : base(unitOfWork, logger, autorizacaoHandler, fileIOWrapper)
    {
    }

    #endregion Public Constructors

    #region Protected Methods

    protected override string GetCodigoOperacao() => "09000";

    protected override string GetHandleName() => _handlerName;

    /// <summary>
    /// Uses code "09099" with the issuance context for the UnknownError template.
    /// </summary>
    protected override string GetMessage() => string.Format(ConfigurationMessages.UnknownError, "09099", "na emissão");

    /// <summary>
    /// Only the first field is required, and an empty array throws. Missing later fields become
    /// empty strings: a three-field reply fills numeroSessao, EEEEE and mensagem and blanks the
    /// rest. Field 5 is base64-decoded before it is stored.
    /// </summary>
    protected override RetornoSat Parse(string[] retorno) => new()
    {
        numeroSessao = retorno[0],
        EEEEE = retorno.Length > 1 ? retorno[1] : "",
        mensagem = retorno.Length > 2 ? retorno[2] : "",
        cod = retorno.Length > 3 ? retorno[3] : "",
        mensagemSEFAZ = retorno.Length > 4 ? retorno[4] : "",
        arquivoCFeBase64 = retorno.Length > 5 ? retorno[5].ToBase64Decode() : "",
        timeStamp = retorno.Length > 6 ? retorno[6] : "",
        numDocFiscal = retorno.Length > 7 ? retorno[7] : "",
        chaveConsulta = retorno.Length > 8 ? retorno[8] : ""
    };

    /// <summary>
    /// Both simulation hooks return an already completed task holding null, meaning no simulation
    /// output.
    /// </summary>
    protected override Task<string> RunSimulationsAfterProcessingAsync(int session)
    {
        return Task.FromResult<string>(null);
    }

    protected override Task<string> RunSimulationsBeforeProcessingAsync(int session)
    {
        return Task.FromResult<string>(null);
    }

    /// <summary>
    /// Completes at once without persisting anything, so this handler records no pending
    /// authorizations.
    /// </summary>
    protected override Task SaveAutorizacoesPendentesAsync(AutorizacoesPendentes integracaoCfe)
    {
        return Task.CompletedTask;
    }

    protected override string SendCfe(int session, string codigoAtivacaoCfe, string xml) => SatDeviceDriver.TesteFimAFim(session, codigoAtivacaoCfe, xml);

    #endregion Protected Methods
}
