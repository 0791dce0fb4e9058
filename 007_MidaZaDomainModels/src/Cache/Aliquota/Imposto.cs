/*
 * Describes a rate with a validity window. The start date is always present, while the rate and
 * the end date may be null.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Cache.Aliquota
{
    [ExcludeFromCodeCoverage]
    public class Imposto
    {
        public double? Aliquota { get; set; }

        public DateTime? VigenciaFinal { get; set; }

        public DateTime VigenciaInicial { get; set; }
    }
}
