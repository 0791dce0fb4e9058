/*
 * Maps one adi element for XmlSerializer. Its five string values are written exactly as set, and a
 * property left null is omitted from the output rather than written empty.
 */
using System;
using System.Xml.Serialization;

namespace XmlFactory.Models.Autorizacao
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("adi")]
    public class Adi
    {

        [XmlElement("nAdicao")]
        public string NumeroAdicao { get; set; }

        [XmlElement("nSeqAdic")]
        public string NumeroSequenciaAdicao { get; set; }

        [XmlElement("cFabricante")]
        public string CodigoFabricante { get; set; }

        [XmlElement("vDescDI")]
        public string ValorDescontoDeclaracaoImportacao { get; set; }

        [XmlElement("nDraw")]
        public string NumeroDrawback { get; set; }
    }

}
