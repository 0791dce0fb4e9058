/*
 * Maps the infInut root for XmlSerializer. Id is written as an attribute and the remaining members
 * as string elements in declaration order.
 */
using MidaZa.Domain.Models;
using System.Xml.Serialization;

namespace XmlFactory.Models.Inutilizacao
{
    [XmlRoot(ElementName = "infInut")]
    public class InfInut
    {
        /// <summary>
        /// Presets mod to CommonConsts.ModeloNFCe and xServ to INUTILIZAR. Both have ordinary
        /// setters, so a caller can overwrite them after construction.
        /// </summary>
        public InfInut()
        {
            this.Mod = CommonConsts.ModeloNFCe;
            this.XServ = "INUTILIZAR";
        }

        private string _chave;

        [XmlAttribute(AttributeName = "Id")]
        public string Chave
        {
            // Prepends ID to the stored key, so a key set as 123 is written as Id="ID123". A null
            // key gives just "ID", and the setter expects the key without the prefix.
            get
            {
                return "ID" + this._chave;
            }
            set
            {
                this._chave = value;
            }
        }
        [XmlElement(ElementName = "tpAmb")]
        public string TpAmb { get; set; }
        [XmlElement(ElementName = "xServ")]
        public string XServ { get; set; }
        [XmlElement(ElementName = "cUF")]
        public string CUf { get; set; }
        [XmlElement(ElementName = "ano")]
        public string Ano { get; set; }
        [XmlElement(ElementName = "CNPJ")]
        public string Cnpj { get; set; }
        [XmlElement(ElementName = "mod")]
        public string Mod { get; set; }
        [XmlElement(ElementName = "serie")]
        public string Serie { get; set; }
        [XmlElement(ElementName = "nNFIni")]
        public string NNfIni { get; set; }
        [XmlElement(ElementName = "nNFFin")]
        public string NNfFin { get; set; }
        [XmlElement(ElementName = "xJust")]
        public string XJust { get; set; }
    }
}
