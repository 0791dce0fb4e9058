/*
 * Note number record identified by a Guid, with CNPJ, series, an optional model and creation time.
 * AtualizadoEm is nullable, unlike CriadoEm.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.SolucaoFiscal
{
	[ExcludeFromCodeCoverage]
	public class NoteNumber
	{
		#region Public Properties

		public DateTime? AtualizadoEm { get; set; }

		public string Cnpj { get; set; }

		public DateTime CriadoEm { get; set; }

		public Guid Id { get; set; }

		public string? Modelo { get; set; }

		public long NfNumero { get; set; }

		public string NfSerie { get; set; }

		#endregion Public Properties
	}
}
