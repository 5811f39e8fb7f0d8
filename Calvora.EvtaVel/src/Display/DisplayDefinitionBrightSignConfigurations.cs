/*
 * Network and output settings stored for one display. Validation requires resolution, color space,
 * depth, network card, IP address type, timezone and time server. Each has a maximum length, and
 * an empty value fails the Required check. The static network fields (IP address, subnet mask,
 * broadcast, gateway and two DNS servers) are optional. Creation and update times follow the
 * common dated-entity convention.
 */
using System.ComponentModel.DataAnnotations;
using Calvora.Common;
using Calvora.EvtaVel.Data;

namespace Calvora.EvtaVel.Display;

[CopyRestrictions(CopyRestriction.Never, MappingRestriction.Always)]

public class DisplayDefinitionBrightSignConfigurations : BaseEntity, IBaseEntityWithDates
{
    [Calvora.Common.CreationDate]
    public System.DateTimeOffset CreationDate { get; set; }
    [Calvora.Common.ModificationDate]
    public System.DateTimeOffset LastUpdate { get; set; }
    /// <summary>
    /// Twenty characters leaves room for a width-by-height text such as "1920x1080".
    /// </summary>
    [StringLength(20)]
    [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
    public string Resolution { get; set; }
    [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
    [StringLength(8)]
    public string ColorSpace { get; set; }
    [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
    [StringLength(8)]
    public string Depth { get; set; }
    [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
    [StringLength(8)]
    public string NetworkCard { get; set; }
    [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
    [StringLength(8)]
    public string IpAddressType { get; set; }
    [StringLength(15)]
    public string IpAddress { get; set; }
    [StringLength(15)]
    public string SubnetMask { get; set; }
    [StringLength(15)]
    public string Broadcast { get; set; }
    [StringLength(15)]
    public string Gateway { get; set; }
    [StringLength(15)]
    public string Dns1 { get; set; }
    [StringLength(15)]
    public string Dns2 { get; set; }
    [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
    [StringLength(20)]
    public string Timezone { get; set; }
    [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
    [StringLength(60)]
    public string TimeServer { get; set; }

    /// <summary>
    /// The relation is keyed on this entity's own Id rather than a separate foreign-key property.
    /// It is not marked IgnoreDataMember, so the display is serialized with these settings.
    /// </summary>
    [RelatedEntity(RelationType.Requirement, nameof(Id), false)]
    public DisplayDefinition Display { get; set; }
}
