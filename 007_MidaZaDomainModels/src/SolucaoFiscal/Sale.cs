/*
 * Sale record with its payment type and amount, note status, sale status and Sefaz code and
 * reason. Both ends of a note number range are held as separate longs. ValorPagamento is a
 * decimal, so cents add up without binary rounding.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.SolucaoFiscal
{
	[ExcludeFromCodeCoverage]
	public class Sale
	{
		#region Public Properties

		public DateTime? AtualizadoEm { get; set; }

		public string Cnpj { get; set; }

		public DateTime CriadoEm { get; set; }

		public string cStat { get; set; }

		public Guid Id { get; set; }

		public string NfModelo { get; set; }

		public long NfNumeroFim { get; set; }

		public long NfNumeroIni { get; set; }

		public string NfSerie { get; set; }

		public SaleStatus SaleStatus { get; set; }

		public StatusNota StatusNota { get; set; }

		public TipoPagamento TipoPagamento { get; set; }

		public decimal ValorPagamento { get; set; }

		public string xMotivo { get; set; }

		#endregion Public Properties
	}
}
