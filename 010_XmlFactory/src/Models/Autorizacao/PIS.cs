/*
 * XML shapes of an item's PIS, one class per variant. Every field is a string, so values are
 * written exactly as the caller has already formatted them. PISST has no CST and stands apart from
 * PIS.
 */
using System.Xml.Serialization;

namespace XmlFactory.Models.Autorizacao
{
    /// <summary>
    /// Holds one PIS variant per item, like COFINS; each non-null property becomes its own element.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("PIS")]
    public class PIS
    {
        public PISAliq PISAliq { get; set; }
        public PISQtde PISQtde { get; set; }
        public PISNT PISNT { get; set; }
        public PISSN PISSN { get; set; }
        public PISOutr PISOutr { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("PISAliq")]
    public class PISAliq
    {
        /// <summary>
        /// Nothing here works out vPIS from vBC and pPIS; the three strings are serialized as they
        /// are set.
        /// </summary>
        public string CST { get; set; }
        public string vBC { get; set; }
        public string pPIS { get; set; }
        public string vPIS { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("PISQtde")]
    public class PISQtde
    {
        public string CST { get; set; }
        /// <summary>
        /// This is the quantity variant: qBCProd and vAliqProd take the place of vBC and pPIS.
        /// </summary>
        public string qBCProd { get; set; }
        public string vAliqProd { get; set; }
        public string vPIS { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("PISNT")]
    public class PISNT
    {
        /// <summary>
        /// PISNT and PISSN carry only the CST, with no base or value.
        /// </summary>
        public string CST { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("PISSN")]
    public class PISSN
    {
        public string CST { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("PISOutr")]
    public class PISOutr
    {
        /// <summary>
        /// Both the rate fields and the quantity fields are here; the ones left null are omitted,
        /// so only the base in use is written.
        /// </summary>
        public string CST { get; set; }
        public string vBC { get; set; }
        public string pPIS { get; set; }
        public string qBCProd { get; set; }
        public string vAliqProd { get; set; }
        public string vPIS { get; set; }
    }

    /// <summary>
    /// PISST is not referenced from PIS and is used on its own.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("PISST")]
    public class PISST
    {
        /// <summary>
        /// These are PISOutr's base and quantity fields without a CST, plus indSomaPISST.
        /// </summary>
        public string vBC { get; set; }
        public string pPIS { get; set; }
        public string qBCProd { get; set; }
        public string vAliqProd { get; set; }
        public string vPIS { get; set; }
        public string indSomaPISST { get; set; }
    }
}
