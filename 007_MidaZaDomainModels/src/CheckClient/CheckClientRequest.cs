/*
 * Carries the data for one client check. It extends RequestBase with address, host,
 * identification, user and version strings plus three long counters.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.CheckClient
{
    [ExcludeFromCodeCoverage]
    public class CheckClientRequest : RequestBase
    {
        public string EnderecoIp { get; set; }

        public string HostName { get; set; }

        public string IdentificacaoDigital { get; set; }

        public string IdentificacaoPdv { get; set; }

        public string MacAddress { get; set; }

        /// <summary>
        /// The three counters are non-nullable longs, so they read as 0 when left unset.
        /// </summary>
        public long QuantidadeCfePendente { get; set; }

        public long QuantidadeContingenciaOffline { get; set; }

        public long QuantidadeProcessoIncompletoRepresado { get; set; }

        public string UsuarioAutorizacao { get; set; }

        public string Versao { get; set; }
    }
}
