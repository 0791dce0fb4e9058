/*
 * Describes the delivery and pickup places as XmlSerializer classes with the same tags in the same
 * order, from CNPJ/CPF and the name, through the address lines, to phone, email and IE. Null
 * string members are omitted, so the caller decides which lines appear.
 */
using System.Xml.Serialization;

namespace XmlFactory.Models.Autorizacao
{
    /// <summary>
    /// Delivery place; the CF-e fills only the address lines, in the same order.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("entrega")]
    public class Entrega
    {
        /// <summary>
        /// CNPJ and CPF are separate members, and both are written if both are set; the class does
        /// not choose between them.
        /// </summary>
        [XmlElement("CNPJ")]
        public string Cnpj { get; set; }

        [XmlElement("CPF")]
        public string Cpf { get; set; }

        [XmlElement("xNome")]
        public string Nome { get; set; }

        [XmlElement("xLgr")]
        public string Logradouro { get; set; }

        [XmlElement("nro")]
        public string Numero { get; set; }

        [XmlElement("xCpl")]
        public string Complemento { get; set; }

        [XmlElement("xBairro")]
        public string Bairro { get; set; }

        /// <summary>
        /// cMun is text here, so an unset value is omitted. In Retirada the same tag is an int and
        /// is always written.
        /// </summary>
        [XmlElement("cMun")]
        public string CodigoMunicipio { get; set; }

        [XmlElement("xMun")]
        public string Municipio { get; set; }

        [XmlElement("UF")]
        public string Uf { get; set; }

        [XmlElement("CEP")]
        public string Cep { get; set; }

        [XmlElement("cPais")]
        public string CodigoPais { get; set; }

        [XmlElement("xPais")]
        public string Pais { get; set; }

        [XmlElement("fone")]
        public string Fone { get; set; }

        [XmlElement("email")]
        public string Email { get; set; }

        [XmlElement("IE")]
        public string IE { get; set; }
    }

    /// <summary>
    /// Pickup place, same layout as the delivery place.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("retirada")]
    public class Retirada
    {
        /// <summary>
        /// Mirrors Entrega member for member, so keeping the two outputs identical needs the same
        /// change in both classes.
        /// </summary>
        [XmlElement("CNPJ")]
        public string Cnpj { get; set; }

        [XmlElement("CPF")]
        public string Cpf { get; set; }

        [XmlElement("xNome")]
        public string Nome { get; set; }

        [XmlElement("xLgr")]
        public string Logradouro { get; set; }

        [XmlElement("nro")]
        public string Numero { get; set; }

        [XmlElement("xCpl")]
        public string Complemento { get; set; }

        [XmlElement("xBairro")]
        public string Bairro { get; set; }

        /// <summary>
        /// As an int, cMun is always written, as 0 when not set, and it cannot carry leading zeros.
        /// </summary>
        [XmlElement("cMun")]
        public int CodigoMunicipio { get; set; }

        [XmlElement("xMun")]
        public string Municipio { get; set; }

        [XmlElement("UF")]
        public string Uf { get; set; }

        [XmlElement("CEP")]
        public string Cep { get; set; }

        [XmlElement("cPais")]
        public string CodigoPais { get; set; }

        [XmlElement("xPais")]
        public string Pais { get; set; }

        [XmlElement("fone")]
        public string Fone { get; set; }

        [XmlElement("email")]
        public string Email { get; set; }

        [XmlElement("IE")]
        public string IE { get; set; }
    }
}
