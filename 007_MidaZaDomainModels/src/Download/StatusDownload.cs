/*
 * Has no named members, so values exist only as casts, defaulting to 0.
 */
namespace MidaZa.Domain.Models.Download
{
    public enum StatusDownload
    {
    }
}
