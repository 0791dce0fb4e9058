/*
 * Property bag with canceladas and inutilizadas flags, cnpj, produto and a serieNfs list of
 * DadosConsultaSerieNF entries.
 */
using System.Collections.Generic;

namespace Client.Common.External.Model
{
    public class DadosConsultaCanceladaInutilizada
    {
        public bool canceladas { get; set; }
        public string cnpj { get; set; }
        public bool inutilizadas { get; set; }
        public int produto { get; set; }
        public IList<DadosConsultaSerieNF> serieNfs { get; set; }
    }
}
