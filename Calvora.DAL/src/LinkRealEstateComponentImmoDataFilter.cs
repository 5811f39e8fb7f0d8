/*
 * Pairs a real-estate component with a data filter as an ordinary entity with its own Id; only the
 * component navigation has a relation attribute.
 */
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class LinkRealEstateComponentImmoDataFilter : NorleTroEntity
{
    public long RealEstateComponentId { get; set; }
    public long ImmoDataFilterId { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(RealEstateComponentId))]
    public RealEstateComponent RealEstateComponent { get; set; }

    public ImmoDataFilter ImmoDataFilter { get; set; }
}
