/*
 * Maps DescAcrEntr with two string subtotal adjustments, vDescSubtot and vAcresSubtot. A null
 * property is simply not written.
 */
using System;
using System.Xml.Serialization;

namespace XmlFactory.Models.Autorizacao
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("DescAcrEntr")]
    public class DescAcrEntr
    {

        [XmlElement("vDescSubtot")]
        public string ValorDescSubtot { get; set; }

        [XmlElement("vAcresSubtot")]
        public string ValorAcresSubtot { get; set; }
    }

}
