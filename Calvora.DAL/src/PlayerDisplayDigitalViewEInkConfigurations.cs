/*
 * Holds the refresh interval, in seconds, for one DigitalView e-ink display; the display looks it
 * up through the key named Id.
 */
using Calvora.Common;
using System;

namespace Calvora.DAL.Entities;

public partial class PlayerDisplayDigitalViewEInkConfigurations : NorleTroEntity, INorleTroEntityWithDates
{
    public int DisplayRefreshRateSeconds { get; set; }

    [CreationDate]
    public DateTimeOffset CreationDate { get; set; }

    [ModificationDate]
    public DateTimeOffset LastUpdate { get; set; }

    [RelatedEntity(RelationType.Requirement, "Id", false)]
    public virtual PlayerDisplay Display { get; set; }
}
