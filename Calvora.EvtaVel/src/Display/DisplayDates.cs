/*
 * Holds one start time and an optional end time for a display template link. Both setters rebuild
 * the value from its parts down to whole seconds. This drops fractional seconds but keeps the
 * DateTimeKind.
 */
using System;
using System.Runtime.Serialization;
using Calvora.Common;
using Calvora.EvtaVel.Data;

namespace Calvora.EvtaVel.Display;

[CopyRestrictions(CopyRestriction.Never, MappingRestriction.Always)]

public class DisplayDates : BaseEntity
{
    private DateTime startDate;

    private DateTime? endDate;

    public long DisplayTemplateLinkId { get; set; }
    public DateTime StartDate
    {
        get => startDate;
        // Example: 10:15:30.750 is stored as 10:15:30.000, so stored times compare equal at second
        // precision.
        set => startDate = new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, value.Second, value.Kind);
    }
    public DateTime? EndDate
    {
        get => endDate;
        set
        {
            // Null clears the end date. The branch is needed because the else path reads
            // value.Value, which cannot be done on null.
            if (value == null)
            {
                endDate = value;
            }
            else
            {
                endDate = new DateTime(value.Value.Year, value.Value.Month, value.Value.Day, value.Value.Hour, value.Value.Minute, value.Value.Second, value.Value.Kind);
            }
        }
    }

    [IgnoreDataMember]
    [RelatedEntity(RelationType.Requirement, "DisplayTemplateLinkId")]
    public DisplayTemplateLink DisplayTemplateLink { get; set; }
}
