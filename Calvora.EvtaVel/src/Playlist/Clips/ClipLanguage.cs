/*
 * Ties a language code and an integer Order to a clip by ClipId; its Clip reference, unlike its
 * siblings', lacks IgnoreDataMember.
 */
using Calvora.Common;

namespace Calvora.EvtaVel.Playlist.Clips;

[CopyRestrictions(CopyRestriction.Always, MappingRestriction.Always)]
public class ClipLanguage : BaseEntity
{
    public long ClipId { get; set; }
    public string LanguageCode { get; set; }
    public int Order { get; set; }

    [RelatedEntity(RelationType.Parent, "ClipId")]
    public Clip Clip { get; set; }
}
