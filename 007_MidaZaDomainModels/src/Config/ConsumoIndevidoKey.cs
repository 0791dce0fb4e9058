/*
 * Groups the product, CNPJ, number, series and SEFAZ status of a document and renders them as one
 * string key.
 */
using MidaZa.Domain.Enums;

namespace MidaZa.Domain.Models.Config
{
    public class ConsumoIndevidoKey
    {
        public string CNPJ { get; set; }
        public TipoProduto NFCeProduct { get; set; }
        public long NumeroNota { get; set; }
        public string Serie { get; set; }
        public string StatusSefaz { get; set; }

        /// <summary>
        /// Joins the fields with dashes in that order, then lowercases the result, so "ABC" and
        /// "abc" give the same key. Null strings become empty segments.
        /// </summary>
        public override string ToString() =>
            string.Format("{0}-{1}-{2}-{3}-{4}", NFCeProduct, CNPJ, NumeroNota, Serie, StatusSefaz).ToLower();
    }
}
