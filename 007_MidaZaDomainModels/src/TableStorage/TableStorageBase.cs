/*
 * Partition key and row key pair, set only by the constructor because both setters are private.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.TableStorage
{
	[ExcludeFromCodeCoverage]
	public class TableStorageBase
	{
		public string PartitionKey { get; private set; }

		public string RowKey { get; private set; }

		public TableStorageBase(string partitionKey, string rowKey)
		{
			PartitionKey = partitionKey;
			RowKey = rowKey;
		}
	}
}
