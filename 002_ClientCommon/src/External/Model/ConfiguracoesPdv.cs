/*
 * Property bag of settings whose nullable flags and TipoIntegracao can stay null when absent,
 * while Utiliza is a plain bool that defaults to false.
 */
using System.Collections.Generic;

namespace Client.Common.External.Model
{
    public class ConfiguracoesPdv
    {
        public bool? Agendar_Cancelamento_M0020 { get; set; }
        public bool? CheckValidHost { get; set; }
        public IEnumerable<FabricantesAutorizados> Fabricantes_AutorizadosList { get; set; }
        public bool? Permite_Salvar_XML_Danfe { get; set; }
        public int? TipoIntegracao { get; set; }
        public bool Utiliza { get; set; }
    }
}
