/*
 * Describes one Produto's settings: flags, a usage window from InicioUtilizacao to
 * FinalUtilizacao, and int codes. DataEmissor.Produtos holds a collection of these.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Config
{
    [ExcludeFromCodeCoverage]
    public class Produto
    {
        public bool AutorizaSincrono { get; set; }

        public bool ContingenciaAuto { get; set; }

        public DateTime FinalUtilizacao { get; set; }

        public int Id { get; set; }

        public bool Inativo { get; set; }

        public bool IndicaGuarda { get; set; }

        /// <summary>
        /// The only nullable date here, so it stays null until set, while the two usage dates
        /// default to DateTime.MinValue.
        /// </summary>
        public DateTime? InicioContingenciaAuto { get; set; }

        public DateTime InicioUtilizacao { get; set; }

        public string MotivoInativacao { get; set; }

        public int StatusServico { get; set; }

        public int TempoGuarda { get; set; }

        public int TipoAmbiente { get; set; }
    }
}
