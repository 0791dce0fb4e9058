/*
 * Maps the compra group as three optional strings, xNEmp, xPed and xCont, each omitted by
 * XmlSerializer when null.
 */
using System;
using System.Xml.Serialization;

namespace XmlFactory.Models.Autorizacao
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("compra")]
    public class compra
    {

        [XmlElement("xNEmp")]
        public string xNEmp { get; set; }

        [XmlElement("xPed")]
        public string xPed { get; set; }

        [XmlElement("xCont")]
        public string xCont { get; set; }
    }
}
