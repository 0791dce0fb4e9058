/*
 * Configuration result holding a message and a numeric status code.
 */
using System.Text.Json.Serialization;

namespace Client.Common.Models.Configuracoes
{
    public class ClientConfigResponse
    {
        public string Message { get; set; }

        public int StatusCode { get; set; }

        /// <summary>
        /// JsonIgnore keeps Success out of serialized JSON and skips it when reading.
        /// </summary>
        [JsonIgnore]
        public bool Success { get; set; }
    }
}
