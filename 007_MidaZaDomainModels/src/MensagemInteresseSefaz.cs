/*
 * Extracts an optional coded message from a SEFAZ response XML into a code and description pair.
 */
using MidaZa.Domain.Extensions;
using System.Xml.Linq;

namespace MidaZa.Domain.Models
{
    public class MensagemInteresseSefaz
    {
        public string Codigo { get; set; }

        public string Descricao { get; set; }

        public static MensagemInteresseSefaz FromSefazResponse(XDocument sefazResponse)
        {
            var codigo = sefazResponse.GetFirstElementByName("cMsg")?.Value;

            var descricao = sefazResponse.GetFirstElementByName("xMsg")?.Value;

            // Both cMsg and xMsg must be present and non-blank; if either is missing or
            // whitespace, the method returns null instead of a partial object.
            if (string.IsNullOrWhiteSpace(codigo) || string.IsNullOrWhiteSpace(descricao))
                return null;

            // The code is passed to Resize with 4 and the description with 200.
            return new MensagemInteresseSefaz
            {
                Codigo = codigo.Resize(4),
                Descricao = descricao.Resize(200)
            };
        }
    }
}
