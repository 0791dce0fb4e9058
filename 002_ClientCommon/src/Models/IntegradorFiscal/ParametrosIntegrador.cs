/*
 * Parametros wrapper whose list starts empty. Each item is written as a repeated Parametro element
 * directly under Parametros, with no extra list element.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Client.Common.Models.IntegradorFiscal
{
    [Serializable]
    [XmlType("Parametros")]
    public class ParametrosIntegrador
    {
        public ParametrosIntegrador()
        {
            this.Parametros = new List<ParametroIntegrador>();
        }

        [XmlElement("Parametro")]
        public List<ParametroIntegrador> Parametros { get; set; }
    }
}
