/*
 * Notification payload with a CNPJ, an optional number and series as strings, a
 * StorageWriterService value and the product type.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.StorageManager
{
	[ExcludeFromCodeCoverage]
	public class StorageManagerNotificationPayload
	{
		public string Cnpj { get; set; }

		public string? Numero { get; set; }

		public string? Serie { get; set; }

		public StorageWriterService StorageWriterService { get; set; }

		public TipoProduto TipoProduto { get; set; }
	}
}
