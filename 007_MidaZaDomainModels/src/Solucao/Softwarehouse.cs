/*
 * Extends RequestBase with a list of Csrt records and one ResponsavelTecnico, held in the property
 * ReponsavelTecnico.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Solucao
{
	[ExcludeFromCodeCoverage]
	public class Softwarehouse : RequestBase
	{
		public List<Csrt> Csrt { get; set; }

		public ResponsavelTecnico ReponsavelTecnico { get; set; }
	}
}
