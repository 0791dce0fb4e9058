/*
 * COFINS ST values. The numeric fields are nullable doubles, so an unset value stays null rather
 * than 0. Unlike CofinsDto, it has no CST field.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.SolucaoFiscal.Taxes
{
	[ExcludeFromCodeCoverage]
	public class CofinsStDto
	{
		public bool CalculaCOFINSST { get; set; }
		public string CodFormulaCOFINSST { get; set; }

		public double? pCOFINS { get; set; }

		public double? qBCProd { get; set; }

		public double? vAliqProd { get; set; }

		public double? vBC { get; set; }

		public double? vCOFINS { get; set; }
	}
}
