/*
 * Maps a reduced dest group of CNPJ, CPF and xNome. It has no Serializable attribute, which
 * XmlSerializer does not need.
 */
using System.Xml.Serialization;

namespace XmlFactory.Models.Autorizacao
{
    [System.Xml.Serialization.XmlTypeAttribute("dest")]
    public class DestCfe
    {
        [XmlElement("CNPJ")]
        public string Cnpj { get; set; }

        [XmlElement("CPF")]
        public string Cpf { get; set; }

        [XmlElement("xNome")]
        public string Nome { get; set; }
    }

}
