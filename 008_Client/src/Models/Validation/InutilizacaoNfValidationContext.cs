/*
 * Pairs an InutilizaNf payload with an environment byte; it is built only through Create, and both
 * values are read-only from outside.
 */
using Client.Models.RequestPayload;

namespace Client.Models.Validation
{
    public class InutilizacaoNfValidationContext
    {

        private InutilizacaoNfValidationContext()
        {
        }

        public static InutilizacaoNfValidationContext Create(InutilizaNf payload, byte ambiente)
        {
            return new InutilizacaoNfValidationContext
            {
                Payload = payload,
                TipoAmbiente = ambiente
            };
        }

        public InutilizaNf Payload { get; private set; }
        public byte TipoAmbiente { get; private set; }
    }
}
