/*
 * Four bucket kinds numbered 0 to 3 in declared order, so reordering them changes their numbers.
 */
namespace MidaZa.Domain.Models
{
    public enum BucketType
    {
        DefaultXml,
        Rejections,
        Cancellations,
        Events
    }
}
