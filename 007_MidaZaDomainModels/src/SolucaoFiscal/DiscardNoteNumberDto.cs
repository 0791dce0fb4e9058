/*
 * Carries an access key, a CNPJ, a note number held as a 64-bit long and a series held as a
 * string.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.SolucaoFiscal
{
	[ExcludeFromCodeCoverage]
	public class DiscardNoteNumberDto
	{
		public string ChNfe { get; set; }

		public string Cnpj { get; set; }

		public long NoteNumber { get; set; }

		public string NumeroSerie { get; set; }
	}
}
