/*
 * IntegradorResposta XML element carrying a Codigo and a Valor, both read as plain strings.
 */
using System;
using System.Xml.Serialization;

namespace Client.Common.Models.IntegradorFiscal
{
    [Serializable]
    [XmlType("IntegradorResposta")]
    public class IntegradorRespostaVFPe
    {
        [XmlElement("Codigo")]
        public string Codigo { get; set; }

        [XmlElement("Valor")]
        public string Valor { get; set; }
    }
}
