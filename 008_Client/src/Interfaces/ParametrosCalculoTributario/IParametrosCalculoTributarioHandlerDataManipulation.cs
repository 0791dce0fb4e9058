/*
 * Persists one string value synchronously and returns nothing.
 */
namespace Client.Interfaces.ParametrosCalculoTributario
{
    public interface IParametrosCalculoTributarioHandlerDataManipulation
    {
        void Save(string value);
    }
}
