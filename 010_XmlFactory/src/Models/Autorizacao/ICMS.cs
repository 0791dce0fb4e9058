/*
 * Data classes for the tax groups of an item: the ICMS variants of the normal and Simples Nacional
 * regimes, ICMS shared between states, retained ICMS, ICMS to the destination state, ISSQN and the
 * selective tax. XmlSerializer writes each public property as an element in declaration order and
 * drops those left null, so one class can stand for several groups when the caller fills only the
 * members a group uses. Every value, codes and amounts alike, is a string passed through as given.
 * The classes have no behaviour and share no state.
 */
using System.Xml.Serialization;

namespace XmlFactory.Models.Autorizacao
{
    /// <summary>
    /// ICMS groups of the normal regime that share one shape (ICMS00, 20, 30, 40, 51, 60); the
    /// factory renames the element after the CST. Members follow the layout order of those groups,
    /// so any subset that one CST fills stays in order.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("ICMS")]
    public class Icms
    {
        /// <summary>
        /// Properties without XmlElement keep their own name as the element name, so the lower-case
        /// orig is written as orig.
        /// </summary>
        public string orig { get; set; }
        public string CST { get; set; }
        /// <summary>
        /// No check ties one member to another, for example pICMS to vBC, so a partly filled block
        /// is written exactly as the caller left it.
        /// </summary>
        public string modBC { get; set; }
        public string pRedBC { get; set; }
        public string cBenefRBC { get; set; }
        public string vBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
        public string vBCFCP { get; set; }
        public string pFCP { get; set; }
        public string vFCP { get; set; }
        public string pFCPDif { get; set; }
        public string vFCPDif { get; set; }
        public string vFCPEfet { get; set; }
        public string modBCST { get; set; }
        public string pMVAST { get; set; }
        public string pRedBCST { get; set; }
        public string vBCST { get; set; }
        public string pICMSST { get; set; }
        public string vICMSST { get; set; }
        public string vBCFCPST { get; set; }
        public string pFCPST { get; set; }
        public string vFCPST { get; set; }
        public string vICMSDeson { get; set; }
        public string motDesICMS { get; set; }
        public string indDeduzDeson { get; set; }
        public string vBCSTRet { get; set; }
        public string pST { get; set; }

        /// <summary>
        /// The attribute keeps the element vICMSSubstituto, and its declared position puts it
        /// between pST and vICMSSTRet in the output.
        /// </summary>
        [XmlElement("vICMSSubstituto")]
        public string ICMSSubstituto { get; set; }

        public string vICMSSTRet { get; set; }

        /// <summary>
        /// From here the property names are descriptive, but each XmlElement maps them back to the
        /// abbreviated element names, so they serialize like the members above.
        /// </summary>
        [XmlElement("vBCFCPSTRet")]
        public string ValorBaseCalculoFcpStRetido { get; set; }

        [XmlElement("pFCPSTRet")]
        public string PercentualFcpStRetido { get; set; }

        [XmlElement("vFCPSTRet")]
        public string ValorFcpStRetido { get; set; }

        [XmlElement("pRedBCEfet")]
        public string PercentualReducaoBaseCalculoEfetivo { get; set; }

        [XmlElement("vBCEfet")]
        public string ValorBaseCalculoEfetivo { get; set; }

        [XmlElement("pICMSEfet")]
        public string AliquotaIcmsEfetivo { get; set; }

        [XmlElement("vICMSEfet")]
        public string ValorIcmsEfetivo { get; set; }
    }

    /// <summary>
    /// SerializableAttribute serves runtime serialization and plays no part in XmlSerializer
    /// output. ICMS02, ICMS15, ICMS53 and ICMS61 have no vBC or pICMS and carry quantity fields
    /// such as qBCMono and adRemICMS instead, each in its own class because their member sets
    /// differ.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("ICMS02")]
    public class ICMS02
    {
        public string orig { get; set; }
        public string CST { get; set; }
        public string qBCMono { get; set; }
        public string adRemICMS { get; set; }
        public string vICMSMono { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("ICMS15")]
    public class ICMS15
    {
        public string orig { get; set; }
        public string CST { get; set; }
        public string qBCMono { get; set; }
        public string adRemICMS { get; set; }
        public string vICMSMono { get; set; }
        /// <summary>
        /// ICMS15 keeps the first five members of ICMS02 in the same order, then adds the retained
        /// trio and the reduction pair.
        /// </summary>
        public string qBCMonoReten { get; set; }
        public string adRemICMSReten { get; set; }
        public string vICMSMonoReten { get; set; }
        public string pRedAdRem { get; set; }
        public string motRedAdRem { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("ICMS53")]
    public class ICMS53
    {
        public string orig { get; set; }
        public string CST { get; set; }
        public string qBCMono { get; set; }
        public string adRemICMS { get; set; }
        /// <summary>
        /// vICMSMono is declared after the deferral members, so it is written last, unlike ICMS02
        /// where it directly follows adRemICMS.
        /// </summary>
        public string vICMSMonoOp { get; set; }
        public string pDif { get; set; }
        public string vICMSMonoDif { get; set; }
        public string vICMSMono { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("ICMS61")]
    public class ICMS61
    {
        public string orig { get; set; }
        public string CST { get; set; }
        /// <summary>
        /// All three values carry the Ret suffix, so this group cannot be filled through ICMS02
        /// without changing the element names.
        /// </summary>
        public string qBCMonoRet { get; set; }
        public string adRemICMSRet { get; set; }
        public string vICMSMonoRet { get; set; }
    }

