/*
 * Contract that hands out an authenticate handler chosen by a type string.
 */
namespace MidaZa.Common.Infrastructure.HttpClientEvo.Interfaces
{
    public interface IAuthenticateHandlerFactory
    {
        IAuthenticateHandler CreateHandler(string handlerType);
    }
}
