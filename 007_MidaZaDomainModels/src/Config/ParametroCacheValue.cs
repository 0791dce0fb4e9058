/*
 * A CacheValueBase entry holding a Titulo and Valor string pair.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Config
{
    [ExcludeFromCodeCoverage]
    public class ParametroCacheValue : CacheValueBase
    {
        public ParametroCacheValue()
        {
        }

        /// <summary>
        /// Passes syncTime on to the CacheValueBase constructor. The parameterless form relies on
        /// the base's parameterless constructor instead.
        /// </summary>
        public ParametroCacheValue(DateTimeOffset syncTime)
            : base(syncTime)
        {
        }

        public string Titulo { get; set; }

        public string Valor { get; set; }
    }
}
