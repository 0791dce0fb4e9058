/*
 * Maps the detEvento payload of an event for XmlSerializer. Every member is a string written as a
 * child element, except Versao, which becomes the versao attribute on detEvento itself. Any member
 * left null is omitted, so one class can carry the fields of different event types.
 */
using System.Xml.Serialization;

namespace XmlFactory.Models.Cancelamento
{
    public class DetEvento
    {
        [XmlElement(ElementName = "descEvento")]
        public string DescEvento { get; set; }
        [XmlElement(ElementName = "cOrgaoAutor")]
        public string COrgaoAutor { get; set; }
        [XmlElement(ElementName = "tpAutor")]
        public string TpAutor { get; set; }
        [XmlElement(ElementName = "verAplic")]
        public string VerAplic { get; set; }
        [XmlElement(ElementName = "nProt")]
        public string NProt { get; set; }
        [XmlElement(ElementName = "xJust")]
        public string XJust { get; set; }
        [XmlElement(ElementName = "chNFeRef")]
        public string ChNFeRef { get; set; }
        [XmlAttribute(AttributeName = "versao")]
        public string Versao { get; set; }
    }
}
