/*
 * Attribute usable on any target that carries a name, set to the "undefined" constant when built
 * without an argument.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models
{
	[ExcludeFromCodeCoverage]
	[AttributeUsage(AttributeTargets.All)]
	public class SefazWsdlOperationAttribute : Attribute
	{
		public const string Undefined = "undefined";

		public string Name { get; }

		public SefazWsdlOperationAttribute() : this(Undefined)
		{
		}

		public SefazWsdlOperationAttribute(string encatName)
		{
			Name = encatName;
		}
	}
}
