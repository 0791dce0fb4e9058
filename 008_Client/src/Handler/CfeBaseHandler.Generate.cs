/*
 * Builds and validates the CF-e XML for one send and supplies small helpers for the device flow.
 * GenerateXmlAsync reads the configured model and records manufacturer, model and the homologation
 * integrator flag in _contextCfe. It then stamps the software-house CNPJ, signature and layout
 * version on the payload and validates it through the injected generator. A validation error is
 * thrown as RetornoPadraoClientException carrying the zipped XML. GetUtilizarSatMFe and
 * CarregaDllFabricante read the context values set here, so generation must run first.
 */
using System.Xml.Linq;
using Client.VALNENEX;
using Client.Common.Exceptions;
using Client.Common.External;
using Client.Common.Models;
using Client.Infrastructure.Classes;
using Client.Models;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Interfaces.RequestPayload;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using System.Linq.Expressions;

namespace Client.Handler;

public partial class CfeBaseHandler<TPayload>
{
    private async Task<(string, string)> GenerateXmlAsync(
        TPayload payload, 
        DadosEmissor emissor, 
        Configuracoes configuracoes)
    {
        // If the configured modeloSAT has no row, modelo is null and the property reads below
        // throw NullReferenceException.
        var modelo = await unitOfWork.ModeloSatRepository.FirstOrDefaultAsync(x => x.Id_modeloSAT == configuracoes.modeloSAT);
        _contextCfe.UtilizaIntegradorHomol = configuracoes.UtilizaIntegradorHomol;
        _contextCfe.Fabricante = configuracoes.fabricante;
        _contextCfe.ModeloCfe = modelo.Nome_Modelo;

        // In homologation, an emitter without a software-house CNPJ gets the model's homologation
        // CNPJ; outside homologation the emitter value is kept as is.
        if (_contextCfe.IsHmlEnvironment && string.IsNullOrWhiteSpace(emissor.CNPJ_Software_House))
        {
            emissor.CNPJ_Software_House = modelo.CNPJ_SH_Homol;
        }

        var signAC = DefineAssinaturaSat(configuracoes.assinaturaSAT, emissor.SignAC);

        payload.SetCnpjSoftwareHouse(emissor.CNPJ_Software_House);
        payload.SetSignAC(signAC);
        payload.SetVersaoLayoutCfe(modelo.Versao_layout);
        // This runs after the layout version is set, so overrides can decide by version; the base
        // hook does nothing.
        RemoveCnpjDestinatario(payload, modelo.Versao_layout);
        var sefazActionSchema = GetSefazActionSchema();
        var errorAndTime = await GenerateAndValidateXmlSchemaAsync(payload, sefazActionSchema);
        var retornoPadraoClient = errorAndTime.Item1;
        var xDocument = errorAndTime.Item2;
        var time = errorAndTime.Item3;

        // The exception is thrown outside EnviarDadosCfeAsync's try block, so it reaches that
        // method's caller rather than its catch.
        if (retornoPadraoClient != null)
        {
            retornoPadraoClient.XmlCompactado = xDocument?.ToString(SaveOptions.DisableFormatting).EncodeToZIP();
            retornoPadraoClient.TimeXml = time.ToString();
            throw new RetornoPadraoClientException(retornoPadraoClient);
        }

        var xmlTime = (xDocument.ToString(SaveOptions.DisableFormatting), time.ToString());
        return xmlTime;
    }

    /// <summary>
    /// The configured signature wins when non-empty; otherwise the emitter's value is returned,
    /// even if it is null.
    /// </summary>
    private static string DefineAssinaturaSat(string assinaturaCfeConfiguracoes, string assinaturaCfeEmissor)
    {
        if (!string.IsNullOrEmpty(assinaturaCfeConfiguracoes))
        {
            return assinaturaCfeConfiguracoes;
        }

        return assinaturaCfeEmissor;
    }

    #region Helpers Generate

    private bool GetUtilizarSatMFe()
    {
        // Example: homologation with the Sefaz integrator on but the homologation integrator off
        // gives false; outside homologation the homologation flag is ignored.
        if (_contextCfe.IsHmlEnvironment)
        {
            return _contextCfe.UtilizaIntegradorSefaz && _contextCfe.UtilizaIntegradorHomol;
        }

        return _contextCfe.UtilizaIntegradorSefaz;
    }

    protected static string GenerateDateRetornoCfe(string timeStamp)
    {
        // Expects at least 14 characters laid out as year(4), month, day, hour, minute, second;
        // "AAAABBCCDDEEFF" becomes "AAAA-BB-CCTDD:EE:FF" plus the machine's current offset such as
        // "-03:00". Shorter input throws ArgumentOutOfRangeException.
        var zzz = DateTime.Now.ToString("zzz");
        return $"{timeStamp.Substring(0, 4)}-{timeStamp.Substring(4, 2)}-{timeStamp.Substring(6, 2)}T{timeStamp.Substring(8, 2)}:{timeStamp.Substring(10, 2)}:{timeStamp.Substring(12, 2)}{zzz}";
    }

    protected virtual void RemoveCnpjDestinatario(TPayload payload, string versaoLayout)
    {
    }

    #endregion
}
