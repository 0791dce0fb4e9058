/*
 * Exception that carries a RetornoPadraoClient result, so a catch block can read the whole
 * returned object rather than a message.
 */
using System;
using Client.Common.Models;

namespace Client.Common.Exceptions
{
    // ReSharper disable once InconsistentNaming
    public class RetornoPadraoClientException : Exception
    {
        private readonly RetornoPadraoClient _retornoPadraoClient;

        /// <summary>
        /// Calls the parameterless base constructor, so Message is the default exception text and
        /// takes nothing from the payload.
        /// </summary>
        public RetornoPadraoClientException(RetornoPadraoClient RetornoPadraoClient)
        {
            _retornoPadraoClient = RetornoPadraoClient;
        }

        // ReSharper disable once InconsistentNaming
        public RetornoPadraoClient RetornoPadraoClient => _retornoPadraoClient;
    }
}
