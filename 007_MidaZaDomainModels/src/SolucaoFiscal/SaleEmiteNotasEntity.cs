/*
 * Stores a sale's note data as flat strings: access key, CNPJ, code, return time, protocol,
 * reason, and the JSON of the request and of the cancellation request. Id is a string here, unlike
 * Sale's Guid, and Timestamp stays null until set.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.SolucaoFiscal
{
	[ExcludeFromCodeCoverage]
	public class SaleEmiteNotasEntity
	{
		#region Public Properties

		public string ChNfe { get; set; }

		public string Cnpj { get; set; }

		public string CStat { get; set; }

		public string DhRetorno { get; set; }

		public string Id { get; set; }

		public string JsonCancelamentoRequest { get; set; }

		public string JsonRequest { get; set; }

		public long NfNumero { get; set; }

		public string NfSerie { get; set; }

		public string NProt { get; set; }

		public SaleStatus SaleStatus { get; set; }

		public DateTimeOffset? Timestamp { get; set; }

		public TipoProduto TipoProduto { get; set; }

		public string XMotivo { get; set; }

		#endregion Public Properties
	}
}
