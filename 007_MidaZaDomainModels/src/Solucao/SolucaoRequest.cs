/*
 * Newtonsoft deserialization fails when Softwarehouse or Solucao is absent. IsUpdate is false by
 * default and Newtonsoft skips it both when reading and when writing JSON.
 */
using MidaZa.Domain.Models.SolucaoFiscal;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Solucao
{
	[ExcludeFromCodeCoverage]
	public class SolucaoRequest
	{
		public int? IdSolucao { get; set; }

		[JsonRequired]
		public Softwarehouse Softwarehouse { get; set; }

		[JsonRequired]
		public string Solucao { get; set; }

		public string Vertical { get; set; }

		[JsonIgnore]
		public bool IsUpdate { get; set; } = false;
	}
}
