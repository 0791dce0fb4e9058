/*
 * Property bag with identifying strings such as Cnpj, EnderecoIp, HostName and MacAddress, plus
 * IdProduto and Versao.
 */
namespace Client.Common.External.Model
{
    public class DadosCheck
    {
        public string Cnpj { get; set; }
        public string EnderecoIp { get; set; }
        public string HostName { get; set; }
        public string IdentificacaoDigital { get; set; }
        public string IdentificacaoPdv { get; set; }
        public int IdProduto { get; set; }
        public string MacAddress { get; set; }
        /// <summary>
        /// The three Quantidade counters are long, so they are zero rather than null when unset.
        /// </summary>
        public long QuantidadeCfePendente { get; set; }
        public long QuantidadeContingenciaOffline { get; set; }
        public long QuantidadeProcessoIncompletoRepresado { get; set; }
        public string UsuarioAutorizacao { get; set; }
        public string Versao { get; set; }
    }
}
