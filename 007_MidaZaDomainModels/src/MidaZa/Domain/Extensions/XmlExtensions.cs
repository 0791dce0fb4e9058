using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace MidaZa.Domain.Extensions
{
    /// <summary>
    /// Look-ups by local name, so the SEFAZ namespaces need not be spelled out.
    /// </summary>
    public static class XmlExtensions
    {
        private static IEnumerable<XElement> ElementsAndSelf(XContainer container) =>
            container is XElement element ? element.DescendantsAndSelf() : container.Descendants();

        public static void AddNotNull(this XElement parent, XElement child)
        {
            if (child != null)
                parent.Add(child);
        }

        /// <summary>
        /// The digits of the first Id attribute, e.g. "NFe3519..." gives the 44-digit key.
        /// </summary>
        public static string GetChaveNotaFromIdAttribute(this XContainer container)
        {
            var id = container.GetFirstAttributeByName("Id")?.Value;

            return id == null ? null : new string(id.SkipWhile(c => !char.IsDigit(c)).ToArray());
        }

        public static XAttribute GetFirstAttributeByName(this XContainer container, string name) =>
            ElementsAndSelf(container).Attributes().FirstOrDefault(a => a.Name.LocalName == name);

        public static XElement GetFirstElementByName(this XContainer container, string name) =>
            container.Descendants().FirstOrDefault(e => e.Name.LocalName == name);

        public static XElement GetLastElementByName(this XContainer container, string name) =>
            container.Descendants().LastOrDefault(e => e.Name.LocalName == name);

        public static List<XElement> GetListElementByName(this XContainer container, string name) =>
            container.Descendants().Where(e => e.Name.LocalName == name).ToList();

        /// <summary>
        /// Drops the namespace declarations of the element and its children; the names keep their
        /// namespace, so once added to a document in that namespace they take its declaration.
        /// </summary>
        public static void RemoveNamespace(this XElement element)
        {
            foreach (var item in element.DescendantsAndSelf())
                item.Attributes().Where(a => a.IsNamespaceDeclaration).Remove();
        }
    }
}
