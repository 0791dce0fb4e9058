/*
 * Records a note with an integer error code. It repeats the Cnpj, Numero, Serie and Idproduto
 * identity of NotaEntityBase without inheriting from it, so changes there do not reach this class.
 * Those identity fields have protected setters.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models
{
    [ExcludeFromCodeCoverage]
    public class NotaFixerEntity
    {
        public string Cnpj { get; protected set; }
        public int ErrorCode { get; set; }
        public int Idproduto { get; protected set; }

        public NotaFixerEntity(string cnpj, long numero, string serie, int idproduto)
        {
            Cnpj = cnpj;
            Numero = numero;
            Serie = serie;
            Idproduto = idproduto;
        }

        public long Numero { get; protected set; }
        public string Serie { get; protected set; }
        public int StatusMide { get; set; }
        public DateTimeOffset TimestampUtc { get; set; }
    }
}
