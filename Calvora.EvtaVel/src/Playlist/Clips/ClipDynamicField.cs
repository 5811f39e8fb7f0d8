/*
 * Links a dynamic field value to its owning clip by ClipId, with the Clip reference kept out of
 * data-contract serialization.
 */
using System.Runtime.Serialization;
using Calvora.Common;
using Calvora.EvtaVel.Template;

namespace Calvora.EvtaVel.Playlist.Clips;

[CopyRestrictions(CopyRestriction.Always, MappingRestriction.Always)]
public class ClipDynamicField : DynamicFieldValue
{
    public long ClipId { get; set; }

    [IgnoreDataMember]
    [RelatedEntity(RelationType.Parent, "ClipId")]
    public Clip Clip { get; set; }
}
