/*
 * Describes the IBS/CBS tax block of one item as classes that XmlSerializer writes straight to
 * XML. IBSCBS or IBSCBSV1_30 sits at the top and holds CST, the class code and a few nested
 * groups. gIBSCBS breaks the normal charge into state, municipal and CBS shares, and the other
 * groups cover single-phase, transfer, adjustment and credit cases. Every member is a string or a
 * class reference, so any member left null is left out of the output and the caller decides which
 * groups appear. Elements come out in declaration order, which is why members follow the layout
 * and must not be reordered; amounts and rates arrive as preformatted text and are written as
 * given.
 */
using System.Xml.Serialization;

namespace XmlFactory.Models.Autorizacao
{
    /// <summary>
    /// IBS/CBS of an item for layouts before v1.30. Of GIBSCBS, GIBSCBSMono and gTransfCred only
    /// one is set.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("IBSCBS")]
    public class IBSCBS
    {
        /// <summary>
        /// XmlElement fixes the tag as CST, so changing only the property name leaves the XML
        /// unchanged, while changing the attribute changes the output.
        /// </summary>
        [XmlElement("CST")]
        public string Cst { get; set; }

        public string cClassTrib { get; set; }

        /// <summary>
        /// The groups are written in the order gIBSCBS, gIBSCBSMono, gTransfCred, gCredPresIBSZFM.
        /// A null group produces no element, and nothing here stops two of the exclusive groups
        /// from being written together.
        /// </summary>
        [XmlElement("gIBSCBS")]
        public gIBSCBS GIBSCBS { get; set; }

        [XmlElement("gIBSCBSMono")]
        public gIBSCBSMono GIBSCBSMono { get; set; }

        public gTransfCred gTransfCred { get; set; }
        public gCredPresIBSZFM gCredPresIBSZFM { get; set; }
    }

    /// <summary>
    /// IBS/CBS of an item from layout v1.30 on.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("IBSCBS")]
    public class IBSCBSV1_30
    {
        [XmlElement("CST")]
        public string Cst { get; set; }

        public string cClassTrib { get; set; }

        /// <summary>
        /// indDoacao exists only in this later shape and sits between cClassTrib and the groups;
        /// leaving it null omits it.
        /// </summary>
        [XmlElement("indDoacao")]
        public string IndicadorDoacao { get; set; }

        [XmlElement("gIBSCBS")]
        public gIBSCBS GIBSCBS { get; set; }

        [XmlElement("gIBSCBSMono")]
        public gIBSCBSMono GIBSCBSMono { get; set; }

        /// <summary>
        /// The three groups added in this shape follow gTransfCred and precede gCredPresIBSZFM.
        /// gCredPresIBSZFM is written last, under its XmlElement tag rather than the longer
        /// property name.
        /// </summary>
        public gTransfCred gTransfCred { get; set; }
        public gAjusteCompet gAjusteCompet { get; set; }
        public gEstornoCred gEstornoCred { get; set; }
        public gCredPresOper gCredPresOper { get; set; }

        [XmlElement("gCredPresIBSZFM")]
        public gCredPresIBSZFM GrupoCreditoPresumidoIBSZFM { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("gIBSCBS")]
    public class gIBSCBS
    {
        /// <summary>
        /// vBC comes first, then the state and municipal groups, then vIBS, and only after that
        /// gCBS; this order is the element order in the output.
        /// </summary>
        [XmlElement("vBC")]
        public string VBC { get; set; }

        [XmlElement("gIBSUF")]
        public gIBSUF GIBSUF { get; set; }

        [XmlElement("gIBSMun")]
        public gIBSMun GIBSMun { get; set; }

        public string vIBS { get; set; }

        [XmlElement("gCBS")]
        public gCBS GCBS { get; set; }

        [XmlElement("gTribRegular")]
        public gTribRegular GTribRegular { get; set; }

        /// <summary>
        /// gIBSCredPres and gCBSCredPres are the same classes that gCredPresOper reuses, so
        /// changing their members changes both places.
        /// </summary>
        [XmlElement("gIBSCredPres")]
        public gIBSCredPres GIBSCredPres { get; set; }

