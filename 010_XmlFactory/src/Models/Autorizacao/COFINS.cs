/*
 * Maps the COFINS tax group and its variants for XmlSerializer. COFINS is a container with one
 * property per variant. Each non-null property becomes a child element named by its XmlElement
 * attribute, so a caller normally fills one and leaves the rest null, although nothing in these
 * classes enforces that. Every leaf value is a string, so rounding and decimal format are settled
 * before the value is assigned.
 */
using System;
using System.Xml.Serialization;

namespace XmlFactory.Models.Autorizacao
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("COFINS")]
    public class COFINS
    {

        [XmlElement("COFINSAliq")]
        public COFINSAliq COFINSAliq { get; set; }

        [XmlElement("COFINSQtde")]
        public COFINSQtde COFINSQtde { get; set; }

        [XmlElement("COFINSNT")]
        public COFINSNT COFINSNT { get; set; }

        [XmlElement("COFINSSN")]
        public COFINSSN COFINSSN { get; set; }
        
        [XmlElement("COFINSOutr")]
        public COFINSOutr COFINSOutr { get; set; }

    }

    /// <summary>
    /// The XmlType name only affects the serializer's type naming. When this class is serialized
    /// through the COFINS property, the element is still named COFINSAliq.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("PisAliq")]
    public class COFINSAliq
    {

        [XmlElement("CST")]
        public string CST { get; set; }

        [XmlElement("vBC")]
        public string vBC { get; set; }

        [XmlElement("pCOFINS")]
        public string pCOFINS { get; set; }

        [XmlElement("vCOFINS")]
        public string vCOFINS { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("COFINSNT")]
    public class COFINSNT
    {
        [XmlElement(ElementName = "CST")]
        public string CST { get; set; }
    }

    /// <summary>
    /// Declares both the vBC/pCOFINS pair and the qBCProd/vAliqProd pair. The serializer writes
    /// whichever of them are non-null, in declaration order.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("COFINSOutr")]
    public class COFINSOutr
    {
        [XmlElement("CST")]
        public string CST { get; set; }

        [XmlElement("vBC")]
        public string vBC { get; set; }

        [XmlElement("pCOFINS")]
        public string pCOFINS { get; set; }
        [XmlElement("qBCProd")]
        public string qBCProd { get; set; }

        [XmlElement("vAliqProd")]
        public string vAliqProd { get; set; }

        [XmlElement("vCOFINS")]
        public string vCOFINS { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("COFINSQtde")]
    public class COFINSQtde
    {
        [XmlElement("CST")]
        public string CST { get; set; }

        [XmlElement("qBCProd")]
        public string qBCProd { get; set; }

        [XmlElement("vAliqProd")]
        public string vAliqProd { get; set; }

        [XmlElement("vCOFINS")]
        public string vCOFINS { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("COFINSSN")]
    public class COFINSSN
    {
        [XmlElement("CST")]
        public string CST { get; set; }
    }

    /// <summary>
    /// Has no CST element and adds indSomaCOFINSST. It is not one of the COFINS container's
    /// properties, so it is written only where another type references it.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("COFINSST")]
    public class COFINSST
    {

        [XmlElement("vBC")]
        public string vBC { get; set; }

        [XmlElement("pCOFINS")]
        public string pCOFINS { get; set; }

        [XmlElement("qBCProd")]
        public string qBCProd { get; set; }


        [XmlElement("vAliqProd")]
        public string vAliqProd { get; set; }


        [XmlElement("vCOFINS")]
        public string vCOFINS { get; set; }


        [XmlElement("indSomaCOFINSST")]
        public string indSomaCOFINSST { get; set; }
    }


}
