/*
 * Moves an email's body out of the message and into blob storage, then queues the rest as JSON.
 * The queued message carries only a key to the body. Both SendAsync overloads lead to
 * SendToQueueAsync. That method uploads the body under a fresh GUID, puts the GUID into
 * Metadata.Body and enqueues the serialized message. EmailResolver reads from the same container
 * to restore the body.
 */
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Interfaces.Email;
using MidaZa.Domain.Models.Queue.Email;
using MidaZa.Domain.Models.Queue.Topics;
using System;
using System.Threading.Tasks;

namespace MidaZa.Common.Email
{
    public class EmailDispatcher : EmailHandlerBase, IEmailDispatcher
    {
        private readonly IQueue<EmailSenderIsolated, string> _queue;

        private EmailDispatcher(IQueue<EmailSenderIsolated, string> queue, IBlobRepository blobRepository) : base(blobRepository)
        {
            _queue = queue;
        }

        private async Task SendToQueueAsync(EmailMessage payload)
        {
            var oldBody = payload.Metadata.Body;

            var identifier = Guid.NewGuid().ToString();

            // The upload is awaited before anything is queued, so if it throws, no message reaches
            // the queue.
            await BlobRepository.UploadAsync(BlobContainerName, identifier, oldBody, false);

            // The caller's EmailMessage is changed in place, so after sending, its Metadata.Body
            // holds the GUID instead of the original text.
            payload.Metadata.Body = identifier;

            var json = JsonConvertHelper.Serialize(payload);

            await _queue.EnqueueAsync(json, false);
        }

        public static EmailDispatcher Create(IQueue<EmailSenderIsolated, string> queue, IBlobRepository blobRepository)
        {
            return new EmailDispatcher(queue, blobRepository);
        }

        public async Task SendAsync(string message)
        {
            var emailMessage = JsonConvertHelper.Deserialize<EmailMessage>(message);

            await SendToQueueAsync(emailMessage);
        }

        public async Task SendAsync(EmailMessage emailMessage)
        {
            await SendToQueueAsync(emailMessage);
        }
    }
}
