/*
 * Pairs a file name with the text content to upload.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models
{
    [ExcludeFromCodeCoverage]
    public class BlobUploadInfo
    {
        public string Content { get; set; }
        public string FileName { get; set; }
    }
}
