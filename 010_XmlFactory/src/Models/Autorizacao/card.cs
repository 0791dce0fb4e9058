/*
 * Maps the card payment group: seven string elements from tpIntegra to vTroco, serialized in
 * declaration order and skipped when null.
 */
using System;
using System.Xml.Serialization;

namespace XmlFactory.Models.Autorizacao
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("card")]
    public class Card
    {

        /// <summary>
        /// Property names differ from element names, and the XmlElement attribute decides what is
        /// written; for example, Bandeira is written as tBand.
        /// </summary>
        [XmlElement("tpIntegra")]
        public string TipoIntegra { get; set; }
        [XmlElement("CNPJ")]
        public string Cnpj { get; set; }
        [XmlElement("tBand")]
        public string Bandeira { get; set; }

        [XmlElement("cAut")]
        public string CodigoAutenticacao { get; set; }
        [XmlElement("CNPJReceb")]
        public string CnpjRecebedor { get; set; }

        [XmlElement("idTermPag")]
        public string IdTermPag { get; set; }

        [XmlElement("vTroco")]
        public string ValorTroco { get; set; }

    }
}
