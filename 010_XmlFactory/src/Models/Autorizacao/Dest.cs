/*
 * Maps the dest recipient group for XmlSerializer, using the schema's own element names as
 * property names. Identification is spread over CNPJ, CPF and idEstrangeiro. The serializer writes
 * each one that is non-null, so choosing exactly one is up to the caller.
 */
using System;
using System.Xml.Serialization;


namespace XmlFactory.Models.Autorizacao
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("dest")]
    public class dest
    {
        [XmlElement("CNPJ")]
        public string CNPJ { get; set; }

        [XmlElement("CPF")]
        public string CPF { get; set; }

        [XmlElement("idEstrangeiro")]
        public string idEstrangeiro { get; set; }

        [XmlElement("xNome")]
        public string xNome { get; set; }

        [XmlElement("enderDest")]
        public enderDest enderDest { get; set; }

        [XmlElement("indIEDest")]
        public string indIEDest { get; set; }

        [XmlElement("IE")]
        public string IE { get; set; }

        [XmlElement("ISUF")]
        public string ISUF { get; set; }

        [XmlElement("IM")]
        public string IM { get; set; }

        [XmlElement("email")]
        public string email { get; set; }
    }
}
