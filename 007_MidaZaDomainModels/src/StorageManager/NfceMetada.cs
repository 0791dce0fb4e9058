/*
 * Holds four nullable XML texts: a batch, its cancellation batch and two Sefaz response payloads.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.StorageManager
{
	[ExcludeFromCodeCoverage]
	public class NfceMetada
	{
		public System.String? Xmllote { get; set; }
		public System.String? XmlLoteCancelamento { get; set; }

		public System.String? XmlLoteRespostaSefaz { get; set; }

		public System.String? XmlRespostaSefaz { get; set; }
	}
}
