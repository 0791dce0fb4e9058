/*
 * Extends RequestBase with three text fields: contact, email and phone.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Solucao
{
	[ExcludeFromCodeCoverage]
	public class ResponsavelTecnico : RequestBase
	{
		public string Contato { get; set; }

		public string Email { get; set; }

		public string Fone { get; set; }
	}
}
