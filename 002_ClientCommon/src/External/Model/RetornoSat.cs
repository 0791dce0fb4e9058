namespace Client.Common.External.Model
{
    /// <summary>
    /// Json e XMl de retorno do RetornoEnviarDadosVenda
    /// </summary>
    public class RetornoSat
    {
        /// <summary>
        /// Retorna XML gerado
        /// </summary>
        public string arquivoCFeBase64 { get; set; }
        /// <summary>
        /// Conteúdo do log de erro gerado pelo SAT em base 64.
        /// </summary>
        public string ArquivoLogBase64 { get; set; }
        /// <summary>
        /// Raw SAT reply fields, all strings, so callers parse numbers and dates themselves.
        /// </summary>
        public string assinaturaQRCOD { get; set; }
        public bool bContingencia { get; set; }
        public bool bEmProcessamento { get; set; }
        public string CCCC { get; set; }
        public string CERT_EMISSAO { get; set; }
        public string CERT_VENCIMENTO { get; set; }
        public string chaveConsulta { get; set; }
        public string CNPJ_Software_House { get; set; }
        public string cod { get; set; }
        public string CPFCNPJValue { get; set; }
        public string CSR { get; set; }
        /// <summary>
        /// EEEEE
        /// Código dos status de atendimento
        /// </summary>
        public string cStat { get; set; }
        public string DH_ATUAL { get; set; }
        public string DH_CFE { get; set; }
        public string DH_ULTIMA { get; set; }
        public string dhRetorno { get; set; }
        /// <summary>
        /// A separate field from cStat, even though the cStat doc names the same EEEEE code.
        /// </summary>
        public string EEEEE { get; set; }
        public string ESTADO_OPERACAO { get; set; }
        public string Fabricante { get; set; }
        public string LAN_DNS_1 { get; set; }
        public string LAN_DNS_2 { get; set; }
        public string LAN_GW { get; set; }
        public string LAN_IP { get; set; }
        public string LAN_MAC { get; set; }
        public string LAN_MASK { get; set; }
        /// <summary>
        /// Array com campos
        /// EEEEE:cStat Código do status de atendimento, ex.: 9001
        /// LLLL: Tamanho da mensagem após o campo "|" ex.: 0615
        /// MENSAGEM_SEFAZ: Texto de aviso, ex.: Rejeição: NF-e com data superior a da obrigatoriedade do emitente
        /// </summary>
        public string LISTA_FINAL { get; set; }
        /// <summary>
        /// Array com campos
        /// EEEEE:cStat Código do status de atendimento, ex.: 9001
        /// LLLL: Tamanho da mensagem após o campo "|" ex.: 0615
        /// MENSAGEM_SEFAZ: Texto de aviso, ex.: Rejeição: NF-e com data superior a da obrigatoriedade do emitente
        /// </summary>
        public string LISTA_INICIAL { get; set; }
        /// <summary>
        /// Descrição do erro, normalmente vem vazio ou 'Rejeição', quando cStat <> 0
        /// </summary>
        public string mensagem { get; set; }
        public string mensagemSEFAZ { get; set; }        
        public string MT_TOTAL { get; set; }
        public string MT_USADA { get; set; }
        public string NIVEL_BATERIA { get; set; }
        public string NSERIE { get; set; }
        public string numDocFiscal { get; set; }
        public string numeroSessao { get; set; }
        public string SignAC { get; set; }
        public string STATUS_LAN { get; set; }
        public string timeStamp { get; set; }
        public string TIPO_LAN { get; set; }
        public string ULTIMO_CFE_SAT { get; set; }
        public string valorTotalCFe { get; set; }
        public string VER_LAYOUT { get; set; }
        public string VER_SB { get; set; }

        /// <summary>
        /// The parameterless constructor applies the defaults so that deserializers get the same
        /// starting state.
        /// </summary>
        public RetornoSat() : this(true) { }
        /// <summary>
        /// Pass false to leave every field at its CLR default.
        /// </summary>
        public RetornoSat(bool setDefaults)
        {
            // The assignments below only restate the CLR defaults, so skipping them changes
            // nothing today.
            if (!setDefaults) return;
            bEmProcessamento = false;
            bContingencia = false;
        }
    }
}
