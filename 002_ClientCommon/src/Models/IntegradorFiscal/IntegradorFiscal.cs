/*
 * Root XML request object holding an Identificador and a Componente. The constructor creates both,
 * so a new instance already has the Componente, Metodo and Parametros chain ready to fill.
 */
using System;
using System.Xml.Serialization;

namespace Client.Common.Models.IntegradorFiscal
{
    [Serializable]
    [XmlType("Integrador")]
    public class IntegradorFiscal
    {
        [XmlElement("Componente")]
        public ComponenteIntegrador Componente { get; set; }

        [XmlElement("Identificador")]
        public IdentificadorIntegrador Identificador { get; set; }

        public IntegradorFiscal()
        {
            this.Identificador = new IdentificadorIntegrador();
            this.Componente = new ComponenteIntegrador();
        }
    }
}
