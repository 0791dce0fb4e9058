/*
 * Describes the product part of an item and the groups that hang off it as XmlSerializer classes.
 * Prod carries codes, quantities and values in layout order, then repeating lists such as DI,
 * detExport, rastro and arma, then the product-specific choice. Nested types such as DI, Rastro,
 * Med and veicProd hold their own fields. Lists and arrays marked with XmlElement are written as
 * repeated sibling elements without a wrapper, null members vanish from the output, and amounts
 * and quantities are strings the caller formats.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XmlFactory.Models.Autorizacao
{
    /// <summary>
    /// Product of an item (prod), members in layout order; each list entry is its own element.
    /// Of veicProd, med, arma, comb and nRECOPI only one is set.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("prod")]
    public class Prod
    {
        public string cProd { get; set; }
        public string cEAN { get; set; }
        public string cBarra { get; set; }
        public string xProd { get; set; }
        public string NCM { get; set; }

        /// <summary>
        /// An array with XmlElement writes one NVE element per entry directly under prod; a null
        /// array writes nothing.
        /// </summary>
        [XmlElement("NVE")]
        public string[] NVE { get; set; }

        public string CEST { get; set; }
        public string indEscala { get; set; }
        public string CNPJFab { get; set; }
        public string cBenef { get; set; }

        /// <summary>
        /// gCred entries come after cBenef and before tpCredPresIBSZFM; each GCred is a code, rate
        /// and value triple.
        /// </summary>
        [XmlElement("gCred")]
        public List<GCred> gCred { get; set; }

        public string tpCredPresIBSZFM { get; set; }
        public string EXTIPI { get; set; }
        public string CFOP { get; set; }
        public string uCom { get; set; }
        public string qCom { get; set; }
        public string vUnCom { get; set; }
        public string vProd { get; set; }
        public string cEANTrib { get; set; }
        public string cBarraTrib { get; set; }
        public string uTrib { get; set; }
        public string qTrib { get; set; }
        public string vUnTrib { get; set; }
        public string vFrete { get; set; }
        public string vSeg { get; set; }
        public string vDesc { get; set; }
        public string vOutro { get; set; }
        /// <summary>
        /// indTot is a byte, so it is always written, as 0 when left unset.
        /// </summary>
        public byte indTot { get; set; }
        public string indBemMovelUsado { get; set; }

        /// <summary>
        /// The DI and detExport lists are written as repeated elements, in that order, before xPed.
        /// </summary>
        [XmlElement("DI")]
        public List<DI> DI { get; set; }

        [XmlElement("detExport")]
        public List<DetalheExportacao> detExport { get; set; }

        public string xPed { get; set; }
        public string nItemPed { get; set; }

        /// <summary>
        /// The property is RastroList, but each entry is written as rastro.
        /// </summary>
        [XmlElement("rastro")]
        public List<Rastro> RastroList { get; set; }

        /// <summary>
        /// veicProd, med, arma, comb and nRECOPI are each written when set; nothing here enforces
        /// that only one is.
        /// </summary>
        public veicProd veicProd { get; set; }
        public Med med { get; set; }

        [XmlElement("arma")]
        public List<Armamento> arma { get; set; }

        public Comb comb { get; set; }
        public string nRECOPI { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("gCred")]
    public class GCred
    {
        public string cCredPresumido { get; set; }
        public string pCredPresumido { get; set; }
        public string vCredPresumido { get; set; }
    }

    /// <summary>
    /// Import declaration (DI); the additions follow as adi elements.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("DI")]
    public class DI
    {
        public string nDI { get; set; }
        public string dDI { get; set; }
        public string xLocDesemb { get; set; }
        public string UFDesemb { get; set; }
        public string dDesemb { get; set; }
        public string tpViaTransp { get; set; }
        public string vAFRMM { get; set; }
        public string tpIntermedio { get; set; }
        public string CNPJ { get; set; }
        public string UFTerceiro { get; set; }
        public string cExportador { get; set; }

        /// <summary>
        /// Each Adi entry becomes its own adi element after cExportador.
        /// </summary>
        [XmlElement("adi")]
        public List<Adi> adi { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("exportInd")]
    public class exportInd
    {
        public string nRE { get; set; }
        public string chNFe { get; set; }
        public string qExport { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("rastro")]
    public class Rastro
    {
        /// <summary>
        /// nLote, qLote, the two dates and cAgreg are all text, so dates must arrive already
        /// formatted.
        /// </summary>
        public string nLote { get; set; }
        public string qLote { get; set; }
        public string dFab { get; set; }
        public string dVal { get; set; }
        public string cAgreg { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("med")]
    public class Med
    {
        [XmlElement("cProdANVISA")]
        public string CodigoProdutoANVISA { get; set; }

        [XmlElement("xMotivoIsencao")]
        public string MotivoIsencao { get; set; }

        [XmlElement("vPMC")]
        public string PrecoMaximoConsumidor { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("veicProd")]
    public class veicProd
    {
        /// <summary>
        /// Every member is text, so numeric fields such as pot or anoMod keep whatever formatting
        /// the caller gives and are omitted when null.
        /// </summary>
        public string tpOp { get; set; }
        public string chassi { get; set; }
        public string cCor { get; set; }
        public string xCor { get; set; }
        public string pot { get; set; }
        public string cilin { get; set; }
        public string pesoL { get; set; }
        public string pesoB { get; set; }
        public string nSerie { get; set; }
        public string tpComb { get; set; }
        public string nMotor { get; set; }
        public string CMT { get; set; }
        public string dist { get; set; }
        public string anoMod { get; set; }
        public string anoFab { get; set; }
        public string tpPint { get; set; }
        public string tpVeic { get; set; }
        public string espVeic { get; set; }
        public string VIN { get; set; }
        public string condVeic { get; set; }
        public string cMod { get; set; }
        public string cCorDENATRAN { get; set; }
        public string lota { get; set; }
        public string tpRest { get; set; }
    }

    /// <summary>
    /// Pump readings of a fuel item (encerrante).
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("encerrante")]
    public class Encerrante
    {
        /// <summary>
        /// Three identifiers come first, then the vEncIni and vEncFin readings, all as text.
        /// </summary>
        public string nBico { get; set; }
        public string nBomba { get; set; }
        public string nTanque { get; set; }
        public string vEncIni { get; set; }
        public string vEncFin { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("origComb")]
    public class origComb
    {
        /// <summary>
        /// indImport, cUFOrig and pOrig, all optional text.
        /// </summary>
        public string indImport { get; set; }
        public string cUFOrig { get; set; }
        public string pOrig { get; set; }
    }

    /// <summary>
    /// Item of another document this item refers to.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("DFeReferenciado")]
    public class DFeReferenciado
    {
        /// <summary>
        /// chaveAcesso plus the item number within that document.
        /// </summary>
        public string chaveAcesso { get; set; }
        public string nItem { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("impostoDevol")]
    public class ImpostoDevol
    {
        /// <summary>
        /// pDevol comes first, then an IPI element that holds only vIPIDevol.
        /// </summary>
        public string pDevol { get; set; }
        public IpiImpostoDevol IPI { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("IPI")]
    public class IpiImpostoDevol
    {
        public string vIPIDevol { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("infAdProd")]
    public class InfAdicProd
    {
        /// <summary>
        /// The text goes in a child element also named infAdProd.
        /// </summary>
        [XmlElement("infAdProd")]
        public string InfAdProd { get; set; }
    }
}
