/*
 * Authorization result for one note: access key, number, protocol, status, reason, consultation
 * and danfe links, compressed XML of the note and of the event, and cache hints. CodStatus and
 * cStat are independent strings, and nothing in the class keeps them in step.
 */
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.SolucaoFiscal
{
	[ExcludeFromCodeCoverage]
	public class NFeAuthorizeResponse
	{
		#region Public Properties

		/// <summary>
		/// Nullable, so an unset value stays null and can be told apart from an explicit false.
		/// </summary>
		public bool? Central_Contingencia { get; set; }

		public string chNFe { get; set; }

		public string CodStatus { get; set; }

		public string cStat { get; set; }

		public string CustomTimeToLiveIdentifier { get; set; }

		public DateTime? DataAlteracao { get; set; }

		public bool DesvioConsumoIndevido { get; set; }

		public string dhRetorno { get; set; }

		public bool IsCacheable { get; set; }

		public MensagemInteresseSefaz MensagemInteresse { get; set; }

		public long nNF { get; set; }

		public string nProt { get; set; }

		/// <summary>
		/// Has no default, so it stays null until assigned, not empty.
		/// </summary>
		public IEnumerable<RetornoIntegrador> RetornoIntegradorList { get; set; }

		public string tpEvento { get; set; }

		public string UltimoDocumento { get; set; }

		public string URL_Consulta { get; set; }

		public string XmlCompactado { get; set; }

		public string XmlEventoCompactado { get; set; }

		public string xMotivo { get; set; }

		public string xUrlDanfe { get; set; }

		public string xURLDanfeAutorizacao { get; set; }

		#endregion Public Properties
	}
}
