using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Queue.Email
{
    /// <summary>
    /// E-mail queued for sending; on the queue Metadata.Body holds the blob name of the body.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class EmailMessage
    {
        public EmailMetadata Metadata { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class EmailMetadata
    {
        public string Body { get; set; }
    }
}
