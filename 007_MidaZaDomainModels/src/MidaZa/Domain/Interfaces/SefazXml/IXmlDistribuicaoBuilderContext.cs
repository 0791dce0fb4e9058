using System.Xml.Linq;
using MidaZa.Domain.Models;

namespace MidaZa.Domain.Interfaces.SefazXml
{
    /// <summary>
    /// The documents a distribution XML is built from.
    /// </summary>
    public interface IXmlDistribuicaoBuilderContext
    {
        INotaFromRepository Nota { get; }

        StatusNota StatusNota { get; }

        XDocument XmlLote { get; }

        XDocument XmlSefazResponse { get; }

        XDocument XmlSefazResponseCancelamento { get; }
    }
}
