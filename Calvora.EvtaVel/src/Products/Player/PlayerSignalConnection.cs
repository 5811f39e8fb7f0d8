/*
 * Records one signal-client connection of a player, with its client type and id, connect time,
 * last-seen time and optional disconnect time.
 */
using Calvora.Common;
using System;

namespace Calvora.EvtaVel.Products.Player
{
    [CopyRestrictions(CopyRestriction.Never, MappingRestriction.NoRestriction)]
    public class PlayerSignalConnection : BaseEntity, ISignalConnection
    {
        public SignalClientType ClientType { get; set; }

        public string? ClientId { get; set; }

        public DateTimeOffset ConnectionDate { get; set; }

        public DateTimeOffset? DisconnectionDate { get; set; }

        public DateTimeOffset LastSeenDate { get; set; }

        public long PlayerId { get; set; }

        /// <summary>
        /// The explicit ISignalConnection.Id forwards to the base entity's Id, so both names read
        /// and write the same value.
        /// </summary>
        long ISignalConnection.Id { get => base.Id; set => base.Id = value; }
    }
}
