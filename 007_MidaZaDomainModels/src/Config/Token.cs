/*
 * Holds one Token record: an optional Guid Id, IdProduto and IdGov codes, an Inativo flag, a
 * Validade date and the Valor string.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Config
{
    [ExcludeFromCodeCoverage]
    public class Token
    {
        public Guid? Id { get; set; }

        public int IdGov { get; set; }

        public int IdProduto { get; set; }

        public bool Inativo { get; set; }

        public DateTime Validade { get; set; }

        public string Valor { get; set; }
    }
}
