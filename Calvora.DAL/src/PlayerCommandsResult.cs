using Calvora.Common;
using System;

namespace Calvora.DAL.Entities;

/// <summary>
/// Report of a player command.
/// </summary>
public partial class PlayerCommandsResult : NorleTroEntity
{
    /// <summary>
    /// Not nullable: every result belongs to exactly one command.
    /// </summary>
    public long CommandId { get; set; }

    public DateTimeOffset Date { get; set; }

    public long ResultCode { get; set; }

    public virtual PlayerCommand Command { get; set; } = null!;
}
