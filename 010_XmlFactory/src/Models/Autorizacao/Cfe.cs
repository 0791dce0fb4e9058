/*
 * Plain data classes that XmlSerializer turns into the parts of a CF-e sent to the SAT:
 * identification, issuer, product, item ICMS, ISSQN, totals and means of payment. They hold no
 * logic and share no state; a caller fills the properties and hands an object to the serializer,
 * which writes each one as an element in declaration order. Every value is a string written
 * verbatim, so number format, such as the decimal separator and the number of places, is the
 * caller's job. A property left null is omitted, which is how optional elements are left out.
 */
using System.Xml.Serialization;

namespace XmlFactory.Models.Autorizacao
{
    /// <summary>
    /// CF-e identification as the point of sale sends it to the SAT.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute("ide")]
    public class IdeCfe
    {
        /// <summary>
        /// XmlElement fixes the element name apart from the property name, so renaming the C#
        /// property leaves the XML unchanged.
        /// </summary>
        [XmlElement("CNPJ")]
        public string Cnpj { get; set; }

        [XmlElement("signAC")]
        public string SignAC { get; set; }

        [XmlElement("numeroCaixa")]
        public string NumeroCaixa { get; set; }
    }

    /// <summary>
    /// Shares the XML type name emit with the emit class in the same namespace, so both cannot be
    /// reachable from one XmlSerializer; the serializer throws when it builds a mapping that holds
    /// both.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute("emit")]
    public class EmitCfe
    {
        [XmlElement("CNPJ")]
        public string Cnpj { get; set; }

        [XmlElement("IE")]
        public string IE { get; set; }

        [XmlElement("IM")]
        public string IM { get; set; }

        [XmlElement("indRatISSQN")]
        public string IndicadorRateioIssqn { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute("prod")]
    public class ProdCfe
    {
        [XmlElement("cProd")]
        public string CodigoProduto { get; set; }

        [XmlElement("cEAN")]
        public string EAN { get; set; }

        [XmlElement("xProd")]
        public string Produto { get; set; }

        /// <summary>
        /// Without XmlElement these three are written under the property name as spelled, so
        /// renaming them changes the XML.
        /// </summary>
        public string NCM { get; set; }
        public string CEST { get; set; }
        public string CFOP { get; set; }

        [XmlElement("uCom")]
        public string UnidadeComercial { get; set; }

        [XmlElement("qCom")]
        public string QuantidadeComercial { get; set; }

        [XmlElement("vUnCom")]
        public string ValorUnidadeComercial { get; set; }

        [XmlElement("indRegra")]
        public string IndicadorRegra { get; set; }

        [XmlElement("vDesc")]
        public string ValorDesconto { get; set; }

        [XmlElement("vOutro")]
        public string ValorOutro { get; set; }
    }

    /// <summary>
    /// ICMS of a CF-e item in the normal regime; the factory names it ICMS00 or ICMS40.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute("ICMS00")]
    public class IcmsCfe
    {
        public string Orig { get; set; }
        public string CST { get; set; }

        [XmlElement("pICMS")]
        public string PercentualIcms { get; set; }
    }

    /// <summary>
    /// ICMS of a CF-e item in the Simples Nacional; the factory names it after the CSOSN.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute("ICMSSN102")]
    public class IcmsSnCfe
    {
        public string Orig { get; set; }
        /// <summary>
        /// CSOSN takes the place of CST; otherwise the members and their order match IcmsCfe.
        /// </summary>
        public string CSOSN { get; set; }

        [XmlElement("pICMS")]
        public string PercentualIcms { get; set; }
    }

    /// <summary>
    /// Carries the XML type name ISSQN, as does the ISSQN class, and so falls under the same rule
    /// as EmitCfe and emit.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute("ISSQN")]
    public class IssqnCfe
    {
        [XmlElement("vDeducISSQN")]
        public string ValorDeducISSQN { get; set; }

        [XmlElement("vAliq")]
        public string ValorAliq { get; set; }

        [XmlElement("cMunFG")]
        public string MunFG { get; set; }

        [XmlElement("cListServ")]
        public string ListServ { get; set; }

        [XmlElement("cServTribMun")]
        public string ServTribMun { get; set; }

        [XmlElement("cNatOp")]
        public string NatOp { get; set; }

        [XmlElement("indIncFisc")]
        public string IndIncFisc { get; set; }
    }

    /// <summary>
    /// Totals of a cancellation CF-e, sent empty.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute("total")]
    public class TotalCfe
    {
    }

    /// <summary>
    /// One means of payment (MP) of the CF-e.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute("MP")]
    public class MeioPagamento
    {
        [XmlElement("cMP")]
        public string CodigoMP { get; set; }

        [XmlElement("vMP")]
        public string ValorMP { get; set; }

        [XmlElement("cAdmC")]
        public string CodigoAdmC { get; set; }

        [XmlElement("cAut")]
        public string CodigoAut { get; set; }
    }
}
