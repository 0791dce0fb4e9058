/*
 * Holds one settable TimeSpan, RecurrencePeriod, and nothing else.
 */
using System;

namespace Client.HostedServices.Configuration
{
    public class Cycles
    {
        public TimeSpan RecurrencePeriod { get; set; }
    }
}
