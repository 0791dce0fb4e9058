/*
 * Gives EmailDispatcher and EmailResolver one blob repository and one container name, so bodies
 * are written and read in the same place.
 */
using MidaZa.Domain.Interfaces;

namespace MidaZa.Common.Email
{
    public abstract class EmailHandlerBase
    {
        protected const string BlobContainerName = "emailsenderisolated-body-content";

        protected readonly IBlobRepository BlobRepository;

        protected EmailHandlerBase(IBlobRepository blobRepository)
        {
            BlobRepository = blobRepository;
        }
    }
}
