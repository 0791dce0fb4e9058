/*
 * Base holding a partition key and a row key. Both are set once through the constructor and cannot
 * be changed from outside because their setters are private.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.SolucaoFiscal
{
	[ExcludeFromCodeCoverage]
	public class EmiteNotasTableBase
	{
		#region Public Properties

		public string PartitionKey { get; private set; }

		public string RowKey { get; private set; }

		#endregion Public Properties

		#region Public Constructors

		public EmiteNotasTableBase(string partitionKey, string rowKey)
		{
			PartitionKey = partitionKey;
			RowKey = rowKey;
		}

		#endregion Public Constructors
	}
}
