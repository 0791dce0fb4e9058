using System.Threading.Tasks;

namespace MidaZa.Domain.Interfaces
{
    /// <summary>
    /// Queue of TMessage messages for the TTopic topic.
    /// </summary>
    public interface IQueue<TTopic, TMessage>
    {
        Task EnqueueAsync(TMessage message, bool useSession);
    }
}
