/*
 * Token record tied to a Sefaz id and state, active by default. IdUf is left out of
 * System.Text.Json serialization.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace MidaZa.Domain.Models.Solucao
{
	[ExcludeFromCodeCoverage]
	public class Csrt
	{
		public bool Ativo { get; set; } = true;

		public int IdSefaz { get; set; }

		[JsonIgnore]
		public short IdUf { get; set; }

		public string? Token { get; set; }

		public string? UF { get; set; }
	}
}
