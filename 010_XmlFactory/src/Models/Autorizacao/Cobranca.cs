/*
 * Maps the cobr group: optional pag and fat children plus a dup list. XmlSerializer writes the
 * list as repeated dup elements with no wrapper element.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XmlFactory.Models.Autorizacao
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("cobr")]
    public class Cobranca
    {
        [XmlElement("pag")]
        public Pag Pagamento { get; set; }

        [XmlElement("fat")]
        public Fat Fatura { get; set; }

        [XmlElement("dup")]
        public List<Dup> Duplicata { get; set; }

    }

}
