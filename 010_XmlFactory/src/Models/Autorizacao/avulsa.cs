/*
 * Maps the avulsa group for XmlSerializer as eleven string elements, written in declaration order.
 * Dates and amounts such as dEmi, dPag and vDAR are plain strings, so whoever fills the object
 * fixes their format. Null members are omitted.
 */
using System;
using System.Xml.Serialization;

namespace XmlFactory.Models.Autorizacao
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("avulsa")]
    public class avulsa
    {
        [XmlElement("CNPJ")]
        public string Cnpj { get; set; }

        [XmlElement("xOrgao")]
        public string OrgaoEmitente { get; set; }

        [XmlElement("matr")]
        public string Matricula { get; set; }

        [XmlElement("xAgente")]
        public string Agente { get; set; }

        [XmlElement("fone")]
        public string Fone { get; set; }

        [XmlElement("UF")]
        public string Uf { get; set; }

        [XmlElement("nDAR")]
        public string NumeroDocumentoArreecadacaoReceita { get; set; }

        [XmlElement("dEmi")]
        public string DataEmissao { get; set; }

        [XmlElement("vDAR")]
        public string ValorDocumentoArreecadacaoReceita { get; set; }

        [XmlElement("repEmi")]
        public string ReparticaoFiscalEmitente { get; set; }

        [XmlElement("dPag")]
        public string DataPagamento { get; set; }
    }
}
