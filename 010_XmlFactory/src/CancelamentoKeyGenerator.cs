/*
 * Builds the cancellation event key as plain text: the event type, then the referenced access key
 * from payload.GetChave(), then the fixed suffix "01", with no check digit. GetVerificationCode
 * therefore throws, and any failure in building the key is wrapped in InvalidOperationException.
 */
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload.Cancelamento;
using System;

namespace XmlFactory
{
    public class CancelamentoKeyGenerator
        : IKeyGenerator<DadosCancelamento>
    {
        public string GenerateKeyNF(DadosCancelamento payload, DataEmissor dataEmissor)
        {
            try
            {
                string keyDigits = $"{payload.TpEvento}{payload.GetChave()}01";
                return keyDigits;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Fail to generate cancelamento key", ex);
            }
        }

        public int GetVerificationCode(string partialKey)
        {
            throw new NotSupportedException("Verification code is not used for cancelamento key");
        }
    }
}
