/*
 * Holds a CNPJ, series and product type with a 64-bit note number and a timestamp that is null
 * unless set.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.SolucaoFiscal
{
	[ExcludeFromCodeCoverage]
	public class LastNoteNumberEntity
	{
		public string Cnpj { get; set; }

		public long NfNumero { get; set; }

		public string NfSerie { get; set; }

		public DateTimeOffset? Timestamp { get; set; }

		public TipoProduto TipoProduto { get; set; }
	}
}
