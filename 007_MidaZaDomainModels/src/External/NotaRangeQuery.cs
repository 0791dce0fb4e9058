using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.External
{
    /// <summary>
    /// Parâmetros de consulta para um intervalo de notas
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class NotaRangeQuery
    {
        /// <summary>
        /// With Numero and NumeroFinal, Cnpj, IdProduto and Serie pick which document sequence the
        /// range applies to.
        /// </summary>
        public string Cnpj { get; set; }

        public int IdProduto { get; set; }

        /// <summary>
        /// Número inicial do intervalo
        /// </summary>
        public long Numero { get; set; }

        /// <summary>
        /// Número final do intervalo
        /// </summary>
        public long NumeroFinal { get; set; }

        /// <summary>
        /// Série do documento
        /// </summary>
        public string Serie { get; set; }

    }
}
