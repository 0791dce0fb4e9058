/*
 * Mutable holder implementing IXmlDistribuicaoBuilderContext: the note from the repository, its
 * status, the distribution XML string, and parsed batch and SEFAZ response documents for
 * authorization and cancellation.
 */
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models;
using System.Xml.Linq;

namespace Client.Models
{
    public class XmlDistribuicaoBuilderContext : IXmlDistribuicaoBuilderContext
    {
        public INotaFromRepository Nota { get; set; }

        public StatusNota StatusNota { get; set; }

        public string XmlDistribuicao { get; set; }

        public XDocument XmlLote { get; set; }
        public XDocument XmlLoteCancelamento { get; set; }
        public XDocument XmlSefazResponse { get; set; }

        public XDocument XmlSefazResponseCancelamento { get; set; }
    }
}
