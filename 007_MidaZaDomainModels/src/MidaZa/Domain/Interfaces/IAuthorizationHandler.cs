/*
 * Contract that checks an auth token value together with the caller's address and a CNPJ,
 * returning an AuthorizationResponse.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.Primitives;
using MidaZa.Domain.Models;

namespace MidaZa.Domain.Interfaces
{
    public interface IAuthorizationHandler
    {
        Task<AuthorizationResponse> AuthorizeAsync(StringValues authTokenValue, string callerSourceAddress, string cnpj);
    }
}
