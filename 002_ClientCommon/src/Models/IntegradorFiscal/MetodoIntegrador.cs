/*
 * Metodo XML element with a Nome attribute, Parametros and an optional Construtor. The constructor
 * creates Parametros but not Construtor, so Construtor is left out of the output unless it is
 * assigned.
 */
using System;
using System.Xml.Serialization;

namespace Client.Common.Models.IntegradorFiscal
{
    [Serializable]
    [XmlType("Metodo")]
    public class MetodoIntegrador
    {
        public MetodoIntegrador()
        {
            this.Parametros = new ParametrosIntegrador();
        }

        [XmlElement("Construtor")]
        public ConstrutorIntegrador Construtor { get; set; }

        [XmlAttribute("Nome")]
        public string Nome { get; set; }

        [XmlElement("Parametros")]
        public ParametrosIntegrador Parametros { get; set; }
    }
}
