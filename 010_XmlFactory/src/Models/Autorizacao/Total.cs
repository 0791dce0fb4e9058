/*
 * Plain classes that XmlSerializer writes out as the totals groups of a note. Each public property
 * becomes a child element named after the property. Every amount is held as a string, so its text
 * is written exactly as the caller set it. Most groups are flat lists of strings. IBSCBSTot alone
 * nests objects: it goes down through gIBS, which has its gIBSUFTot and gIBSMunTot parts, and
 * through gCBSTot and gMono, so a filled tree maps one to one onto nested elements. Nothing here
 * computes or checks a total. The caller must sum and format the values before serializing, and a
 * member left null is not written.
 */
using System.Xml.Serialization;

namespace XmlFactory.Models.Autorizacao
{
    /// <summary>
    /// ICMS totals of the note, members in layout order.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("ICMSTot")]
    public class ICMSTot
    {
        /// <summary>
        /// Every member is a string, so no number formatting happens here: the decimal separator
        /// and the count of decimal places are written exactly as set. A null member writes no
        /// element at all, while an empty string still writes an empty element.
        /// </summary>
        public string vBC { get; set; }
        public string vICMS { get; set; }
        public string vICMSDeson { get; set; }
        public string vFCPUFDest { get; set; }
        public string vICMSUFDest { get; set; }
        public string vICMSUFRemet { get; set; }
        public string vFCP { get; set; }
        public string vBCST { get; set; }
        public string vST { get; set; }
        public string vFCPST { get; set; }
        public string vFCPSTRet { get; set; }
        public string qBCMono { get; set; }
        public string vICMSMono { get; set; }
        public string qBCMonoReten { get; set; }
        public string vICMSMonoReten { get; set; }
        public string qBCMonoRet { get; set; }
        public string vICMSMonoRet { get; set; }
        public string vProd { get; set; }
        public string vFrete { get; set; }
        public string vSeg { get; set; }
        public string vDesc { get; set; }
        public string vII { get; set; }
        public string vIPI { get; set; }
        public string vIPIDevol { get; set; }
        public string vPIS { get; set; }
        public string vCOFINS { get; set; }
        public string vOutro { get; set; }
        public string vNF { get; set; }
        public string vTotTrib { get; set; }
    }

    /// <summary>
    /// The XML type name here is ISSQNtot with a lower-case t, unlike the class name. Inside a
    /// parent object, though, the element name comes from the parent's property, not from this
    /// attribute.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("ISSQNtot")]
    public class ISSQNTot
    {
        public string vServ { get; set; }
        public string vBC { get; set; }
        public string vISS { get; set; }
        public string vPIS { get; set; }
        public string vCOFINS { get; set; }
        public string dCompet { get; set; }
        public string vDeducao { get; set; }
        public string vOutro { get; set; }
        public string vDescIncond { get; set; }
        public string vDescCond { get; set; }
        public string vISSRet { get; set; }
        public string cRegTrib { get; set; }
    }

    /// <summary>
    /// Federal taxes withheld (retTrib).
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("retTrib")]
    public class retTrib
    {
        public string vRetPIS { get; set; }
        public string vRetCOFINS { get; set; }
        public string vRetCSLL { get; set; }
        public string vBCIRRF { get; set; }
        public string vIRRF { get; set; }
        public string vBCRetPrev { get; set; }
        public string vRetPrev { get; set; }
    }

    /// <summary>
    /// This group has one member. An ISTot instance whose vIS is null still writes its own element,
    /// empty, so the reference itself has to be null for the group to be left out.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("ISTot")]
    public class ISTot
    {
        public string vIS { get; set; }
    }

    /// <summary>
    /// Each child group is a separate object, and any of them left null is omitted together with
    /// all its contents; vBCIBSCBS is a plain string beside them.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("IBSCBSTot")]
    public class IBSCBSTot
    {
        public string vBCIBSCBS { get; set; }
        public gIBS gIBS { get; set; }
        /// <summary>
        /// The property is named gCBS while its type is gCBSTot. The property name is what names
        /// the element, so renaming the property changes the XML, but renaming the type does not.
        /// </summary>
        public gCBSTot gCBS { get; set; }
        public gMono gMono { get; set; }
        public gEstornoCred gEstornoCred { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("gIBS")]
    public class gIBS
    {
        /// <summary>
        /// The element names gIBSUF and gIBSMun come from these property names, not from the types
        /// gIBSUFTot and gIBSMunTot.
        /// </summary>
        public gIBSUFTot gIBSUF { get; set; }
        public gIBSMunTot gIBSMun { get; set; }
        public string vIBS { get; set; }
        public string vCredPres { get; set; }
        public string vCredPresCondSus { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("gIBSUF")]
    public class gIBSUFTot
    {
        public string vDif { get; set; }
        public string vDevTrib { get; set; }
        public string vIBSUF { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("gIBSMun")]
    public class gIBSMunTot
    {
        public string vDif { get; set; }
        public string vDevTrib { get; set; }
        public string vIBSMun { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("gCBS")]
    public class gCBSTot
    {
        public string vDif { get; set; }
        public string vDevTrib { get; set; }
        public string vCBS { get; set; }
        public string vCredPres { get; set; }
        public string vCredPresCondSus { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("gMono")]
    public class gMono
    {
        public string vIBSMono { get; set; }
        public string vCBSMono { get; set; }
        public string vIBSMonoReten { get; set; }
        public string vCBSMonoReten { get; set; }
        public string vIBSMonoRet { get; set; }
        public string vCBSMonoRet { get; set; }
    }
}
