/*
 * Describes the identification block of a note and its small side groups as XmlSerializer classes.
 * ide holds the header fields in layout order and ends with the optional gCompraGov and
 * gPagAntecipado. Value-type members such as cUF, mod, tpNF and indFinal are always written, as 0
 * when unset, while string and class members are dropped when null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XmlFactory.Models.Autorizacao
{
    /// <summary>
    /// Identification of the note (ide), members in layout order. The NFref references are added
    /// to the serialized element afterwards.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("ide")]
    public class ide
    {
        /// <summary>
        /// The byte, int and long members are always serialized, so leaving one unset writes 0
        /// rather than omitting it. cNF is text, which keeps any leading zeros the caller supplies.
        /// </summary>
        public byte cUF { get; set; }
        public string cNF { get; set; }
        public string natOp { get; set; }
        public byte mod { get; set; }
        public int serie { get; set; }
        public long nNF { get; set; }
        public string dhEmi { get; set; }
        public string dhSaiEnt { get; set; }
        public string dPrevEntrega { get; set; }
        public byte tpNF { get; set; }
        public byte idDest { get; set; }
        public int cMunFG { get; set; }
        /// <summary>
        /// XmlSerializer finds ShouldSerializecMunFGIBS by name; without it, a null value would be
        /// written as an element marked xsi:nil instead of being omitted. Renaming either member
        /// breaks that link.
        /// </summary>
        public int? cMunFGIBS { get; set; }
        public byte tpImp { get; set; }
        public byte tpEmis { get; set; }
        public byte cDV { get; set; }
        public byte tpAmb { get; set; }
        public byte finNFe { get; set; }

        /// <summary>
        /// These two are strings, so they appear right after finNFe only when set.
        /// </summary>
        [XmlElement("tpNFDebito")]
        public string TpNFDebito { get; set; }

        [XmlElement("tpNFCredito")]
        public string TpNFCredito { get; set; }

        public int indFinal { get; set; }
        public byte indPres { get; set; }
        /// <summary>
        /// indIntermed is a string and is dropped when null, unlike indFinal and indPres just
        /// above, which are always written.
        /// </summary>
        public string indIntermed { get; set; }
        public int procEmi { get; set; }
        public string verProc { get; set; }
        public string dhCont { get; set; }
        public string xJust { get; set; }

        [XmlElement("gCompraGov")]
        public GCompraGov GCompraGov { get; set; }

        public gPagAntecipado gPagAntecipado { get; set; }

        /// <summary>
        /// cMunFGIBS is written only when it has a value.
        /// </summary>
        public bool ShouldSerializecMunFGIBS() => cMunFGIBS.HasValue;
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("gCompraGov")]
    public class GCompraGov
    {
        [XmlElement("tpEnteGov")]
        public string TpEnteGov { get; set; }

        [XmlElement("pRedutor")]
        public string PRedutor { get; set; }

        public string tpOperGov { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("gPagAntecipado")]
    public class gPagAntecipado
    {
        public string refNFe { get; set; }
    }

    /// <summary>
    /// Referenced document; only one of the choices is set.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("NFref")]
    public class NFref
    {
        /// <summary>
        /// Nothing here enforces the single choice; every non-null member is written, in
        /// declaration order.
        /// </summary>
        public string refNFe { get; set; }
        public string refNFeSig { get; set; }
        public refNF refNF { get; set; }
        public refNFP refNFP { get; set; }
        public string refCTe { get; set; }
        public refECF refECF { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("refNF")]
    public class refNF
    {
        /// <summary>
        /// cUF is an int and is always written; the other members are text and are omitted when
        /// null.
        /// </summary>
        public int cUF { get; set; }
        public string AAMM { get; set; }
        public string CNPJ { get; set; }
        public string mod { get; set; }
        public string serie { get; set; }
        public string nNF { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("refNFP")]
    public class refNFP
    {
        /// <summary>
        /// Carries both CNPJ and CPF, and both are written if both are set.
        /// </summary>
        public int cUF { get; set; }
        public string AAMM { get; set; }
        public string CNPJ { get; set; }
        public string CPF { get; set; }
        public string IE { get; set; }
        public string mod { get; set; }
        public string serie { get; set; }
        public string nNF { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("refECF")]
    public class refECF
    {
        public string mod { get; set; }
        public string nECF { get; set; }
        public string nCOO { get; set; }
    }
}
