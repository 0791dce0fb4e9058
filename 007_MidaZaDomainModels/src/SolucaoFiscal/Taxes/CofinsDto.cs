/*
 * COFINS values for an item. Rates, bases and amounts are nullable doubles, so an unset value
 * stays null instead of 0. CST is optional text, and CalculaCOFINS is a plain bool.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.SolucaoFiscal.Taxes
{
	[ExcludeFromCodeCoverage]
	public class CofinsDto
	{
		public bool CalculaCOFINS { get; set; }
		public string CodFormulaCOFINS { get; set; }

		public string? CST { get; set; }

		public double? pCOFINS { get; set; }

		public double? qBCProd { get; set; }

		public double? vAliqProd { get; set; }

		public double? vBC { get; set; }

		public double? vCOFINS { get; set; }
	}
}
