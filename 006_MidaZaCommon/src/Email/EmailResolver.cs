/*
 * Restores a queued email to its full form. Its Metadata.Body holds a blob key written by
 * EmailDispatcher, and ConvertAsync downloads that blob from the shared container and puts the
 * content back into Body. The string overload deserializes first; both overloads then go through
 * ConvertAsync.
 */
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Interfaces.Email;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Queue.Email;
using System.Threading.Tasks;

namespace MidaZa.Common.Email
{
    public class EmailResolver : EmailHandlerBase, IEmailResolver
    {
        private async Task<EmailMessage> ConvertAsync(EmailMessage payload)
        {
            var identifier = payload.Metadata.Body;

            var blobInfo = await BlobRepository.DownloadAsync(BlobContainerName, identifier);

            // The payload passed in is modified and returned as the same object, so the caller's
            // instance also holds the restored body.
            payload.Metadata.Body = blobInfo.Content;

            return payload;
        }

        private EmailResolver(IBlobRepository blobRepository) : base(blobRepository)
        {
        }

        public static EmailResolver Create(IBlobRepository blobRepository)
        {
            return new EmailResolver(blobRepository);
        }

        public async Task<EmailMessage> DeserializeAsync(string message)
        {
            var emailMessage = JsonConvertHelper.Deserialize<EmailMessage>(message);

            var emailMessageConverted = await ConvertAsync(emailMessage);

            return emailMessageConverted;
        }

        public async Task<EmailMessage> DeserializeAsync(EmailMessage emailMessage)
        {
            var emailMessageConverted = await ConvertAsync(emailMessage);

            return emailMessageConverted;
        }
    }
}
