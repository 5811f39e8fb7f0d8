/*
 * Holds a replaceable delegate for the current local time, defaulting to DateTime.Now.
 */
using System;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs
{
    public static class GtfsDateTimeProvider
    {
        public static Func<DateTime> Now = () => DateTime.Now;
    }
}
