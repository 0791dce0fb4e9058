/*
 * Class-only attribute holding a StatusNota value. AllowMultiple lets one class carry several of
 * them, one per status.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models
{
	[ExcludeFromCodeCoverage]
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class StatusNotaStrategyIdAttribute : Attribute
	{
		public StatusNotaStrategyIdAttribute(StatusNota value)
		{
			this.Value = value;
		}

		public StatusNota Value { get; private set; }
	}
}
