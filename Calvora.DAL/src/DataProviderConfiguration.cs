/*
 * Holds one setting of a data provider as a key and value pair. Key is capped at 255 characters,
 * and Value has no length limit here.
 */
using System.ComponentModel.DataAnnotations;
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class DataProviderConfiguration : NorleTroEntity
{
    [StringLength(255)]
    public string? Key { get; set; }

    public string? Value { get; set; }

    public long DataProviderId { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(DataProviderId))]
    public DataProvider DataProvider { get; set; } = null!;
}
