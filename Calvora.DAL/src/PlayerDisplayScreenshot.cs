/*
 * Records one screenshot taken by a player, optionally tied to a specific display. It also holds
 * the file extension, capture and server times, storage instance and hash.
 */
using Calvora.Common;
using System;
using System.ComponentModel.DataAnnotations;

namespace Calvora.DAL.Entities;

/// <summary>
/// Screenshots taken by a player.
/// </summary>
public partial class PlayerDisplayScreenshot : NorleTroEntity
{
    public Guid Guid { get; set; }

    public long PlayerId { get; set; }

    /// <summary>
    /// Nullable, so a screenshot can belong to the player alone and to no display.
    /// </summary>
    public long? PlayerDisplayId { get; set; }

    public DateTimeOffset DateTime { get; set; }

    /// <summary>
    /// Stored next to DateTime, so the player's capture time and the server time are both kept.
    /// </summary>
    public DateTimeOffset ServerTime { get; set; }

    public string FileExtension { get; set; }

    /// <summary>
    /// Passes straight through to the inherited Deleted flag.
    /// </summary>
    public new bool Deleted
    {
        get { return base.Deleted; }
        set { base.Deleted = value; }
    }

    public short Rotation { get; set; }

    public byte StorageInstanceId { get; set; }

    /// <summary>
    /// Capped at 32 bytes.
    /// </summary>
    [MaxLength(32)]
    public byte[] Hash { get; set; }

    public bool OnDemand { get; set; }

    [RelatedEntity(RelationType.Requirement, "PlayerId")]
    public virtual Player Player { get; set; }

    [RelatedEntity(RelationType.Requirement, "PlayerDisplayId")]
    public virtual PlayerDisplay PlayerDisplay { get; set; }
}
