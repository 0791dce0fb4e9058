/*
 * Row for a service note. IdNota is the only non-nullable field and defaults to 0. Rates and
 * amounts are nullable decimals. NfEmissao is a DateTime, unlike the string NfEmissao in
 * DocumentNota.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.StorageManager
{
	[ExcludeFromCodeCoverage]
	public class NfseEntity
	{
		public decimal? AliquotaCbs { get; set; }

		public decimal? AliquotaIbs { get; set; }

		public decimal? AliquotaIss { get; set; }

		public System.String? Chave { get; set; }

		public System.String? CnpjTomador { get; set; }

		public System.String? CodMunicipioTomador { get; set; }

		public System.Int64? IdCadastroEmissor { get; set; }

		public System.Int64 IdNota { get; set; }

		public System.Int64? IdStatusNfse { get; set; }

		/// <summary>
		/// Nullable byte, so it holds values from 0 to 255 or null.
		/// </summary>
		public System.Byte? LxStatusNota { get; set; }

		public System.Int64? NDps { get; set; }

		public System.String? NfCompetencia { get; set; }

		public DateTime? NfEmissao { get; set; }

		public System.Int64? NfNumero { get; set; }

		public System.Int32? SerieDps { get; set; }

		public decimal? ValorCbs { get; set; }

		public decimal? ValorIbs { get; set; }

		public decimal? ValorIssqn { get; set; }

		public decimal? ValorServico { get; set; }
	}
}
