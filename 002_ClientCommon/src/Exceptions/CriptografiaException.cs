/*
 * Exception that carries a message and, through its second constructor, the exception that caused
 * it.
 */
using System;

namespace Client.Common.Exceptions
{
    public class CriptografiaException : Exception
    {
        public CriptografiaException(string mensagem)
            : base(mensagem)
        {
        }

        /// <summary>
        /// Keeps the cause as InnerException so its stack trace survives the rethrow.
        /// </summary>
        public CriptografiaException(string mensagem, Exception ex)
            : base(mensagem, ex)
        {
        }
    }
}
