/*
 * Abstract base shared by DownloadEntity and DownloadMultiEntity. It adds container name, download
 * status, a total count and a URL to ManagerType.
 */
using System.Diagnostics.CodeAnalysis;
using MidaZa.Domain.Models.SystemManager;

namespace MidaZa.Domain.Models.Download
{
    [ExcludeFromCodeCoverage]
    public abstract class DownloadEntityBase : ManagerType
    {
        public string Container { get; set; }
        public StatusDownload StatusDownload { get; set; }
        public long Total { get; set; }
        public string Url { get; set; }
    }
}
