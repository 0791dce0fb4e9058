/*
 * Maps defensivo with nReceituario and CPFRespTec. The property names differ from the element
 * names, and the XmlElement attributes decide the output.
 */
using System;
using System.Xml.Serialization;

namespace XmlFactory.Models.Autorizacao
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("defensivo")]
    public class Defensivo
    {

        [XmlElement("nReceituario")]
        public string Receituario { get; set; }

        [XmlElement("CPFRespTec")]
        public string CpfResponsavelTecnico { get; set; }
    }

}
