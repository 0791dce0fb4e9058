/*
 * Plain property bag for one entry of a ChavesDestinacao list; it holds no logic, so every value
 * is whatever the producer set.
 */
using System;

namespace Client.Common.External.Model
{
    public class ChavesDestinacao
    {
        public string chNFe { get; set; }
        public string CNPJ { get; set; }
        public string CPF { get; set; }
        /// <summary>
        /// Nullable, like dhEmi, tpNF and vNF, so an entry may omit them, while Tipo and nSeqEvento
        /// are zero when unset.
        /// </summary>
        public short? cSitNFe { get; set; }
        public DateTime? dhEmi { get; set; }
        public DateTime? dhEvento { get; set; }
        public DateTime? dhRecbto { get; set; }
        public string digVal { get; set; }
        public string IE { get; set; }
        public string nProt { get; set; }
        public int nSeqEvento { get; set; }
        /// <summary>
        /// Stored as a string, unlike the int NSU on CabecalhoChavesDestinacao.
        /// </summary>
        public string NSU { get; set; }
        public short Tipo { get; set; }
        public string tpEvento { get; set; }
        public short? tpNF { get; set; }
        public double? vNF { get; set; }
        public string xEvento { get; set; }
        public string XML_Autorizacao { get; set; }
        public string xNome { get; set; }
    }
}