        [XmlElement("gCBSCredPres")]
        public gCBSCredPres GCBSCredPres { get; set; }

        public gTribCompraGov gTribCompraGov { get; set; }
    }

    /// <summary>
    /// gIBSUF, gIBSMun and gCBS share one shape: the rate, then the optional gDif, gDevTrib and
    /// gRed groups, then the value. Only the rate and value names differ between the three, and
    /// each must keep that order.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("gIBSUF")]
    public class gIBSUF
    {
        [XmlElement("pIBSUF")]
        public string PIBSUF { get; set; }

        public gDif gDif { get; set; }
        public gDevTrib gDevTrib { get; set; }
        public gRed gRed { get; set; }
        public string vIBSUF { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("gIBSMun")]
    public class gIBSMun
    {
        public string pIBSMun { get; set; }
        public gDif gDif { get; set; }
        public gDevTrib gDevTrib { get; set; }
        public gRed gRed { get; set; }
        public string vIBSMun { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("gCBS")]
    public class gCBS
    {
        public string pCBS { get; set; }
        public gDif gDif { get; set; }
        public gDevTrib gDevTrib { get; set; }
        public gRed gRed { get; set; }
        public string vCBS { get; set; }
    }

    /// <summary>
    /// The deferral pair is reused by all three share groups, so one type serves the state,
    /// municipal and CBS sides.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("gDif")]
    public class gDif
    {
        public string pDif { get; set; }
        public string vDif { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("gDevTrib")]
    public class gDevTrib
    {
        public string vDevTrib { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("gRed")]
    public class gRed
    {
        public string pRedAliq { get; set; }
        public string pAliqEfet { get; set; }
    }

    /// <summary>
    /// Starts with its own CST and class code, separate from the item's, then rate and value pairs
    /// for the state, municipal and CBS shares in that order.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("gTribRegular")]
    public class gTribRegular
    {
        public string CSTReg { get; set; }
        public string cClassTribReg { get; set; }
        public string pAliqEfetRegIBSUF { get; set; }
        public string vTribRegIBSUF { get; set; }
        public string pAliqEfetRegIBSMun { get; set; }
        public string vTribRegIBSMun { get; set; }
        public string pAliqEfetRegCBS { get; set; }
        public string vTribRegCBS { get; set; }
    }

    /// <summary>
    /// Written as cCredPres, rate, value and vCredPresCondSus. gCBSCredPres repeats the same
    /// members under its own type, so an instance of one cannot be assigned to a property typed for
    /// the other.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("gIBSCredPres")]
    public class gIBSCredPres
    {
        public string cCredPres { get; set; }
        public string pCredPres { get; set; }
        public string vCredPres { get; set; }
        public string vCredPresCondSus { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("gCBSCredPres")]
    public class gCBSCredPres
    {
        public string cCredPres { get; set; }
        public string pCredPres { get; set; }
        public string vCredPres { get; set; }
        public string vCredPresCondSus { get; set; }
    }

    /// <summary>
    /// Holds rate and value pairs for the state, municipal and CBS shares, in the same order as
    /// gTribRegular but without a CST or class code.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("gTribCompraGov")]
    public class gTribCompraGov
    {
        public string pAliqIBSUF { get; set; }
        public string vTribIBSUF { get; set; }
        public string pAliqIBSMun { get; set; }
        public string vTribIBSMun { get; set; }
        public string pAliqCBS { get; set; }
        public string vTribCBS { get; set; }
    }

