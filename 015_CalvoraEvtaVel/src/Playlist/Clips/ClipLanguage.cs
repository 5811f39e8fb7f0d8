using Calvora.Common;

namespace Calvora.EvtaVel.Playlist.Clips;

[CopyRestrictions(CopyRestriction.Set, MappingRestriction.AutoMap)]
public class ClipLanguage : BaseEntity
{
    public long ClipId { get; set; }
    public string LanguageCode { get; set; }
    public int Order { get; set; }

    /// <summary>
    /// Unlike the other clip links, this back-reference has no IgnoreDataMember.
    /// </summary>
    [RelatedEntity(RelationType.ParentToChild, "ClipId")]
    public Clip Clip { get; set; }
}
