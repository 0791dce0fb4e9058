/*
 * Contingency parameters reply; its nullable flags keep an unknown value distinct from false, and
 * erro is free text.
 */
namespace Client.Common.External.Model
{
    public class RetornoParametrosContingencia
    {
        public string erro { get; set; }
        public bool? exigeIndentificacaoDestinatario { get; set; }
        public string serieContingenciaPermitida { get; set; }
        public bool? ufUtilizaSerieContingencia { get; set; }
    }
}
