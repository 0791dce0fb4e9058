/*
 * One Parametro element made of a Nome and an object Valor, which is serialized according to its
 * runtime type.
 */
using System;
using System.Xml.Serialization;

namespace Client.Common.Models.IntegradorFiscal
{
    [Serializable]
    [XmlType("Parametro")]
    public class ParametroIntegrador
    {
        [XmlElement("Nome")]
        public string Nome { get; set; }

        [XmlElement("Valor")]
        public object Valor { get; set; }
    }
}
