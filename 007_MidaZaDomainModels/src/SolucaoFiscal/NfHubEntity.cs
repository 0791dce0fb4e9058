/*
 * Stores a note's request and response JSON as text, with separate fields for cancellation.
 * Alongside these are its CNPJ, number, series, product type, status and a nullable timestamp.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.SolucaoFiscal
{
	[ExcludeFromCodeCoverage]
	public class NfHubEntity
	{
		public string Cnpj { get; set; }

		public string JsonRequest { get; set; }

		public string JsonRequestCancelamento { get; set; }

		public string JsonResponse { get; set; }

		public string JsonResponseCancelamento { get; set; }

		public long NfNumero { get; set; }

		public string NfSerie { get; set; }

		public StatusNota StatusNota { get; set; }

		public DateTimeOffset? Timestamp { get; set; }

		public TipoProduto TipoProduto { get; set; }
	}
}
