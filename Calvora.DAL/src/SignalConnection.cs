/*
 * Records one client connection: a client type byte, a client id, an optional player link through
 * PlayerId, connect and last-seen times, and a nullable disconnection time.
 */
using System;
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class SignalConnection : NorleTroEntity
{
    public byte ClientType { get; set; }
    
    public string ClientId { get; set; }
    
    public long? PlayerId { get; set; }
    
    public DateTimeOffset ConnectionDate { get; set; }
    
    public DateTimeOffset? DisconnectionDate { get; set; }

    [RelatedEntity(RelationType.Requirement, "PlayerId", false)]
    public Player Player { get; set; }
    
    public DateTimeOffset LastSeenDate { get; set; }
}
