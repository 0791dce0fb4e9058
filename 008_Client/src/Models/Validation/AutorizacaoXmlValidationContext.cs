/*
 * Bundles an AutorizaXml payload with issuer data and state code, built only through Create;
 * unlike the other authorization contexts it carries no key generator, and only UfCodeEmissor
 * stays publicly settable.
 */
using Client.Models.RequestPayload;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;

namespace Client.Models.Validation
{
    public class AutorizacaoXmlValidationContext
    {

        private AutorizacaoXmlValidationContext()
        {
            
        }

        public static AutorizacaoXmlValidationContext Create(AutorizaXml payload, DadosEmissor dadosEmissor, UfCode ufCodeEmissor)
        {
            return new AutorizacaoXmlValidationContext
            {
                Payload = payload,
                DadosEmissor = dadosEmissor,
                UfCodeEmissor = ufCodeEmissor
            };

        }

        public DadosEmissor DadosEmissor { get; private set; }

        public AutorizaXml Payload { get; private set; }

        public UfCode UfCodeEmissor { get; set; }
    }
}
