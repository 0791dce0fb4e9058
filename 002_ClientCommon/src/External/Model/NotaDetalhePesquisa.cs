/*
 * Search criteria for note details: a CNPJ, status code and series, and date bounds that default
 * to DateTime.MinValue when unset. Product and number bounds are nullable.
 */
using System;

namespace Client.Common.External.Model
{
    public class NotaDetalhePesquisa
    {
        public string CNPJ { get; set; }
        public string CodigoStatus { get; set; }
        public DateTime DataFinal { get; set; }
        public DateTime DataInicial { get; set; }
        public int? IdProduto { get; set; }
        public int? NumeroFinal { get; set; }
        public int? NumeroInicial { get; set; }
        public string Serie { get; set; }
    }
}
