/*
 * Base for handlers that build a document XML from a payload, optionally check it against XSD
 * schemas, and strip its signature element before returning it. Subclasses supply the XML through
 * GenerateXmlAsync and the attribute holding the schema version through GetTagVersion. The base
 * looks up certificate and issuer data in the shared cache by CNPJ.
 * GenerateAndValidateXmlSchemaAsync is the public entry that runs generation, validation and
 * timing in that order.
 */
using Client.Common.Helpers;
using Client.Common.Models;
using Client.Helpers;
using Client.Interfaces;
using Client.Models;
using System.Diagnostics;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using CodigosErro = Client.Common.Models.CodigosErro;

namespace Client.Handler;

public abstract class GenerateXmlBaseHandler<TPayload>(ICache cache) : IGenerateXmlHandler<TPayload>
    where TPayload : class
{
    protected readonly ICache _cache = cache;

    /// <summary>
    /// Fallback for GetCertificadoAsync that looks up the certificate cached under a fixed CNPJ key
    /// rather than the caller's.
    /// </summary>
    private async Task<Certificado> GetCertificadoTemporarioAsync()
    {
        string keyCache = CacheKeyNameBuilder.GenerateCertificadoKey("12345678000190");
        var certificado = await _cache.GetAsAsync<Certificado>(keyCache);

        return certificado;
    }

    protected abstract Task<XDocument> GenerateXmlAsync(TPayload payload);

    protected abstract string GetTagVersion();

    protected async Task<Certificado> GetCertificadoAsync(string cnpj)
    {
        // Recupera certificado - em memória
        string keyCache = CacheKeyNameBuilder.GenerateCertificadoKey(cnpj);
        var certificado = await _cache.GetAsAsync<Certificado>(keyCache);

        // With no certificate cached for this CNPJ, the fixed-key one is used; the result is still
        // null if neither exists.
        certificado ??= await GetCertificadoTemporarioAsync();

        return certificado;
    }

    protected async Task<DataEmissor> GetDataEmissorAsync(string cnpj)
    {
        return await _cache.GetAsAsync<DataEmissor>(CacheKeyNameBuilder.GenerateDataEmissorKey(cnpj));
    }

    public async Task<(RetornoPadraoClient retornoPadraoClient, XDocument envXml, TimeSpan tempoValidacaoSchema)>
    GenerateAndValidateXmlSchemaAsync(TPayload payload,
        ValidateSchemaParameters validateSchemaParameters)
    {
        // The stopwatch runs across generation, schema validation and signature removal, so the
        // returned time covers all three.
        var xmlGenerationTime = new Stopwatch();
        xmlGenerationTime.Start();
        var xml = await GenerateXmlAsync(payload);

        RetornoPadraoClient returnValidateSchema = null;
        if (validateSchemaParameters.CheckSchema)
        {
            returnValidateSchema = await ValidateSchemaXml(xml, validateSchemaParameters.UfCodeEmissor,
                validateSchemaParameters.SefazActionSchema,
                validateSchemaParameters.VersionNt);
        }

        // Validation has already run, so the schema check saw the signed XML; the returned
        // document lacks the first Signature element.
        RemoveAssinaturaXml(xml);

        // The validation result is returned only in contingency mode; otherwise null comes back
        // even when the schema check failed.
        return validateSchemaParameters.IsContingencia
            ? (returnValidateSchema, xml, xmlGenerationTime.Elapsed.Duration())
            : (null, xml, xmlGenerationTime.Elapsed.Duration());
    }

    private async Task<RetornoPadraoClient> ValidateSchemaXml(XDocument xml, UfCode ufCodeEmissor,
        SefazActionSchema sefazActionSchema,
        string versionNt)
    {
        string tagVersion = GetTagVersion();

        try
        {
            var schemaVersion = xml.GetFirstAttributeByName(tagVersion)?.Value;
            // Schema readers, keyed by action and version, come from the cache under
            // "schema-xsd-dict"; when absent they are built on this call and not stored here.
            var initializeSchemaFiles = await _cache.GetAsAsync<IDictionary<Tuple<SefazActionSchema, string>, XmlReaderSettings>>(key: "schema-xsd-dict")
                                        ?? XsdSchemaHelper.InitializeSchemaFiles();

            ValidationSchemaHelper.Validate(xml, sefazActionSchema, schemaVersion, versionNt, initializeSchemaFiles);
        }
        catch (XmlSchemaValidationException ex)
        {
            var retorno = GenerateRetornoPadraoHelper.DefaultResponse(CodigosErro.FalhaValidacaoSchema, ufCodeEmissor);
            retorno.SetMotivo($"{retorno.GetMotivo()} {ex.Message}");
            retorno.SetKeyNfe(xml.GetChaveNotaFromIdAttribute());
            return retorno;
        }

        return null;
    }

    private static void RemoveAssinaturaXml(XDocument xml)
    {
        var itemToRemove = xml.GetFirstElementByName("Signature");
        itemToRemove?.Remove();
    }
}
