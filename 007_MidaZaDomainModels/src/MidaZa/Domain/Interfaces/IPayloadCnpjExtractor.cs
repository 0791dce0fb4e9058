/*
 * Contract that pulls a CNPJ string out of any payload object.
 */
namespace MidaZa.Domain.Interfaces
{
    public interface IPayloadCnpjExtractor
    {
        string GetCnpj(object payload);
    }
}