    /// <summary>
    /// ICMS70, also used for ICMS10 (the same fields less the base reduction).
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("ICMS70")]
    public class ICMS70
    {
        public string orig { get; set; }
        public string CST { get; set; }
        /// <summary>
        /// For ICMS10 the caller leaves pRedBC null so the serializer drops it; every other member
        /// keeps its position.
        /// </summary>
        public string modBC { get; set; }
        public string pRedBC { get; set; }
        public string vBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
        public string vBCFCP { get; set; }
        public string pFCP { get; set; }
        public string vFCP { get; set; }
        public string modBCST { get; set; }
        public string pMVAST { get; set; }
        public string pRedBCST { get; set; }
        public string vBCST { get; set; }
        public string pICMSST { get; set; }
        public string vICMSST { get; set; }
        public string vBCFCPST { get; set; }
        public string pFCPST { get; set; }
        public string vFCPST { get; set; }
        public string vICMSDeson { get; set; }
        public string motDesICMS { get; set; }
        public string indDeduzDeson { get; set; }
        /// <summary>
        /// vICMSSTDeson and motDesICMSST do not exist in the shared Icms class, so this class is
        /// needed to write them.
        /// </summary>
        public string vICMSSTDeson { get; set; }
        public string motDesICMSST { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("ICMS90")]
    public class ICMS90
    {
        public string orig { get; set; }
        public string CST { get; set; }
        /// <summary>
        /// Unlike ICMS70, vBC precedes pRedBC here, and the deferral members vICMSOp, pDif and
        /// vICMSDif sit between pICMS and vICMS; filling this group through ICMS70 would write the
        /// elements in a different order.
        /// </summary>
        public string modBC { get; set; }
        public string vBC { get; set; }
        public string pRedBC { get; set; }
        public string cBenefRBC { get; set; }
        public string pICMS { get; set; }
        public string vICMSOp { get; set; }
        public string pDif { get; set; }
        public string vICMSDif { get; set; }
        public string vICMS { get; set; }
        public string vBCFCP { get; set; }
        public string pFCP { get; set; }
        public string vFCP { get; set; }
        public string pFCPDif { get; set; }
        public string vFCPDif { get; set; }
        public string vFCPEfet { get; set; }
        public string modBCST { get; set; }
        public string pMVAST { get; set; }
        public string pRedBCST { get; set; }
        public string vBCST { get; set; }
        public string pICMSST { get; set; }
        public string vICMSST { get; set; }
        public string vBCFCPST { get; set; }
        public string pFCPST { get; set; }
        public string vFCPST { get; set; }
        public string vICMSDeson { get; set; }
        public string motDesICMS { get; set; }
        public string indDeduzDeson { get; set; }
        public string vICMSSTDeson { get; set; }
        public string motDesICMSST { get; set; }
    }

    /// <summary>
    /// Simples Nacional groups (ICMSSN101 to ICMSSN900); the factory renames the element after the
    /// CSOSN. Members follow the layout order of those groups.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("ICMSSN")]
    public class ICMSSN
    {
        public string orig { get; set; }
        /// <summary>
        /// CSOSN replaces CST, and the credit pair pCredSN and vCredICMSSN is declared last, after
        /// the effective block.
        /// </summary>
        public string CSOSN { get; set; }
        public string modBC { get; set; }
        public string vBC { get; set; }
        public string pRedBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
        public string modBCST { get; set; }
        public string pMVAST { get; set; }
        public string pRedBCST { get; set; }
        public string vBCST { get; set; }
        public string pICMSST { get; set; }
        public string vICMSST { get; set; }
        public string vBCFCPST { get; set; }
        public string pFCPST { get; set; }
        public string vFCPST { get; set; }
        public string vBCSTRet { get; set; }
        public string pST { get; set; }

        /// <summary>
        /// Only this member is renamed; the other members of ICMSSN already carry their element
        /// names.
        /// </summary>
        [XmlElement("vICMSSubstituto")]
        public string ValorIcmsSubstituto { get; set; }

        public string vICMSSTRet { get; set; }
        public string vBCFCPSTRet { get; set; }
        public string pFCPSTRet { get; set; }
        public string vFCPSTRet { get; set; }
        public string pRedBCEfet { get; set; }
        public string vBCEfet { get; set; }
        public string pICMSEfet { get; set; }
        public string vICMSEfet { get; set; }
        public string pCredSN { get; set; }
        public string vCredICMSSN { get; set; }
    }

