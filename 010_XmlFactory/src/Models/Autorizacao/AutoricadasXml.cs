/*
 * Maps one autXML entry. XmlSerializer writes whichever of CNPJ and CPF is non-null, and nothing
 * here stops both from being set.
 */
using System;
using System.Xml.Serialization;

namespace XmlFactory.Models.Autorizacao
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("autXML")]
    public class AutoricadasXml
    {
        [XmlElement("CNPJ")]
        public string Cnpj { get; set; }

        [XmlElement("CPF")]
        public string Cpf { get; set; }
    }

}
