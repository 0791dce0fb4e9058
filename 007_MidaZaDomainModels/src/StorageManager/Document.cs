/*
 * Groups one DocumentNota with its DocumentEvento sequence. Neither has a default, so both start
 * null.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.StorageManager
{
	[ExcludeFromCodeCoverage]
	public class Document
	{
		public IEnumerable<DocumentEvento> Eventos { get; set; }

		public DocumentNota Nota { get; set; }
	}
}
