using MidaZa.Domain.Models.Config;

namespace MidaZa.Domain.Interfaces.SefazXml
{
    /// <summary>
    /// Builds the access key of a document from its request; contravariant, so a generator of a
    /// base request serves the derived requests too.
    /// </summary>
    public interface IKeyGenerator<in TPayload>
    {
        string GenerateKeyNF(TPayload payload, DataEmissor dataEmissor);

        int GetVerificationCode(string partialKey);
    }
}
