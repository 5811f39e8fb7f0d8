/*
 * Records one HTTP exchange: its start, end and duration, request and response sizes, status code,
 * method and URL.
 */
using System;

namespace Calvora.EvtaVel.BusinessLayer.Players
{
    public class PlayerHttpLog
    {
        public DateTimeOffset Start { get; set; }

        public DateTimeOffset End { get; set; }

        public TimeSpan Duration { get; set; }

        public long ResponseSize { get; set; }

        public long RequestSize { get; set; }

        public System.Net.HttpStatusCode StatusCode { get; set; }

        public string Method { get; set; }

        public string Url { get; set; }

    }
}
