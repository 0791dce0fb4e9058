/*
 * Provides helpers for building SEFAZ XML: XmlSerializer-based entity serialization, optionally
 * rebuilt into the NFC-e schema namespace, plus text encoders (per-character hex and SHA-1 hex).
 * It also formats numbers, always with en-US separators. StrToDouble and StrToDoubleDef feed
 * FormataValorGreaterThanZero, and their parsing uses the current culture while the formatting
 * does not.
 */
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace XmlFactory
{
    public class MideTransform
            : IMideTransform
    {
        /// <summary>
        /// Recursively copies the tree into namespaceSefaz. Elements with children keep their
        /// attributes, but leaf elements are recreated from their text alone. Leaf attributes and
        /// any text mixed between child elements are therefore not carried over.
        /// </summary>
        private static XElement BuildWithNamespace(XElement element, XNamespace namespaceSefaz)
        {
            XElement newElement = new XElement(namespaceSefaz + element.Name.LocalName, element.Attributes());

            foreach (XElement child in element.Elements())
            {
                if (child.HasElements)
                {
                    newElement.Add(BuildWithNamespace(child, namespaceSefaz));
                }
                else
                {
                    newElement.Add(new XElement(namespaceSefaz + child.Name.LocalName, child.Value));
                }
            }

            return newElement;
        }

        private static XmlSerializerNamespaces GetEmptyNamespace()
        {
            var sn = new XmlSerializerNamespaces();
            // Registering an empty prefix for the empty namespace stops XmlSerializer from
            // emitting its default xsi and xsd namespace declarations on the root.
            sn.Add(string.Empty, string.Empty);
            return sn;
        }

        private static XElement SerializeEntityAll(object entity)
        {
            var xSer = new XmlSerializer(entity.GetType());
            using (var sw = new StringWriter())
            {
                xSer.Serialize(sw, entity, GetEmptyNamespace());
                // Round-trips through a string so the result is a standalone XElement, with
                // whitespace kept as serialized.
                return XElement.Parse(sw.ToString(), LoadOptions.PreserveWhitespace);
            }
        }

        public string EncodeToHexadecimal(string value)
        {
            var sb = new StringBuilder();

            foreach (char c in value)
            {
                // There is no zero-padding: 'A' (65) gives "41", a newline (10) gives just "a",
                // and characters above 0xFF give three or four hex digits.
                sb.Append(((int)c).ToString("x"));
            }
            return sb.ToString();
        }

        public string EncodeToSHA1(string str)
        {
            SHA1 cryptoTransformSHA1 = SHA1.Create();
            ASCIIEncoding asciiEncoding = new ASCIIEncoding();
            StringBuilder sb = new StringBuilder();
            // Encodes the input as ASCII, so any non-ASCII character is hashed as '?'. The output
            // is 40 lowercase hex characters.
            Byte[] hash = cryptoTransformSHA1.ComputeHash(asciiEncoding.GetBytes(str));
            for (int i = 0; i < hash.Length; i++)
            {
                sb.AppendFormat("{0:x2}", hash[i]);
            }
            return sb.ToString();
        }

        public string FormataValor(string valor)
        {
            if (string.IsNullOrWhiteSpace(valor))
            {
                return null;
            }

            return valor.Trim();
        }

        public string FormataValor(object valor, int casasDecimais)
        {
            if (valor == null)
            {
                return null;
            }

            // A casasDecimais of 2 builds the pattern "0.00", so 3.14159 becomes "3.14" and 5
            // becomes "5.00", always with a dot.
            return string.Format(
                CultureInfo.GetCultureInfo("en-US"),
                "{0:0." + "".PadLeft(casasDecimais, '0') + "}",
                valor);
        }

        public string FormataValorDefault(double? valor, int casasDecimais)
        {
            // Null is formatted as zero, for example "0.00" for two places, instead of returning
            // null as FormataValor does.
            double valorNaoNulo = valor.GetValueOrDefault();

            return string.Format(
                CultureInfo.GetCultureInfo("en-US"),
                "{0:0." + "".PadLeft(casasDecimais, '0') + "}",
                valorNaoNulo);
        }

        public string FormataValorGreaterThanZero(object valor, int casasDecimais)
        {
            if (valor == null)
            {
                return null;
            }

            // Converts through the object's ToString and a culture-sensitive parse. An unparseable
            // value becomes 0 and so also returns null, while negative values are still formatted.
            var convertido = StrToDouble(valor);

            if (convertido.CompareTo(0) == 0)
            {
                return null;
            }

            return string.Format(
                CultureInfo.GetCultureInfo("en-US"),
                "{0:0." + "".PadLeft(casasDecimais, '0') + "}",
                convertido);
        }

        public XElement SerializeEntity(object entity)
        {
            return BuildWithNamespace(SerializeEntityAll(entity), CommonConsts.NameSpaceSchemaNFCe);
        }

        public XElement SerializeEntityCfe(object entity)
        {
            return SerializeEntityAll(entity);
        }

        public double StrToDouble(string sValor)
        {
            return StrToDoubleDef(sValor, 0);
        }

        public double StrToDouble(object obj)
        {
            if (obj == null)
            {
                return 0;
            }

            return StrToDoubleDef(obj.ToString(), 0);
        }

        public double StrToDoubleDef(string sValor, double dbDefault)
        {
            if (string.IsNullOrWhiteSpace(sValor))
            {
                return dbDefault;
            }

            // TryParse uses the current culture, so "1.5" and "1,5" can parse differently
            // depending on the thread culture.
            if (double.TryParse(sValor, out var result))
            {
                return result;
            }

            return dbDefault;
        }
    }
}
