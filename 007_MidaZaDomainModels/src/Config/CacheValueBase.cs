/*
 * Stamps each cached value with a sync time fixed when it is built. The time is either the current
 * time passed through ToOfficialBrasilStandardTime or a value the caller supplies.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using MidaZa.Domain.Extensions;

namespace MidaZa.Domain.Models.Config
{
    [ExcludeFromCodeCoverage]
    public class CacheValueBase
    {
        public CacheValueBase()
        {
            SyncTime = DateTimeOffset.Now.ToOfficialBrasilStandardTime();
        }
        public CacheValueBase(DateTimeOffset syncTime)
        {
            SyncTime = syncTime;
        }
        /// <summary>
        /// The private setter means only the two constructors ever assign SyncTime.
        /// </summary>
        public DateTimeOffset SyncTime { get; private set; }
    }
}
