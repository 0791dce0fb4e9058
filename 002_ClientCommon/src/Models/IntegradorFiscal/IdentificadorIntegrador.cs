/*
 * Identificador XML element with one Valor child, which is omitted when Valor is null.
 */
using System;
using System.Xml.Serialization;

namespace Client.Common.Models.IntegradorFiscal
{
    [Serializable]
    [XmlType("Identificador")]
    public class IdentificadorIntegrador
    {
        [XmlElement("Valor")]
        public string Valor { get; set; }   
    }
}
