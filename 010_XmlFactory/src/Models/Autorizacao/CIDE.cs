/*
 * Maps the CIDE group for XmlSerializer as three string elements. The properties are virtual so a
 * derived type can override them, and null values are left out.
 */
using System;
using System.Xml.Serialization;

namespace XmlFactory.Models.Autorizacao
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("CIDE")]
    public class Cide
    {
        [XmlElement("qBCProd")]
        public virtual string QuantidadeBCProd { get; set; }

        [XmlElement("vAliqProd")]
        public virtual string ValorAliqProd { get; set; }

        [XmlElement("vCIDE")]
        public virtual string ValorCide { get; set; }

    }

}
