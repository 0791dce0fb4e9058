/*
 * Adds query text and an optional data object, null by default, to the inherited parameter pairs.
 * All are readonly fields set by the constructor.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models
{
	[ExcludeFromCodeCoverage]
	public class SqlServerQuery : SqlServerParameters
	{
		public readonly object Data;

		public readonly string Query;

		public SqlServerQuery(string query, IEnumerable<KeyValuePair<string, object>> parameters, object data = null)
			: base(parameters)
		{
			Query = query;
			Data = data;
		}
	}
}
