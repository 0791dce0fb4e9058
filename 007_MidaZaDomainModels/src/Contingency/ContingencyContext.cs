/*
 * Immutable bundle of an XML string, an access key and a DANFE URL. All three are set once through
 * the constructor, with no validation.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Contingency
{
    [ExcludeFromCodeCoverage]
    public class ContingencyContext
    {
        public ContingencyContext(string xml, string chNfe, string urlDanfe)
        {
            Xml = xml;
            ChNfe = chNfe;
            UrlDanfe = urlDanfe;
        }

        public string ChNfe { get; }
        public string UrlDanfe { get; }
        public string Xml { get; }
    }
}
