/*
 * Abstract base that gives derived types a GestaoCrm flag starting at true.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.SystemManager
{
	[ExcludeFromCodeCoverage]
	public abstract class ManagerType
	{
		public bool GestaoCrm { get; set; } = true;
	}
}
