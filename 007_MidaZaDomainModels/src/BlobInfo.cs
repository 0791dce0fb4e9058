/*
 * Describes a stored file: its container, name, content, length, whether it exists in the cloud,
 * and optional creation and update times.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models
{
    [ExcludeFromCodeCoverage]
    public class BlobInfo
    {
        public string ContainerName { get; set; }
        public string Content { get; set; }
        public DateTimeOffset? CreateDateTime { get; set; }
        public bool ExistsInCloud { get; set; }
        public string FileName { get; set; }
        public long Length { get; set; }
        public DateTimeOffset? UpdateDateTime { get; set; }
    }
}
