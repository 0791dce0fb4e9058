/*
 * Customer record with contact fields, CPF and a single Enderecos string. DataNascimento and Id
 * are nullable, so they can be absent instead of defaulting to DateTime.MinValue or 0.
 */
using System;
namespace Client.Common.Models.IntegradorFiscal
{
    public class ClienteEntity
    {
        public string Celular { get; set; }
        public string CodigoCliente { get; set; }
        public string CPF { get; set; }
        public DateTime? DataNascimento { get; set; }
        public string Email { get; set; }
        public string Enderecos { get; set; }
        public string Genero { get; set; }
        public int? Id { get; set; }
        public string Nome { get; set; }
    }
}
