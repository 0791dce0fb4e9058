using System;

namespace Client.Common.Exceptions
{
    /// <summary>
    /// Exception para excesso de chamadas na API
    /// </summary>
    ///  <inheritdoc cref="Exception"/>
    /// <response code="429"> 
    /// Foi excedido o limite de requisições permitidas para o seu perfil de acesso, por este motivo foi bloqueado seu acesso temporariamente, para liberar o acesso novamente aguarde o tempo informado no campo Retry-After do HEADER da resposta. 
    /// É importante ressaltar que o trânsito continua normal, apenas os erros estão sendo validados pelo porteiro. Atualmente o limite é de 1500 requisições por minuto por token de acesso/ip.
    /// </response>
    public class TooManyRequestsException : Exception
    {
        /// <summary>
        /// Raised when the API answers 429. Callers should wait before retrying.
        /// </summary>
        public TooManyRequestsException(string message) : base(message)
        {
        }
    }
}
