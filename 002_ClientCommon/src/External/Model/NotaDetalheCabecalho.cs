/*
 * Header of a note-detail result: company CNPJ and name, environment flag, error flag and message,
 * plus the sequence of detail rows.
 */
using System.Collections.Generic;

namespace Client.Common.External.Model
{
    public class NotaDetalheCabecalho
    {
        public string CNPJ { get; set; }
        public bool HasErrors { get; set; }
        public bool IsHomol { get; set; }
        public string Message { get; set; }
        public string NomeCliente { get; set; }
        public IEnumerable<NotaDetalheRetorno> NotaDetalheRetornoList { get; set; }
    }
}
