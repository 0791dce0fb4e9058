/*
 * Property bag of the inputs named for building an authorization XML: a MidCadastro as
 * DadosEmissor, a DadosNFCe as DadosPDV, a DadosRespTecnico, token and URL strings, IsHomologacao
 * and UtilizaSat flags, and schema and QR code versions.
 */
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using MidaZa.Domain.Models;

namespace Client.Common.External.Model
{
    public class DadosMontagemXmlAutorizacao
    {
        public MidCadastro DadosEmissor { get; set; }

        public DadosNFCe DadosPDV { get; set; }

        public int? IdTokenGov { get; set; }

        public bool IsHomologacao { get; set; }

        public DadosRespTecnico RespTecnico { get; set; }

        public string Token { get; set; }

        public string UrlChave { get; set; }

        public string UrlDanfe { get; set; }

        /// <summary>
        /// Each Utiliza_NT_ flag is an independent bool that defaults to false, and nothing here
        /// checks how they combine.
        /// </summary>
        public bool Utiliza_NT_2019_001 { get; set; }

        public bool Utiliza_NT_2020_005 { get; set; }

        public bool Utiliza_NT_2020_006 { get; set; }

        public bool Utiliza_NT_2021_004 { get; set; }

        public bool Utiliza_NT_2022_003 { get; set; }

        public bool Utiliza_NT_2023_001 { get; set; }

        public bool Utiliza_NT_2023_004 { get; set; }

        public bool Utiliza_NT_2024_003 { get; set; }

        public bool UtilizaSat { get; set; }

        public string VersaoQRCode { get; set; }

        public string VersaoSchema { get; set; }
    }
}
