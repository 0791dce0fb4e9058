/*
 * Return object for the Integrador XML. Identificador, IntegradorResposta and Resposta map to
 * named elements, while cStat, IdReferenciaClient, RetornoPadrao and xMotivo have no attributes
 * and serialize under their property names. The constructor creates only Identificador, so the
 * others stay null until deserialization or assignment.
 */
using System;
using System.Xml.Serialization;
using MidaZa.Domain.Models;

namespace Client.Common.Models.IntegradorFiscal
{
    [Serializable]
    [XmlType("Integrador")]
    public class RetornoVFPe
    {
        public string cStat { get; set; }

        [XmlElement("Identificador")]
        public IdentificadorIntegrador Identificador { get; set; }

        public int IdReferenciaClient { get; set; }

        [XmlElement("IntegradorResposta")]
        public IntegradorRespostaVFPe IntegradorResposta { get; set; }

        [XmlElement("Resposta")]
        public RespostaVFPe Resposta { get; set; }

        public RetornoPadrao RetornoPadrao { get; set; }

        public string xMotivo { get; set; }

        public RetornoVFPe()
        {
            this.Identificador = new IdentificadorIntegrador();
           
        }
    }
}
