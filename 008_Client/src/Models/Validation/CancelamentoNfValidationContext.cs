/*
 * Pairs a CancelaNf payload with an environment byte; Create is the only way to build it, and both
 * values are then read-only from outside.
 */
using Client.Models.RequestPayload;

namespace Client.Models.Validation
{
    public class CancelamentoNfValidationContext
    {

        private CancelamentoNfValidationContext()
        {
        }

        public static CancelamentoNfValidationContext Create(CancelaNf payload, byte ambiente)
        {
            return new CancelamentoNfValidationContext
            {
                Payload = payload,
                TipoAmbiente = ambiente
            };
        }

        public CancelaNf Payload { get; private set; }

        public byte TipoAmbiente { get; private set; }
    }
}
