/*
 * Event record for a note. Dates, status, protocol, correction text, event XML and bucket and
 * export paths are all held as nullable strings.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.StorageManager
{
	[ExcludeFromCodeCoverage]
	public class DocumentEvento
	{
		public System.String? BucketName { get; set; }

		public System.String? ChaveEvento { get; set; }

		public System.String? ChSubstituta { get; set; }

		public System.String? Cnpj { get; set; }

		public System.String? DataEvento { get; set; }

		public System.String? DataRecepcao { get; set; }

		public System.String? DataRetornoSefaz { get; set; }

		public System.String? Descricao { get; set; }

		/// <summary>
		/// IdNota and ServicoDetalhe are non-nullable longs that default to 0. The two enums
		/// default to their zero value, while Sequencia stays null until set.
		/// </summary>
		public System.Int64 IdNota { get; set; }

		public System.String? Protocolo { get; set; }

		public System.Int32? Sequencia { get; set; }

		public System.Int64 ServicoDetalhe { get; set; }

		public System.String? Status { get; set; }

		public StatusCartaCorrecao StatusCartaCorrecao { get; set; }

		public System.String? TipoAmbiente { get; set; }

		public TipoEvento TipoEvento { get; set; }

		public System.String? Versao { get; set; }

		public System.String? XCorrecao { get; set; }

		public System.String? XmlEvento { get; set; }

		public System.String? XmlExportPath { get; set; }
	}
}
