/*
 * Flat view of a stored note. It holds key, cancellation key, number range, series, protocol, QR
 * code, distribution XML and contingency data, with dates kept as strings. The section after the
 * NFSe comment holds service-note rates and amounts as nullable decimals, so they stay null for
 * other documents.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.StorageManager
{
	[ExcludeFromCodeCoverage]
	public class DocumentNota
	{
		public System.String? Chave { get; set; }

		public System.String? ChaveCancelamento { get; set; }

		public System.String? Cnpj { get; set; }

		public System.String? DataHoraContingencia { get; set; }
		public System.String? DataHoraRespostaSefaz { get; set; }

		public System.String? DataRecepcao { get; set; }

		public System.String? Descricao { get; set; }

		public System.String? Email { get; set; }
		public System.String? Modelo { get; set; }

		public System.String? MotivoContingencia { get; set; }

		public System.String? NfEmissao { get; set; }

		public System.String? Numero { get; set; }

		public System.String? NumeroFinal { get; set; }

		public System.String? Protocolo { get; set; }

		public System.String? QRCode { get; set; }

		public System.String? Serie { get; set; }

		public System.String? Status { get; set; }

		/// <summary>
		/// StatusNota is a non-nullable enum that defaults to its zero value, separate from the
		/// free-text Status above.
		/// </summary>
		public StatusNota StatusNota { get; set; }

		public System.String? TipoAmbiente { get; set; }

		public System.String? TipoAutorizacao { get; set; }
		/// <summary>
		/// Non-nullable enum that defaults to its zero value when unset, unlike the string fields
		/// around it.
		/// </summary>
		public TipoEmissao TpEmis { get; set; }

		public System.String? Uf { get; set; }

		public System.String? VersaoSchema { get; set; }

		public System.String? XmlDistribuicao { get; set; }

		// NFSe

		public decimal? AliquotaCbs { get; set; }

		/// <summary>
		/// Nullable decimal, so notes without this tax keep null instead of 0.
		/// </summary>
		public decimal? AliquotaIbs { get; set; }

		public decimal? AliquotaIss { get; set; }

		public System.String? CodMunicipioTomador { get; set; }

		public System.Int64? IdStatusNfse { get; set; }

		public System.Int64? NDps { get; set; }

		public System.String? NfCompetencia { get; set; }

		public decimal? ValorCbs { get; set; }

		public decimal? ValorIbs { get; set; }

		public decimal? ValorIssqn { get; set; }

		public decimal? ValorServico { get; set; }
	}
}
