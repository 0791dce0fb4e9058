/*
 * Componente XML element with a Nome attribute and a Metodo child. The constructor creates Metodo,
 * so the element is written even when it is empty.
 */
using System;
using System.Xml.Serialization;

namespace Client.Common.Models.IntegradorFiscal
{
    [Serializable]
    [XmlType("Componente")]
    public class ComponenteIntegrador
    {
        public ComponenteIntegrador()
        {
            this.Metodo = new MetodoIntegrador();
        }

        [XmlElement("Metodo")]
        public MetodoIntegrador Metodo { get; set; }

        [XmlAttribute("Nome")]
        public string Nome { get; set; }
    }
}
