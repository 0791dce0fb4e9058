/*
 * Bundles an AutorizaNf payload with issuer data, the issuer's state code and a key generator for
 * validation. The private constructor forces creation through Create, after which only
 * UfCodeEmissor can be reassigned; the other three stay as given.
 */
using Client.Models.RequestPayload;
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;

namespace Client.Models.Validation
{
    public class AutorizacaoNfValidationContext
    {
        private AutorizacaoNfValidationContext()
        {
        }

        public static AutorizacaoNfValidationContext Create(AutorizaNf payload,
                                                            DadosEmissor dadosEmissor,
                                                            UfCode ufCodeEmissor,
                                                            IKeyGenerator<AutorizaNf> keyGenerator)
        {
            // No argument is checked, so nulls pass straight into the context.
            return new AutorizacaoNfValidationContext
            {
                Payload = payload,
                DadosEmissor = dadosEmissor,
                KeyGenerator = keyGenerator,
                UfCodeEmissor = ufCodeEmissor
            };
        }

        public DadosEmissor DadosEmissor { get; private set; }

        public IKeyGenerator<AutorizaNf> KeyGenerator { get; private set; }

        public AutorizaNf Payload { get; private set; }

        public UfCode UfCodeEmissor { get; set; }
    }
}
