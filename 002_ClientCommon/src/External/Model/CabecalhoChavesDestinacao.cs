/*
 * Plain property bag grouping a sequence of ChavesDestinacao entries with header fields such as
 * IndCont and xMotivo.
 */
using System.Collections.Generic;

namespace Client.Common.External.Model
{
    public class CabecalhoChavesDestinacao
    {
        public IEnumerable<ChavesDestinacao> ChavesDestinacaoList { get; set; }
        public string IndCont { get; set; }
        /// <summary>
        /// Held as int here, while each ChavesDestinacao entry keeps its NSU as a string.
        /// </summary>
        public int NSU { get; set; }
        public string Retorno_Compactado { get; set; }
        public string xMotivo { get; set; }
    }
}
