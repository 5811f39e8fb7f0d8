/*
 * Stores a start date and an optional end date for the clip given by ClipId. Both setters cut
 * values to whole seconds and keep the DateTime Kind.
 */
using System.Runtime.Serialization;
using Calvora.Common;

namespace Calvora.EvtaVel.Playlist.Clips;

[CopyRestrictions(CopyRestriction.Always, MappingRestriction.Always)]
public class ClipDates : BaseEntity
{
    public long ClipId { get; set; }

    private DateTime startDate;

    public DateTime StartDate
    {
        get => startDate;
        set
        {
            // Rebuilding from its parts drops fractions of a second, so 10:15:30.750 is stored as
            // 10:15:30; passing Kind keeps a UTC or local value marked as such.
            startDate = new DateTime(
                value.Year,
                value.Month,
                value.Day,
                value.Hour,
                value.Minute,
                value.Second,
                value.Kind
            );
        }
    }

    private DateTime? endDate;

    public DateTime? EndDate
    {
        get => endDate;
        set
        {
            // A null end date is stored as null; only non-null values are cut to the second.
            if (value is null)
            {
                endDate = value;
                return;
            }
            endDate = new DateTime(
                value.Value.Year,
                value.Value.Month,
                value.Value.Day,
                value.Value.Hour,
                value.Value.Minute,
                value.Value.Second,
                value.Value.Kind
            );
        }
    }

    [IgnoreDataMember]
    [RelatedEntity(RelationType.Parent, "ClipId")]
    public Clip Clip { get; set; }
}
