/*
 * Holds small optional groups of the note as XmlSerializer classes: the technical contact, the
 * intermediary, the export place, the process reference and the transit guide. Each is a set of
 * text members written in declaration order, with null members omitted.
 */
using System.Xml.Serialization;

namespace XmlFactory.Models.Autorizacao
{
    /// <summary>
    /// Technical contact of the issuing software; the CSRT id and hash go together.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("infRespTec")]
    public class InfRespTec
    {
        /// <summary>
        /// The property names differ from the tags, so match the layout by the XmlElement names.
        /// </summary>
        [XmlElement("CNPJ")]
        public string Cnpj { get; set; }

        [XmlElement("xContato")]
        public string Contato { get; set; }

        [XmlElement("email")]
        public string Email { get; set; }

        [XmlElement("fone")]
        public string Fone { get; set; }

        /// <summary>
        /// Each CSRT member is written only when set, so setting one without the other writes just
        /// that one.
        /// </summary>
        [XmlElement("idCSRT")]
        public string IdCsrt { get; set; }

        [XmlElement("hashCSRT")]
        public string HashCsrt { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("infIntermed")]
    public class infIntermed
    {
        public string CNPJ { get; set; }
        public string idCadIntTran { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("exporta")]
    public class exporta
    {
        public string UFSaidaPais { get; set; }
        public string xLocExporta { get; set; }
        public string xLocDespacho { get; set; }
    }

    /// <summary>
    /// Writes the process number, indProc and tpAto as text, in that order.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("procRef")]
    public class ProcRef
    {
        public string nProc { get; set; }
        public string indProc { get; set; }
        public string tpAto { get; set; }
    }

    /// <summary>
    /// Transit guide of the agribusiness group.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("guiaTransito")]
    public class GuiaTransito
    {
        [XmlElement("tpGuia")]
        public string TipoGuia { get; set; }

        [XmlElement("UFGuia")]
        public string UfGuia { get; set; }

        [XmlElement("serieGuia")]
        public string SerieGuia { get; set; }

        [XmlElement("nGuia")]
        public string NumeroGuia { get; set; }
    }
}
