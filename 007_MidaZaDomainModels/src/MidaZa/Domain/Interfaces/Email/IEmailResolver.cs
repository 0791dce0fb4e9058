/*
 * Contract that produces an EmailMessage from raw text or from an existing EmailMessage.
 */
using System.Threading.Tasks;
using MidaZa.Domain.Models.Queue.Email;

namespace MidaZa.Domain.Interfaces.Email
{
    public interface IEmailResolver
    {
        Task<EmailMessage> DeserializeAsync(string message);

        Task<EmailMessage> DeserializeAsync(EmailMessage emailMessage);
    }
}
