/*
 * Abstract base for display configuration entities that are serialized polymorphically. The JSON
 * carries a "discriminator" property that picks the concrete subclass. The candidate subclasses
 * come from GetAllDisplayTypes, which finds them by reflection and caches them in a static list.
 * Each configuration stores creation and update timestamps and an optional DisplayId that points
 * to its DisplayDefinition. Each subclass reports its display model through the abstract Type
 * property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Calvora.Common;
using Calvora.Common.Hardware.Display;
using Calvora.EvtaVel.Data;
using Newtonsoft.Json;
using NJsonSchema.NewtonsoftJson.Converters;

namespace Calvora.EvtaVel.Display;

/// <summary>
/// The converter reads and writes the "discriminator" property to choose the subclass. KnownType
/// names GetAllDisplayTypes as the method that supplies the allowed types.
/// </summary>
[JsonConverter(typeof(JsonInheritanceConverter), "discriminator")]
[KnownType("GetAllDisplayTypes")]

[CopyRestrictions(CopyRestriction.Never, MappingRestriction.Always)]
public abstract class DisplayConfigBase : BaseEntity, IBaseEntityWithDates
{
    /// <summary>
    /// Null until the first GetAllDisplayTypes call; after that it is returned as is and never
    /// rebuilt.
    /// </summary>
    private static List<Type> _DisplayTypes;

    /// <summary>
    /// Scanned on first call and cached afterwards, so assemblies loaded later are not included.
    /// Only assemblies whose name contains "Calvora" are searched. The result includes the
    /// abstract base itself.
    /// </summary>
    public static IEnumerable<Type> GetAllDisplayTypes()
    {
        if (_DisplayTypes == null)
        {
            List<Type> types = new List<Type>();
            // Enumerates every type defined in each matching assembly, including nested and
            // non-public types. Filtering on assignability alone is why the abstract base is part
            // of the result.
            foreach (TypeInfo t in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.FullName.IndexOf("Calvora") != -1).SelectMany(a => a.DefinedTypes))
            {
                if (typeof(DisplayConfigBase).IsAssignableFrom(t))
                {
                    types.Add(t);
                }
            }
            // The list is filled locally and only then stored in the field.
            _DisplayTypes = types;
        }

        return _DisplayTypes;
    }

    [Calvora.Common.CreationDate]
    public DateTimeOffset CreationDate { get; set; }
    [Calvora.Common.ModificationDate]
    public DateTimeOffset LastUpdate { get; set; }
    public long? DisplayId { get; set; }

    /// <summary>
    /// Left out of data-contract serialization. The relation is resolved through the DisplayId key
    /// named in RelatedEntity.
    /// </summary>
    [IgnoreDataMember]
    [RelatedEntity(RelationType.Requirement, "DisplayId")]
    public DisplayDefinition DisplayDefinition { get; set; }

    /// <summary>
    /// Each concrete configuration fixes its own model value. There is no setter, so serialization
    /// cannot overwrite it.
    /// </summary>
    public abstract EDisplayModel Type { get; }
}
