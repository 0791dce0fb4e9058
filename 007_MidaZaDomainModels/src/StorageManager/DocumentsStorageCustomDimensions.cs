using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.StorageManager
{
	[ExcludeFromCodeCoverage]
	public class DocumentsStorageCustomDimensions
	{
		public object CurrentPayload { get; set; }

		public string DocumentIdentifier { get; set; }

		/// <summary>
		/// For a payload that could not be read: DocumentIdentifier gets fixed placeholder text
		/// instead of an identifier.
		/// </summary>
		public DocumentsStorageCustomDimensions(
			object currentPayload,
			string logMessage)
		{
			CurrentPayload = currentPayload;
			DocumentIdentifier = "The document couldn't be read!";
			LogMessage = logMessage;
		}

		public DocumentsStorageCustomDimensions(
			string cnpj,
			int documentNumber,
			string serie,
			TipoProduto product,
			object currentPayload,
			string logMessage)
		{
			// Example: cnpj "123", number 45 and serie "1" give "123-45-1-" followed by the
			// TipoProduto member name, since enums interpolate by name.
			DocumentIdentifier = $"{cnpj}-{documentNumber}-{serie}-{product}";
			CurrentPayload = currentPayload;
			LogMessage = logMessage;
		}

		/// <summary>
		/// It is the message about
		/// SEFAZ response with error,
		/// document already processed,
		/// specific situation or exception.
		/// </summary>
		/// <remarks>
		/// For better usability, it must have:
		/// For SEFAZ response with error:
		///   - Message: `Response: {verbose message}`;
		/// For document already processed:
		///   - Response: `Document already processed.`
		/// For specific situation:
		///   - Response: `Duplicated note!`;
		/// </remarks>
		public string LogMessage { get; set; }
	}
}
