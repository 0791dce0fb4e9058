/*
 * A base class that adds a single HasMessageDequeued flag, which is false until set. DadosEmissor
 * extends it.
 */
namespace MidaZa.Domain.Models.Config
{
    public class PayloadBaseConfig
    {
        public bool HasMessageDequeued { get; set; }
    }
}
