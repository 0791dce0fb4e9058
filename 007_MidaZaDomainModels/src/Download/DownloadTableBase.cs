/*
 * Partition and row key pair fixed by the constructor. The private setters block later changes
 * from outside, and there is no parameterless constructor.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Download
{
    [ExcludeFromCodeCoverage]
    public class DownloadTableBase
    {
        public DownloadTableBase(string partitionKey, string rowKey)
        {
            PartitionKey = partitionKey;
            RowKey = rowKey;
        }

        public string PartitionKey { get; private set; }
        public string RowKey { get; private set; }
    }
}
