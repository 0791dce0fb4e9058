/*
 * Flags contingency for a CNPJ and series, with a timestamp that stays null until set.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.SolucaoFiscal
{
	[ExcludeFromCodeCoverage]
	public class NfceContingencyManagerEntity
	{
		public string Cnpj { get; set; }

		public bool IsContingency { get; set; }

		public string NfSerie { get; set; }

		public DateTimeOffset? Timestamp { get; set; }
	}
}
