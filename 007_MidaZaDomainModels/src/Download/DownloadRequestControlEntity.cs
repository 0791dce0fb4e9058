/*
 * Records a download request by its table keys, an MD5 hash string of the request, the table type
 * and a timestamp.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Download
{
    [ExcludeFromCodeCoverage]
    public class DownloadRequestControlEntity
    {
        public DownloadTableBase Keys { get; set; }
        public string RequestHashMD5 { get; set; }
        public DownloadEnumTableType TableType { get; set; }
        public DateTimeOffset Timestamp { get; set; }
    }
}
