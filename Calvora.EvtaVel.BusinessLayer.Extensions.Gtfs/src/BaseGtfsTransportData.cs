/*
 * GTFS-based transport data that reports which files its transport messages refer to.
 */
using Calvora.EvtaVel.Data.Transport;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.Playlist.Clips;
using System.Collections.Generic;
using System.Linq;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs
{
    public abstract class BaseGtfsTransportData<RouteDataType, TripDataType, ServiceDisruptionDataType, MessageDataType>
        : TransportData<RouteDataType, TripDataType, ServiceDisruptionDataType, MessageDataType>
    {
        public BaseGtfsTransportData(TransportClip clip) : base(clip)
        {
        }

        public override IDictionary<string, ICollection<object>> GetEntitiesInUse()
        {
            var dictionary = new Dictionary<string, ICollection<object>>();

            // Only messages that are TransportMessage contribute; their files are merged and
            // deduplicated with Distinct, so each file is registered once under the File type's
            // full name.
            foreach (var file in Messages.Where(m => m is TransportMessage).SelectMany(m => (m as TransportMessage)!.Files).Distinct())
            {
                AddEntityUsage(dictionary, typeof(Calvora.EvtaVel.Files.File).FullName, file);
            }

            // With no such messages, the dictionary is returned empty.
            return dictionary;
        }


    }
}
