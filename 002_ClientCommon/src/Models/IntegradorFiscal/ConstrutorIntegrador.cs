/*
 * Construtor XML element holding one Parametros child. The child is created up front, so a new
 * instance serializes with an empty Parametros element.
 */
using System;
using System.Xml.Serialization;

namespace Client.Common.Models.IntegradorFiscal
{
    [Serializable]
    [XmlType("Construtor")]
    public class ConstrutorIntegrador
    {
        public ConstrutorIntegrador()
        {
            this.Parametros = new ParametrosIntegrador();
        }

        [XmlElement("Parametros")]
        public ParametrosIntegrador Parametros { get; set; }
    }
}
