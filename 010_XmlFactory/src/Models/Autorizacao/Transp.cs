/*
 * Classes that XmlSerializer writes as the transport group of a note, as a tree rooted at Transp.
 * Its object members become nested elements, and its string members become text elements written
 * exactly as set. The repeated parts, reboque under Transp and lacres under each Vol, are lists
 * marked XmlElement, so their entries are written directly under the parent. Null members and null
 * or empty lists write nothing. No value is checked or formatted here, so which members to fill is
 * left to the caller.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XmlFactory.Models.Autorizacao
{
    /// <summary>
    /// Transport data (transp), members in layout order; each list entry is its own element.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("transp")]
    public class Transp
    {
        public string modFrete { get; set; }
        public Transporta transporta { get; set; }
        public RetTransp retTransp { get; set; }
        public VeicTransp veicTransp { get; set; }

        /// <summary>
        /// With XmlElement the list has no wrapper element: three Reboque entries give three
        /// sibling reboque elements directly under the transport element. Removing the attribute
        /// would wrap them all in one extra element.
        /// </summary>
        [XmlElement("reboque")]
        public List<Reboque> reboque { get; set; }

        public string vagao { get; set; }
        public string balsa { get; set; }

        [XmlElement("vol")]
        public List<Vol> vol { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("transporta")]
    public class Transporta
    {
        /// <summary>
        /// CNPJ and CPF are independent members. The serializer writes each one that is not null,
        /// so which of them appears depends only on what the caller fills.
        /// </summary>
        public string CNPJ { get; set; }
        public string CPF { get; set; }
        public string xNome { get; set; }
        public string IE { get; set; }
        public string xEnder { get; set; }
        public string xMun { get; set; }
        public string UF { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("retTransp")]
    public class RetTransp
    {
        public string vServ { get; set; }
        public string vBCRet { get; set; }
        public string pICMSRet { get; set; }
        public string vICMSRet { get; set; }
        public string CFOP { get; set; }
        public string cMunFG { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("veicTransp")]
    public class VeicTransp
    {
        public string placa { get; set; }
        public string UF { get; set; }
        public string RNTC { get; set; }
    }

    /// <summary>
    /// This type has the same members as VeicTransp but is a type of its own, so veicTransp and
    /// reboque keep separate XML type names.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("reboque")]
    public class Reboque
    {
        public string placa { get; set; }
        public string UF { get; set; }
        public string RNTC { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("vol")]
    public class Vol
    {
        public string qVol { get; set; }
        public string esp { get; set; }
        public string marca { get; set; }
        public string nVol { get; set; }
        public string pesoL { get; set; }
        public string pesoB { get; set; }

        /// <summary>
        /// Each Lacres becomes one lacres element under its vol, and a Vol whose list is null or
        /// empty writes none.
        /// </summary>
        [XmlElement("lacres")]
        public List<Lacres> lacres { get; set; }
    }

    /// <summary>
    /// Seal of a volume (lacres).
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("lacres")]
    public class Lacres
    {
        public string nLacre { get; set; }
    }
}
