/*
 * Maps detExport for XmlSerializer: a string nDraw plus a nested exportInd group, each omitted
 * when null.
 */
using System;
using System.Xml.Serialization;

namespace XmlFactory.Models.Autorizacao
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("detExport")]
    public class DetalheExportacao
    {

        [XmlElement("nDraw")]
        public string nDraw { get; set; }

        [XmlElement("exportInd")]
        public exportInd exportInd { get; set; }
    }

}
