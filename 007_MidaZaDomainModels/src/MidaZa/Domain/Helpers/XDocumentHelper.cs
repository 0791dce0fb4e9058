/*
 * Wraps XDocument.Parse in two ways: Parse throws on bad input, while TryParse reports failure
 * with false.
 */
using System.Xml;
using System.Xml.Linq;

namespace MidaZa.Domain.Helpers
{
    public static class XDocumentHelper
    {
        public static XDocument Parse(string xml) => XDocument.Parse(xml);

        /// <summary>
        /// False, with a null document, for blank or malformed text.
        /// </summary>
        public static bool TryParse(string xml, out XDocument document)
        {
            document = null;

            // Blank text is rejected before parsing, so it never reaches the exception path.
            if (string.IsNullOrWhiteSpace(xml))
                return false;

            try
            {
                document = XDocument.Parse(xml);
                return true;
            }
            catch (XmlException)
            {
                // Only XmlException is turned into false; any other exception still propagates.
                return false;
            }
        }
    }
}
