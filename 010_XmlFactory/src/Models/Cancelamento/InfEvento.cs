/*
 * Maps the infEvento root for XmlSerializer: identifying strings, the event sequence and a nested
 * DetEvento, with Id written as an attribute.
 */
using System.Xml.Serialization;

namespace XmlFactory.Models.Cancelamento
{
    [XmlRoot(ElementName = "infEvento")]
    public class InfEvento
    {
        private string _id;
        [XmlAttribute(AttributeName = "Id")]
        public string Id
        {

            // Returns the stored value with an ID prefix, so setting 123 serializes as Id="ID123".
            // An unset Id still yields "ID", and a value that already starts with ID gets the
            // prefix twice, so callers must assign the bare key.
            get
            {
                return "ID" + this._id;
            }
            set
            {
                this._id = value;
            }
        }

        [XmlElement(ElementName = "cOrgao")]
        public string COrgao { get; set; }
        [XmlElement(ElementName = "tpAmb")]
        public string TpAmb { get; set; }
        [XmlElement(ElementName = "CNPJ")]
        public string CNPJ { get; set; }
        [XmlElement(ElementName = "chNFe")]
        public string ChNFe { get; set; }
        [XmlElement(ElementName = "dhEvento")]
        public string DhEvento { get; set; }
        [XmlElement(ElementName = "tpEvento")]
        public string TpEvento { get; set; }
        [XmlElement(ElementName = "nSeqEvento")]
        public string nSeqEvento { get; set; }
        [XmlElement(ElementName = "verEvento")]
        public string VerEvento { get; set; }
        [XmlElement(ElementName = "detEvento")]
        public DetEvento DetEvento { get; set; }
    }
}
