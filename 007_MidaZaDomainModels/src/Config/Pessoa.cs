/*
 * Holds the data for a Pessoa: identification strings, tax and registration codes, nested Contato
 * and Endereco objects, and optional creation and change dates. IdCadastro is a non-nullable long
 * and IdSolucao a nullable int, so an unset IdSolucao reads as null while an unset IdCadastro
 * reads as 0.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Config
{
    [ExcludeFromCodeCoverage]
    public class Pessoa
    {
        public string AssinaturaSAT { get; set; }

        public string CNAE { get; set; }

        public string CNPJCPF { get; set; }

        public string CNPJFaturamento { get; set; }

        public string Codigo { get; set; }

        public int CodigoRegimeTributario { get; set; }

        public Contato Contato { get; set; }

        public DateTime? DataAlteracao { get; set; }

        public DateTime? DataCadastro { get; set; }

        public Endereco Endereco { get; set; }

        public long IdCadastro { get; set; }

        public int? IdSolucao { get; set; }

        public string InscricaoEstadual { get; set; }

        public string InscricaoMunicipal { get; set; }

        public string NomeFantasia { get; set; }

        public string RazaoSocialNome { get; set; }

        public int Tipo { get; set; }
    }
}
