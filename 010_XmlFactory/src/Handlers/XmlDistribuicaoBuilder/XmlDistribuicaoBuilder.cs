/*
 * Builds the distribution XML string for a note, with one builder per note status tagged by a
 * strategy id. The base class takes the batch document from the context or parses the note's
 * stored batch text. The rejection builder returns the batch's first NFe element, while the other
 * wraps the request and SEFAZ response inside a new ProcInutNFe root.
 */
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models;
using System.Xml.Linq;

namespace XmlFactory.Handlers.XmlDistribuicaoBuilder;

public abstract class XmlDistribuicaoBuilderBase : IXmlDistribuicaoBuilder
{
    public abstract string BuildXmlDistribuicao(IXmlDistribuicaoBuilderContext context);

    protected static XDocument GetXmlLote(IXmlDistribuicaoBuilderContext context)
    {
        var xmlLote = context.XmlLote;
        if (xmlLote == null)
        {
            // This fallback runs only when the context has no parsed batch, so the result may
            // still be null, which the rejection builder checks.
            XDocumentHelper.TryParse(context.Nota?.XmlLote, out xmlLote);
        }

        return xmlLote;
    }    
}

[StatusNotaStrategyId(StatusNota.RejeicaoRecebida)]
public class RejeicaoXmlDistribuicaoBuilder : XmlDistribuicaoBuilderBase
{
    public override string BuildXmlDistribuicao(IXmlDistribuicaoBuilderContext context)
    {
        var xmlLote = GetXmlLote(context);

        if (xmlLote == null)
        {
            return null;
        }

        var elemento = xmlLote.GetFirstElementByName("NFe");
       
        // Without formatting the element is written with no added indentation or line breaks.
        return elemento?.ToString(SaveOptions.DisableFormatting);
    }
}

[StatusNotaStrategyId(StatusNota.CanceladaRecebida)]
public class InutilizacaoXmlDistribuicaoBuilder : XmlDistribuicaoBuilderBase
{
    public override string BuildXmlDistribuicao(IXmlDistribuicaoBuilderContext context)
    {
        var xmlLote = context.XmlLote;
        // This parses directly, with no null check, so Nota and its batch text must be present.
        xmlLote ??= XDocumentHelper.Parse(context.Nota.XmlLote);

        var versao = xmlLote.GetFirstAttributeByName("versao").Value;

        var element = new XElement(CommonConsts.NameSpaceSchemaNFCe + "ProcInutNFe", new XAttribute("versao", versao));

        // The request element is added before the SEFAZ response element, so the output lists them
        // in that order.
        element.Add(xmlLote.GetFirstElementByName("inutNFe"));
        element.Add(context.XmlSefazResponse.GetFirstElementByName("retInutNFe"));

        return element.ToString(SaveOptions.DisableFormatting);
    }
}
