/*
 * Input wrapping a DadosNFe together with the NoteNumberExternalManaged flag, which defaults to
 * false.
 */
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.SolucaoFiscal
{
	[ExcludeFromCodeCoverage]
	public class PayloadAuthorizeNFeIn
	{
		#region Public Properties

		public DadosNFe Nfe { get; set; }

		public bool NoteNumberExternalManaged { get; set; }

		#endregion Public Properties
	}
}
