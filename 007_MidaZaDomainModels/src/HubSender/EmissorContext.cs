/*
 * Read-only pairing of DadosEmissor and DataEmissor, set once through the constructor. Null
 * arguments are stored as given.
 */
using System.Diagnostics.CodeAnalysis;
using MidaZa.Domain.Models.Config;

namespace MidaZa.Domain.Models.HubSender
{
    [ExcludeFromCodeCoverage]
    public class EmissorContext
    {
        public DadosEmissor DadosEmissor { get; }
        public DataEmissor DataEmissor { get; }

        public EmissorContext(DadosEmissor dadosEmissor, DataEmissor dataEmissor)
        {
            DadosEmissor = dadosEmissor;
            DataEmissor = dataEmissor;
        }
    }
}
