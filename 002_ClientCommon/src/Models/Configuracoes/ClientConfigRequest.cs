/*
 * Aggregates client settings: nested auth, database, interval, path, proxy and SAT sections plus
 * top-level numeric values. Nested sections are references and stay null when not supplied.
 */
namespace Client.Common.Models.Configuracoes
{
    public class ClientConfigRequest
    {
        public AuthConfig AuthConfig { get; set; }

        public string CnpjEmissorPrincipal { get; set; }
		
        public DatabaseConfig DatabaseConfig { get; set; }

        public IntervalsConfig IntervalsConfig { get; set; }

        public PathConfig PathConfig { get; set; }

        public int PermiteSalvarXmlDanfe { get; set; }

        public ProxyConfig ProxyConfig { get; set; }

        public SatConfig SatConfig { get; set; }

        public int TempoTimeout { get; set; }

        public byte TipoEmissao { get; set; }
    }
}
