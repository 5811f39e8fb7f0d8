/*
 * Holds a command queued for a player, with its payload, parameters, recurrence, start time and
 * state. It also holds the set of result reports that the player sends back for it.
 */
using Calvora.Common;
using System;
using System.Collections.Generic;

namespace Calvora.DAL.Entities;

public partial class PlayerCommand : NorleTroEntity, INorleTroEntityWithDates
{
    /// <summary>
    /// Starts with an empty result set, so results can be added to a new command without a null
    /// check.
    /// </summary>
    public PlayerCommand()
    {
        PlayerCommandsResults = new HashSet<PlayerCommandsResult>();
    }

    public long? PlayerId { get; set; }

    public int? State { get; set; }

    public string? CommandData { get; set; }

    public string? Parameters { get; set; }

    public string? Recurrence { get; set; }

    public DateTime? StartDate { get; set; }

    [CreationDate]
    public DateTimeOffset CreationDate { get; set; }

    [ModificationDate]
    public DateTimeOffset LastUpdate { get; set; }

    /// <summary>
    /// Re-declares the inherited Deleted flag on this class; reads and writes go straight to the
    /// base member.
    /// </summary>
    public new bool Deleted
    {
        get { return base.Deleted; }
        set { base.Deleted = value; }
    }

    public bool UseUtcTime { get; set; }

    public virtual ICollection<PlayerCommandsResult> PlayerCommandsResults { get; set; }
}
