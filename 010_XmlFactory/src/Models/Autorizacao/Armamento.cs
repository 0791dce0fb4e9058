/*
 * Maps the arma element for XmlSerializer with four string children. The caller supplies the text
 * already formatted, and a null property produces no element.
 */
using System;
using System.Xml.Serialization;

namespace XmlFactory.Models.Autorizacao
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("arma")]
    public class Armamento
    {
        [XmlElement("tpArma")]
        public string TipoArma { get; set; }
        [XmlElement("nSerie")]
        public string NumeroSerie { get; set; }
        [XmlElement("nCano")]
        public string NumeroCano { get; set; }
        [XmlElement("descr")]
        public string Descricao { get; set; }
    }

}
