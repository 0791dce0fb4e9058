/*
 * Pairs a query string with a positional object array. Both are fixed after construction, though
 * the array's elements stay mutable.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models
{
	[ExcludeFromCodeCoverage]
	public class SqlCollunarQueryParameters
	{
		public object[] Parameters { get; private set; }

		public string Query { get; private set; }

		public SqlCollunarQueryParameters(string query, object[] parameters)
		{
			Query = query;
			Parameters = parameters;
		}
	}
}
