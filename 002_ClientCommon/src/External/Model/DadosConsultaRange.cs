/*
 * Two property bags: DadosConsultaRange holds cnpj, produto and a listaNotas of
 * DadosConsultaRangeNota, each a numeroNF and serieNF pair.
 */
using System.Collections;
using System.Collections.Generic;

namespace Client.Common.External.Model
{
    public class DadosConsultaRange
    {
        public string cnpj { get; set; }
        public IList<DadosConsultaRangeNota> listaNotas { get; set; }

        public int produto { get; set; }
    }

    public class DadosConsultaRangeNota
    {
        public long numeroNF { get; set; }

        public string serieNF { get; set; }
    }
}
