/*
 * Bundles an AutorizaNfe payload with issuer data, the issuer's state code and a key generator for
 * validation. Construction goes only through Create because the constructor is private; payload,
 * issuer data and key generator are then fixed, while UfCodeEmissor keeps a public setter.
 */
using Client.Models.RequestPayload;
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;

namespace Client.Models.Validation
{
    public class AutorizacaoNfeValidationContext
    {

        private AutorizacaoNfeValidationContext()
        {
            
        }

        public static AutorizacaoNfeValidationContext Create(AutorizaNfe payload,
                                                            DadosEmissor dadosEmissor,
                                                            UfCode ufCodeEmissor,
                                                            IKeyGenerator<AutorizaNfe> keyGenerator)
        {
            // Arguments are stored unchecked, nulls included.
            return new AutorizacaoNfeValidationContext
            {
                Payload = payload,
                DadosEmissor = dadosEmissor,
                KeyGenerator = keyGenerator,
                UfCodeEmissor = ufCodeEmissor
            };

        }

        public DadosEmissor DadosEmissor { get; private set; }
        public IKeyGenerator<AutorizaNfe> KeyGenerator { get; private set; }
        public AutorizaNfe Payload { get; private set; }
        public UfCode UfCodeEmissor { get; set; }
    }
}
