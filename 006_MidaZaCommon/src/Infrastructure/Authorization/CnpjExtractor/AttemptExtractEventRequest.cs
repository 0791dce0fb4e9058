/*
 * Reads the issuer CNPJ from an event payload as the 14 characters after the first six of its
 * access key chNFe. A key shorter than 20 characters throws.
 */
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;

namespace MidaZa.Common.Infrastructure.Authorization.CnpjExtractor
{
    public class AttemptExtractEventRequest : IPayloadCnpjExtractor
    {
        public string? GetCnpj(object? payload)
        {
            if (payload is null) return null;
            var jobject = JsonConvertHelper.Deserialize<EventRequestBase>(payload.ToString());
            return jobject?.chNFe?.Substring(6, 14);
        }
    }
}
