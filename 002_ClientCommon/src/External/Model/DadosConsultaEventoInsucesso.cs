/*
 * Property bag with CodStatus and DescrStatus strings, a Protocolo, an IndicaErro flag, DataEvento
 * as a string, and XmlDistribuicao and XmlRetorno payloads; an unset Sequencia is 0.
 */
namespace Client.Common.External.Model
{
    public class DadosConsultaEventoInsucesso
    {
        public string CodStatus { get; set; }
        public string DataEvento { get; set; }
        public string DescrStatus { get; set; }
        public bool IndicaErro { get; set; }
        public string Protocolo { get; set; }
        /// <summary>
        /// Primeira sequência válida = 3
        /// regra inserida na atualização 300
        /// </summary>
        public int Sequencia { get; set; }
        public string XmlDistribuicao { get; set; }
        public string XmlRetorno { get; set; }
    }
}
