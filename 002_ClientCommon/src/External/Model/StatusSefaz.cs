namespace Client.Common.External.Model
{
    /// <summary>
    /// Authority service status, with its indicators kept as strings.
    /// </summary>
    public class StatusSefaz
    {
        /// <summary>
        /// EEEEE
        /// Código dos status de atendimento
        /// </summary>
        public string cStat { get; set; }
        public string Data_Ultima_Consulta { get; set; }
        /// <summary>
        /// LLLL
        /// EEEEE:cStat Código do status de atendimento, ex.: 9001
        /// LLLL: Tamanho da mensagem após o campo "|" ex.: 0615
        /// MENSAGEM_SEFAZ: Texto de aviso, ex.: Rejeição: NF-e com data superior a da obrigatoriedade do emitente
        /// </summary>
        public string Descricao { get; set; }

        public string Indicador_Autorizacao { get; set; }

        public string Indicador_Canc_Inut { get; set; }

        public string Indicador_Consulta { get; set; }
    }
}
