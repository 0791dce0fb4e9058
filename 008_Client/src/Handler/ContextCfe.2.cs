using Client.VALNENEX;
using System.Xml.Linq;

namespace Client.Handler;

/// <summary>
/// Per-request state shared while a receipt is built and sent.
/// </summary>
public class ContextCfe
{
    public byte Fabricante { get; set; }

    public bool IsHmlEnvironment { get; set; }

    public bool IsMFe { get; set; }

    public JsonTable JsonTableIntegracao { get; set; }

    public string ModeloCfe { get; set; }

    public bool UtilizaIntegradorHomol { get; set; }

    public bool UtilizaIntegradorSefaz { get; set; }

    public XDocument XmlDocument { get; set; }
}
