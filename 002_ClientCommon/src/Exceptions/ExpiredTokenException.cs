using System;

namespace Client.Common.Exceptions
{
    /// <summary>
    /// Exception para expirar token
    /// </summary>
    ///  <inheritdoc cref="Exception"/>
    /// <response code="401"> 
    /// Você não tem autorização para realizar a requisição.<br />
    /// Foi informada uma <b>chave de autenticação inválida</b> no header.<br />                
    /// </response>
    public class ExpiredTokenException : Exception
    {
        /// <summary>
        /// Raised when the token is no longer accepted.
        /// </summary>
        public ExpiredTokenException(string message) : base(message)
        {
        }
    }
}
