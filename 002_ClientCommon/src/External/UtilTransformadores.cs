using MidaZa.Domain.Extensions;
using MidaZa.Domain.Models;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Client.Common.External
{
    /// <summary>
    /// Reads tags and attributes straight from the XML text, so what they return is a piece of
    /// that text (it can be replaced in it) and a missing tag or text gives an empty string.
    /// Plain statics, so that a using static imports them; UtilTransformadoresExtensions gives the
    /// extension form.
    /// </summary>
    public static class UtilTransformadores
    {
        /// <summary>
        /// Content of the first &lt;tag&gt;: its text when it holds only text, the whole element
        /// (tag and attributes included) when it holds other elements; empty for &lt;tag/&gt;.
        /// </summary>
        public static string GetConteudoTag(string xml, string tag) =>
            GetConteudoTagToList(xml, tag).FirstOrDefault() ?? string.Empty;

        /// <summary>
        /// Content of every &lt;tag&gt; in document order, read as GetConteudoTag reads the first.
        /// </summary>
        public static List<string> GetConteudoTagToList(string xml, string tag)
        {
            var conteudos = new List<string>();
            if (string.IsNullOrEmpty(xml) || string.IsNullOrEmpty(tag))
                return conteudos;

            var abertura = new Regex($@"<{Regex.Escape(tag)}(?=[\s/>])[^>]*>");
            var fechamento = $"</{tag}>";
            var inicio = 0;
            Match match;
            while ((match = abertura.Match(xml, inicio)).Success)
            {
                inicio = match.Index + match.Length;
                if (match.Value.EndsWith("/>"))
                {
                    conteudos.Add(string.Empty);
                    continue;
                }

                var fim = xml.IndexOf(fechamento, inicio, System.StringComparison.Ordinal);
                if (fim < 0)
                    break;

                var conteudo = xml[inicio..fim];
                conteudos.Add(conteudo.Contains('<') ? xml[match.Index..(fim + fechamento.Length)] : conteudo);
                inicio = fim + fechamento.Length;
            }

            return conteudos;
        }

        /// <summary>
        /// Value of the attribute on the first element of the text.
        /// </summary>
        public static string GetConteudoAtributo(string xml, string atributo)
        {
            var primeiraTag = Elementos(xml).FirstOrDefault();
            return primeiraTag is null ? string.Empty : ValorAtributo(primeiraTag.Value, atributo);
        }

        /// <summary>
        /// Value of the attribute on the first element, at any depth, that has it.
        /// </summary>
        public static string GetConteudoAtributoRecursivo(string xml, string atributo) =>
            Elementos(xml).Select(tag => ValorAtributo(tag.Value, atributo)).FirstOrDefault(valor => valor.Length > 0) ?? string.Empty;

        /// <summary>
        /// The text without the blanks and line breaks between tags.
        /// </summary>
        public static string GetXmlSemEspaco(string xml) =>
            string.IsNullOrEmpty(xml) ? string.Empty : Regex.Replace(xml, @">\s+<", "><").Trim();

        /// <summary>
        /// The text from the start of inicio up to, not including, the fim that follows it; empty
        /// when either is missing.
        /// </summary>
        public static string RetornarConteudoEntre(string texto, string inicio, string fim)
        {
            if (string.IsNullOrEmpty(texto))
                return string.Empty;

            var posicaoInicio = texto.IndexOf(inicio, System.StringComparison.Ordinal);
            if (posicaoInicio < 0)
                return string.Empty;

            var posicaoFim = texto.IndexOf(fim, posicaoInicio + inicio.Length, System.StringComparison.Ordinal);
            return posicaoFim < 0 ? string.Empty : texto[posicaoInicio..posicaoFim];
        }

        public static bool TagExists(string xml, string tag) =>
            !string.IsNullOrEmpty(xml) && Regex.IsMatch(xml, $@"<{Regex.Escape(tag)}(?=[\s/>])");

        public static string RemoveAccent(string texto) => texto.RemoveAccents();

        /// <summary>
        /// Appends the modulo 11 check digit of the access key: weights 2 to 9 from the right,
        /// and 0 when the remainder leaves 10 or 11. The rule is the same for every model.
        /// </summary>
        public static void CriaDigitoVerificador(StringBuilder chave, TipoProduto produto)
        {
            var soma = chave.ToString().Reverse().Select((digito, i) => (digito - '0') * (i % 8 + 2)).Sum();
            var digito = 11 - soma % 11;
            chave.Append(digito >= 10 ? 0 : digito);
        }

        private static IEnumerable<Match> Elementos(string xml) =>
            string.IsNullOrEmpty(xml) ? [] : Regex.Matches(xml, @"<[A-Za-z_][^>]*>");

        private static string ValorAtributo(string tag, string atributo)
        {
            var match = Regex.Match(tag, $@"\s{Regex.Escape(atributo)}\s*=\s*(""([^""]*)""|'([^']*)')");
            return !match.Success ? string.Empty : match.Groups[2].Success ? match.Groups[2].Value : match.Groups[3].Value;
        }
    }
}
