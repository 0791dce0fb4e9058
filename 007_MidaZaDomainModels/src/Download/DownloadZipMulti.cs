/*
 * Maps a CNPJ to the name of its container for multi-zip downloads.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Download
{
    [ExcludeFromCodeCoverage]
    public class DownloadZipMulti
    {
        public string Cnpj { get; set; }
        public string ContainerName { get; set; }
    }
}
