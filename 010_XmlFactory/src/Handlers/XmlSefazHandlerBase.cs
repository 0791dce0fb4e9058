using MidaZa.Domain.Interfaces.RequestPayload;
using MidaZa.Domain.Models.Config;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace XmlFactory.Handlers
{
    /// <summary>
    /// Turns a request payload into its SEFAZ XML. A document that is not signed or not sent in a
    /// batch keeps the defaults, which hand the document back as it is.
    /// </summary>
    public abstract class XmlSefazHandlerBase<TPayload> where TPayload : ICustomData
    {
        public abstract Task<XDocument> TransformAsync(TPayload payload, DataEmissor dataEmissor, Certificado certificado = null);

        public virtual Task<XDocument> SignAsync(XDocument nota, Certificado certificado, DataEmissor dataEmissor = null)
        {
            return Task.FromResult(nota);
        }

        public virtual XDocument GenerateLote(XDocument xml, long loteId, bool isAsync)
        {
            return xml;
        }
    }
}
