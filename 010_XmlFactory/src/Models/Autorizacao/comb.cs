/*
 * Maps the comb fuel group for XmlSerializer. It mixes string elements with nested CIDE and
 * encerrante groups and a repeated origComb list. Every member is virtual, so a subclass can
 * override it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XmlFactory.Models.Autorizacao
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("comb")]
    public class Comb
    {
        /// <summary>
        /// Starts origComb as an empty list so callers can add to it right away. An empty list
        /// writes no origComb elements, and each item becomes its own origComb element with no
        /// wrapper.
        /// </summary>
        public Comb()
        {
            this.origComb = new List<origComb>();
        }
        [XmlElement("cProdANP")]
        public virtual string cProdANP { get; set; }


        [XmlElement("pMixGN")]
        public virtual string pMixGN { get; set; }


        [XmlElement("descANP")]
        public virtual string descANP { get; set; }

        [XmlElement("pGLP")]
        public virtual string pGLP { get; set; }


        [XmlElement("pGNn")]
        public virtual string pGNn { get; set; }


        [XmlElement("pGNi")]
        public virtual string pGNi { get; set; }


        [XmlElement("vPart")]
        public virtual string vPart { get; set; }


        [XmlElement("CODIF")]
        public virtual string CODIF { get; set; }


        [XmlElement("qTemp")]
        public virtual string qTemp { get; set; }


        [XmlElement("UFCons")]
        public virtual string UFCons { get; set; }


        [XmlElement("CIDE")]
        public virtual Cide CIDE { get; set; }


        [XmlElement("encerrante")]
        public virtual Encerrante encerrante { get; set; }


        [XmlElement("pBio")]
        public virtual string pBio { get; set; }


        [XmlElement("origComb")]
        public virtual List<origComb> origComb { get; set; }

    }
}
