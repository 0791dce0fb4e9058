/*
 * Wraps the raw bytes of one image in Imagem, which is null until set.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.HubSender
{
    [ExcludeFromCodeCoverage]
    public class ImagemRodapeDanfe
    {
        public byte[] Imagem { get; set; }
    }
}
