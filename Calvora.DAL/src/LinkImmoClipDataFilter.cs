using Calvora.Common;

namespace Calvora.DAL.Entities;

/// <summary>
/// Derives from NorleTroEntity, so it keeps its own Id rather than a composite identifier.
/// </summary>
public class LinkImmoClipDataFilter : NorleTroEntity
{
    public long ImmoClipId { get; set; }
    public long ImmoDataFilterId { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(ImmoClipId))]
    public ImmoClip ImmoClip { get; set; }
    public ImmoDataFilter ImmoDataFilter { get; set; }
}
