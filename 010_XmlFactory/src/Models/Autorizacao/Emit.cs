/*
 * Issuer and address classes for XmlSerializer, each written in declaration order, so moving a
 * property moves its element in the output. enderEmit and enderDest have the same members, but the
 * issuer's municipality and country codes are int while the destination's are strings.
 */
using System.Xml.Serialization;

namespace XmlFactory.Models.Autorizacao
{
    /// <summary>
    /// Issuer (emit) and its address, members in layout order.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("emit")]
    public class emit
    {
        public string CNPJ { get; set; }
        public string xNome { get; set; }
        public enderEmit enderEmit { get; set; }
        public string IE { get; set; }
        public string IM { get; set; }
        public string CNAE { get; set; }
        /// <summary>
        /// CRT is a value type, so it is always written, as 0 when never set, in plain decimal
        /// form.
        /// </summary>
        public byte CRT { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("enderEmit")]
    public class enderEmit
    {
        public string xLgr { get; set; }
        public string nro { get; set; }
        public string xCpl { get; set; }
        public string xBairro { get; set; }
        /// <summary>
        /// As int, cMun and cPais are always written and cannot keep any leading zeros that a code
        /// would have as text.
        /// </summary>
        public int cMun { get; set; }
        public string xMun { get; set; }
        public string UF { get; set; }
        public string CEP { get; set; }
        public int cPais { get; set; }
        public string xPais { get; set; }
        public string fone { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("enderDest")]
    public class enderDest
    {
        public string xLgr { get; set; }
        public string nro { get; set; }
        public string xCpl { get; set; }
        public string xBairro { get; set; }
        public string cMun { get; set; }
        public string xMun { get; set; }
        public string UF { get; set; }
        public string CEP { get; set; }
        public string cPais { get; set; }
        public string xPais { get; set; }
        public string fone { get; set; }
    }
}
