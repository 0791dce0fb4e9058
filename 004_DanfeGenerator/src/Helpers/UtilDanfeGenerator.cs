using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using DanfeGenerator.Models;
using DanfeGenerator.Models.Datasource;
using FastReport;

namespace DanfeGenerator.Helpers
{
    /// <summary>
    /// Helpers of the document generation: reading the note's XML, formatting keys and numbers and
    /// filling the layout's logo.
    /// </summary>
    public class UtilDanfeGenerator
    {
        private readonly XNamespace _ns;

        public UtilDanfeGenerator(XNamespace ns)
        {
            _ns = ns;
        }

        /// <summary>
        /// Returns the XML the data sets read: a bare NFe is put in an nfeProc, a bare CFe or CFeCanc
        /// in an envelope, since both readers look for the note under the root. nfcom tells a SAT
        /// receipt (CF-e) from an NF-e/NFC-e.
        /// </summary>
        public string VerficarXml(string xml, ref bool nfcom)
        {
            var root = XDocument.Parse(xml.Trim().TrimStart('\uFEFF')).Root;
            nfcom = root.Name.LocalName is "CFe" or "CFeCanc" || root.Element("CFe") != null || root.Element("CFeCanc") != null;
            if (root.Name == _ns + "NFe")
            {
                root = new XElement(_ns + "nfeProc", root);
            }
            else if (root.Name.LocalName is "CFe" or "CFeCanc")
            {
                root = new XElement("envCFe", root);
            }

            return root.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>Groups the digits in threes from the right with dots: "900004019" gives "900.004.019".</summary>
        public static string FormataChave(string numero)
        {
            var digitos = numero ?? string.Empty;
            for (var i = digitos.Length - 3; i > 0; i -= 3)
            {
                digitos = digitos.Insert(i, ".");
            }

            return digitos;
        }

        /// <summary>The 44-digit access key in groups of four separated by spaces.</summary>
        public static string GetChaveMasked(string chave) =>
            string.Join(" ", Enumerable.Range(0, (chave.Length + 3) / 4).Select(i => chave.Substring(i * 4, System.Math.Min(4, chave.Length - i * 4))));

        /// <summary>Inner text of the first &lt;tag&gt; element of the XML text, empty when it has none.</summary>
        public static string GetConteudoTag(string xml, string tag)
        {
            var match = Regex.Match(xml ?? string.Empty, $@"<(?:\w+:)?{tag}(?:\s[^>]*)?>(.*?)</(?:\w+:)?{tag}>", RegexOptions.Singleline);
            return match.Success ? match.Groups[1].Value : string.Empty;
        }

        /// <summary>
        /// Address for looking the note up by its key: the one the caller gives, else the state's
        /// address of the note's environment.
        /// </summary>
        public static string GetUrlDanfe(DadosDanfe dadosDanfe, DanfeDataSet danfeDataSet)
        {
            if (!string.IsNullOrWhiteSpace(dadosDanfe.UrlAutorizacaoChave))
            {
                return dadosDanfe.UrlAutorizacaoChave;
            }

            var urls = danfeDataSet.NFe[0].tpAmb == Consts.HomologationEnvironment ? Consts.HomologationQueryUrls : Consts.ProductionQueryUrls;
            return urls.TryGetValue(danfeDataSet.emit[0].UF ?? string.Empty, out var url) ? url : string.Empty;
        }

        /// <summary>Prints the caller's logo in the picture; without one the layout's own image stays.</summary>
        public static void SetBitmap(DadosDanfe dadosDanfe, PictureObject picture)
        {
            if (dadosDanfe.LogoBinary?.Length > 0)
            {
                picture.SetImageData(dadosDanfe.LogoBinary);
            }
        }

        /// <summary>Modulo 11 check digit, weights 2 to 9 from the right; 10 and 11 give 0.</summary>
        public static int CalcularDigitoVerificadorMod11(string numero)
        {
            var soma = numero.Reverse().Select((digito, i) => (digito - '0') * (i % 8 + 2)).Sum();
            var digitoVerificador = 11 - soma % 11;
            return digitoVerificador >= 10 ? 0 : digitoVerificador;
        }
    }
}
