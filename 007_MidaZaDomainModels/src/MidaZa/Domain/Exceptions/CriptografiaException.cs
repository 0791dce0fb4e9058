/*
 * Exception with a message, built with or without an inner exception, both passed straight to the
 * base.
 */
using System;

namespace MidaZa.Domain.Exceptions
{
    public class CriptografiaException : Exception
    {
        public CriptografiaException(string mensagem)
            : base(mensagem)
        {
        }

        public CriptografiaException(string mensagem, Exception ex)
            : base(mensagem, ex)
        {
        }
    }
}
