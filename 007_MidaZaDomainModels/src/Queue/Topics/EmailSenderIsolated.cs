using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Queue.Topics
{
    /// <summary>
    /// Topic of the e-mails sent apart from the documents.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class EmailSenderIsolated
    {
    }
}