    /// <summary>
    /// Single-phase IBS/CBS; from v1.20 the values sit in the four subgroups, before that they sit
    /// flat, each flat run ahead of the subgroup that replaced it.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("gIBSCBSMono")]
    public class gIBSCBSMono
    {
        /// <summary>
        /// Because null members are skipped, filling both a flat run and the subgroup after it
        /// writes both forms. Callers fill one or the other.
        /// </summary>
        public string qBCMono { get; set; }
        public string adRemIBS { get; set; }
        public string adRemCBS { get; set; }
        public string vIBSMono { get; set; }
        public string vCBSMono { get; set; }
        public gMonoPadrao gMonoPadrao { get; set; }
        public string qBCMonoReten { get; set; }
        public string adRemIBSReten { get; set; }
        public string vIBSMonoReten { get; set; }
        public string adRemCBSReten { get; set; }
        public string vCBSMonoReten { get; set; }
        public gMonoReten gMonoReten { get; set; }
        public string qBCMonoRet { get; set; }
        public string adRemIBSRet { get; set; }
        public string vIBSMonoRet { get; set; }
        public string adRemCBSRet { get; set; }
        public string vCBSMonoRet { get; set; }
        public gMonoRet gMonoRet { get; set; }
        public string pDifIBS { get; set; }
        public string vIBSMonoDif { get; set; }
        public string pDifCBS { get; set; }
        public string vCBSMonoDif { get; set; }
        public gMonoDif gMonoDif { get; set; }
        /// <summary>
        /// The two item totals come last and have no subgroup form, so they are written in either
        /// layout.
        /// </summary>
        public string vTotIBSMonoItem { get; set; }
        public string vTotCBSMonoItem { get; set; }
    }

    /// <summary>
    /// Each subgroup mirrors its flat run field for field and in the same order, so values move
    /// between flat and grouped form one to one.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("gMonoPadrao")]
    public class gMonoPadrao
    {
        public string qBCMono { get; set; }
        public string adRemIBS { get; set; }
        public string adRemCBS { get; set; }
        public string vIBSMono { get; set; }
        public string vCBSMono { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("gMonoReten")]
    public class gMonoReten
    {
        public string qBCMonoReten { get; set; }
        public string adRemIBSReten { get; set; }
        public string vIBSMonoReten { get; set; }
        public string adRemCBSReten { get; set; }
        public string vCBSMonoReten { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("gMonoRet")]
    public class gMonoRet
    {
        public string qBCMonoRet { get; set; }
        public string adRemIBSRet { get; set; }
        public string vIBSMonoRet { get; set; }
        public string adRemCBSRet { get; set; }
        public string vCBSMonoRet { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("gMonoDif")]
    public class gMonoDif
    {
        public string pDifIBS { get; set; }
        public string vIBSMonoDif { get; set; }
        public string pDifCBS { get; set; }
        public string vCBSMonoDif { get; set; }
    }

    /// <summary>
    /// Holds only the IBS and CBS values, with no rate or base.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("gTransfCred")]
    public class gTransfCred
    {
        public string vIBS { get; set; }
        public string vCBS { get; set; }
    }

    /// <summary>
    /// Holds competApur, the type code and the value as text. tpCredPresIBSZFM also appears
    /// directly on prod.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("gCredPresIBSZFM")]
    public class gCredPresIBSZFM
    {
        public string competApur { get; set; }
        public string tpCredPresIBSZFM { get; set; }
        public string vCredPresIBSZFM { get; set; }
    }

    /// <summary>
    /// Holds the same two values as gTransfCred, preceded by competApur.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("gAjusteCompet")]
    public class gAjusteCompet
    {
        public string competApur { get; set; }
        public string vIBS { get; set; }
        public string vCBS { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("gEstornoCred")]
    public class gEstornoCred
    {
        public string vIBSEstCred { get; set; }
        public string vCBSEstCred { get; set; }
    }

    /// <summary>
    /// vBCCredPres and cCredPres come first. The IBS and CBS credit groups follow, renamed by
    /// XmlElement to the same tags used inside gIBSCBS.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("gCredPresOper")]
    public class gCredPresOper
    {
        public string vBCCredPres { get; set; }
        public string cCredPres { get; set; }

        [XmlElement("gIBSCredPres")]
        public gIBSCredPres GrupoIBSCredPres { get; set; }

        [XmlElement("gCBSCredPres")]
        public gCBSCredPres GrupoCBSCredPres { get; set; }
    }
}
