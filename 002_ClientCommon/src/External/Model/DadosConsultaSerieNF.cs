/*
 * Property bag wrapping one serieNF string; it is the element type of
 * DadosConsultaCanceladaInutilizada.serieNfs.
 */
namespace Client.Common.External.Model
{
    public class DadosConsultaSerieNF
    {
        public string serieNF { get; set; }
    }

}
