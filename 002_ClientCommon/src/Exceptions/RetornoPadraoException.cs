/*
 * Exception that carries a RetornoPadrao object to the catching code; its Message stays the
 * framework default.
 */
using MidaZa.Domain.Models;
using System;

namespace Client.Common.Exceptions
{
    public class RetornoPadraoException : Exception
    {
        public RetornoPadraoException(RetornoPadrao retornoPadrao)
        {
            RetornoPadrao = retornoPadrao;
        }

        public RetornoPadrao RetornoPadrao { get; private set; }
    }
}
