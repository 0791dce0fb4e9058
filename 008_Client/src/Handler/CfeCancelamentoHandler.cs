/*
 * Configures the shared CF-e handler base for cancellation by supplying its operation code,
 * lowercased handler name, error message, cancel schema and contingency status. It reuses the
 * authorization return parser for the driver's reply. It sends the XML through the SAT driver's
 * cancel-last-sale call. For layout versions 0.07 and up, it also blanks the receiver CNPJ.
 */
using Client.VALNENEX;
using Client.Common.Models;
using Client.Infrastructure.Classes;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Interfaces;
using Client.Resources;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models.RequestPayload.Cancelamento;
using System.Globalization;
using System.Xml.Linq;

namespace Client.Handler;

public class CfeCancelamentoHandler : CfeBaseHandler<DadosCfeCancelamento>
{
    #region Private Fields

    /// <summary>
    /// Lowercased once per instance, giving "cfecancelamentohandler" as the value GetHandleName
    /// returns.
    /// </summary>
    private readonly string _handlerName = "CfeCancelamentoHandler".ToLower();

    #endregion Private Fields

    #region Public Constructors

    public CfeCancelamentoHandler(
        IUnitOfWork unitOfWork,
        IScoppedLoggerClient<CfeCancelamentoHandler> logger,
        IGenerateXmlHandler<DadosCfeCancelamento> cancelamentoHandler,
        IFileIOWrapper fileIOWrapper) : base(unitOfWork, logger, cancelamentoHandler, fileIOWrapper)
    {
    }

    #endregion Public Constructors

    #region Protected Methods

    protected override string GetCodigoOperacao() => "07000";

    protected override string GetHandleName() => _handlerName;

    /// <summary>
    /// Fills the UnknownError resource template with code "07099" and the cancellation context.
    /// </summary>
    protected override string GetMessage() => string.Format(ConfigurationMessages.UnknownError, "07099", "no cancelamento");

    protected override SefazActionSchema GetSefazActionSchema() => SefazActionSchema.CancelarSchema;

    protected override int GetStatusContingencia() => StatusContingencia.EnviandoCFeSatCanc.ToIntValue();

    protected override Common.External.Model.RetornoSat Parse(string[] retorno) => ParseAutorizacaoCancelamento(retorno);

    protected override void RemoveCnpjDestinatario(DadosCfeCancelamento payload, string versaoLayout)
    {
        // A layout string that fails to parse leaves version at 0, so the CNPJ is kept.
        // InvariantCulture makes "0.07" parse with a dot whatever the machine locale is.
        _ = double.TryParse(versaoLayout, NumberStyles.Float, CultureInfo.InvariantCulture, out double version);

        // Example: "0.08" gives 0.08 and clears CNPJDest, while "0.06" leaves it untouched.
        if (version >= 0.07)
            payload.CNPJDest = string.Empty;
    }

    protected override string SendCfe(int session, string codigoAtivacaoCfe, string xml)
    {
        XDocument xDoc = XDocumentHelper.Parse(xml);
        // The key of the sale being cancelled comes from the first chCanc attribute and is passed
        // to the driver together with the full XML.
        string chaveDoCFeACancelar = xDoc.GetFirstAttributeByName("chCanc").Value;
        return SatDeviceDriver.CancelarUltimaVenda(session, codigoAtivacaoCfe, chaveDoCFeACancelar, xml);
    }

    #endregion Protected Methods
}
