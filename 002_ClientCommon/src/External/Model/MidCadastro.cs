/*
 * Registration record for a taxpayer: address, contact, tax identifiers, regime code, parent link
 * and NSU bookmarks. The nullable fields (BuscouDfe, both dates, IdCadastroMatriz, IdSolucao) let
 * an unset value stay distinct from false, zero or DateTime.MinValue. The non-nullable fields take
 * their type defaults when absent.
 */
using System;

namespace Client.Common.External.Model
{
    public class MidCadastro
    {
        public string Bairro { get; set; }

        public bool? BuscouDfe { get; set; }

        public string Cep { get; set; }

        public string Cnae { get; set; }

        public string CnpjCpf { get; set; }

        public string CodMunicipioIbge { get; set; }

        public string Complemento { get; set; }

        public DateTime? DataAlteracao { get; set; }

        public DateTime? DataGetemissores { get; set; }

        public string Ddd { get; set; }

        public string DescMunicipio { get; set; }

        public string EmailXmlStatusFinal { get; set; }

        public int IdCadastro { get; set; }

        public int? IdCadastroMatriz { get; set; }

        public int IdGpecon { get; set; }

        public byte? IdSolucao { get; set; }

        public bool Inativo { get; set; }

        public string InscrEstadual { get; set; }

        public string InscrMunicipal { get; set; }

        public string Logradouro { get; set; }

        public byte LxCrt { get; set; }

        public string Numero { get; set; }

        public string RazaoSocialNomeCompleto { get; set; }

        public string Telefone { get; set; }

        public int TemporaryIdCadastro { get; set; }

        public string Uf { get; set; }

        /// <summary>
        /// Both NSU bookmarks are strings, so a caller that needs to compare them numerically must
        /// parse them first.
        /// </summary>
        public string UltimoNsu { get; set; }

        public string UltimoNsuDestinacao { get; set; }
    }
}
