/*
 * Contract that sends email, given either raw message text or an already built EmailMessage.
 */
using System.Threading.Tasks;
using MidaZa.Domain.Models.Queue.Email;

namespace MidaZa.Domain.Interfaces.Email
{
    public interface IEmailDispatcher
    {
        Task SendAsync(string message);

        Task SendAsync(EmailMessage emailMessage);
    }
}
