/*
 * Describes the payment and billing groups as XmlSerializer classes. Pag400 holds a list of detPag
 * entries followed by vTroco, each DetPag lists its own card entries, and Fat and Dup hold invoice
 * and installment values. All amounts are text and are written as given.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XmlFactory.Models.Autorizacao
{
    /// <summary>
    /// Payment slot of the billing group; nothing fills it.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("pag")]
    public class Pag
    {
    }

    /// <summary>
    /// Payment group (pag) of layout 4.00: one detPag per payment, then the change.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("pag")]
    public class Pag400
    {
        /// <summary>
        /// XmlElement on a list writes each entry as its own detPag element, with no wrapper. A
        /// null or empty list writes none.
        /// </summary>
        [XmlElement("detPag")]
        public List<DetPag> detPag { get; set; }

        public string vTroco { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("detPag")]
    public class DetPag
    {
        public string indPag { get; set; }
        public string tPag { get; set; }
        public string xPag { get; set; }
        public string vPag { get; set; }
        public string dPag { get; set; }
        public string CNPJPag { get; set; }
        public string UFPag { get; set; }

        /// <summary>
        /// The same flat-list rule applies here: each Card becomes a sibling card element after
        /// UFPag.
        /// </summary>
        [XmlElement("card")]
        public List<Card> card { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("fat")]
    public class Fat
    {
        public string nFat { get; set; }
        public string vOrig { get; set; }
        public string vDesc { get; set; }
        public string vLiq { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("dup")]
    public class Dup
    {
        public string nDup { get; set; }
        public string dVenc { get; set; }
        public string vDup { get; set; }
    }
}
