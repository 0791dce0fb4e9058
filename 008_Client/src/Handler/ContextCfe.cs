/*
 * Holds one handler's per-send state: homologation and integrator flags, manufacturer and model,
 * the current XML document and the JsonTable row reserved for the session.
 */
using System.Xml.Linq;
using Client.VALNENEX;

namespace Client.Handler;

public class ContextCfe
{
    public bool IsMFe { get; set; }
    public JsonTable JsonTableIntegracao { get; set; }
    public byte Fabricante { get; set; }
    public string ModeloCfe { get; set; }
    public bool IsHmlEnvironment { get; set; }
    public XDocument XmlDocument { get; set; }
    public bool UtilizaIntegradorSefaz { get; set; }
    public bool UtilizaIntegradorHomol { get; set; }
    public int cUFIntegrador { get; set; }
}
