/*
 * Declares StorageWriterService as an int-backed enumeration with no named members, so its default
 * value is 0.
 */
namespace MidaZa.Domain.Models.StorageManager
{
    public enum StorageWriterService
    {
    }
}
