/*
 * Wraps a sequence of name/value pairs in a readonly field. The field reference is fixed, but the
 * sequence is stored as given, not copied.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models
{
	[ExcludeFromCodeCoverage]
	public class SqlServerParameters
	{
		public readonly IEnumerable<KeyValuePair<string, object>> Parameters;

		public SqlServerParameters(IEnumerable<KeyValuePair<string, object>> parameters)
		{
			Parameters = parameters;
		}
	}
}