    /// <summary>
    /// ICMS shared between the origin and destination states (ICMSPart).
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("ICMSPart")]
    public class ICMSPart
    {
        public string orig { get; set; }
        public string CST { get; set; }
        public string modBC { get; set; }
        public string vBC { get; set; }
        public string pRedBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
        public string modBCST { get; set; }
        public string pMVAST { get; set; }
        public string pRedBCST { get; set; }
        public string vBCST { get; set; }
        public string pICMSST { get; set; }
        public string vICMSST { get; set; }
        public string vBCFCPST { get; set; }
        public string pFCPST { get; set; }
        public string vFCPST { get; set; }
        /// <summary>
        /// pBCOp and UFST sit between the ST block and the desoneration trio, so an element from
        /// either neighbour block cannot be written between them.
        /// </summary>
        public string pBCOp { get; set; }
        public string UFST { get; set; }
        public string vICMSDeson { get; set; }
        public string motDesICMS { get; set; }
        public string indDeduzDeson { get; set; }
    }

    /// <summary>
    /// ICMS retained earlier by substitution, repeated for the destination state (ICMSST).
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("ICMSST")]
    public class IcmsSt
    {
        /// <summary>
        /// Origem is written as orig; the attributes in this class map descriptive names back to
        /// the element names, so the XML uses the abbreviated names throughout.
        /// </summary>
        [XmlElement("orig")]
        public string Origem { get; set; }

        public string CST { get; set; }
        public string vBCSTRet { get; set; }

        [XmlElement("pST")]
        public string AliquotaConsumidorFinal { get; set; }

        [XmlElement("vICMSSubstituto")]
        public string ValorIcmsSubstituto { get; set; }

        public string vICMSSTRet { get; set; }

        [XmlElement("vBCFCPSTRet")]
        public string ValorBaseCalculoFCPSTRetido { get; set; }

        [XmlElement("pFCPSTRet")]
        public string PercentualFCPSTRetido { get; set; }

        [XmlElement("vFCPSTRet")]
        public string ValorFCPSTRetido { get; set; }

        /// <summary>
        /// vBCSTDest and vICMSSTDest come between the retained FCP block and the effective block,
        /// with no attribute because their names already match the elements.
        /// </summary>
        public string vBCSTDest { get; set; }
        public string vICMSSTDest { get; set; }

        [XmlElement("pRedBCEfet")]
        public string PercentualReducaoBaseCalculoEfetivo { get; set; }

        [XmlElement("vBCEfet")]
        public string ValorBaseCalculoEfetivo { get; set; }

        [XmlElement("pICMSEfet")]
        public string AliquotaIcmsEfetivo { get; set; }

        [XmlElement("vICMSEfet")]
        public string ValorIcmsEfetivo { get; set; }
    }

    /// <summary>
    /// ICMS shared with the destination state on interstate sales to final consumers.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("ICMSUFDest")]
    public class ICMSUFDest
    {
        /// <summary>
        /// Has neither orig nor CST, so unlike the other ICMS groups nothing in it names a regime;
        /// the serializer treats all nine members alike and drops any left null.
        /// </summary>
        public string vBCUFDest { get; set; }
        public string vBCFCPUFDest { get; set; }
        public string pFCPUFDest { get; set; }
        public string pICMSUFDest { get; set; }
        public string pICMSInter { get; set; }
        public string pICMSInterPart { get; set; }
        public string vFCPUFDest { get; set; }
        public string vICMSUFDest { get; set; }
        public string vICMSUFRemet { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("ISSQN")]
    public class ISSQN
    {
        /// <summary>
        /// Carries the XML type name ISSQN, as does IssqnCfe in the same namespace, so one
        /// XmlSerializer cannot map both; this class also has vBC and vISSQN, which IssqnCfe lacks.
        /// </summary>
        public string vBC { get; set; }
        public string vAliq { get; set; }
        public string vISSQN { get; set; }
        public string cMunFG { get; set; }
        public string cListServ { get; set; }
        public string vDeducao { get; set; }
        public string vOutro { get; set; }
        public string vDescIncond { get; set; }
        public string vDescCond { get; set; }
        public string vISSRet { get; set; }
        public string indISS { get; set; }
        public string cServico { get; set; }
        public string cMun { get; set; }
        public string cPais { get; set; }
        public string nProcesso { get; set; }
        public string indIncentivo { get; set; }
    }

    /// <summary>
    /// Selective tax of an item (IS).
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("IS")]
    public class IS
    {
        /// <summary>
        /// pIS and pISEspec are separate members, so a caller filling one must leave the other null
        /// to keep it out of the output.
        /// </summary>
        public string CSTIS { get; set; }
        public string cClassTribIS { get; set; }
        public string vBCIS { get; set; }
        public string pIS { get; set; }
        public string pISEspec { get; set; }
        public string uTrib { get; set; }
        public string qTrib { get; set; }
        public string vIS { get; set; }
    }
}
