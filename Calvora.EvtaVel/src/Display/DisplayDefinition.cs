/*
 * Persisted description of one display. It covers the connection (COM port or IP address and
 * port), placement and resolution, rotation, and rendering options. It links to a scenario and a
 * player by id. Location and Size are computed from the stored integer fields and kept out of
 * serialization. Template links, urgent messages and EvtaVel links are component lists that start
 * empty. UrgentMessageActive is derived from the urgent message entries rather than stored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using Calvora.Common;
using Calvora.Common.Hardware.Display;
using Calvora.EvtaVel.Data.Messages;
using Calvora.EvtaVel.Products.Player;

namespace Calvora.EvtaVel.Display;

[CopyRestrictions(CopyRestriction.Never, MappingRestriction.Always)]

public class DisplayDefinition : BaseEntity, IBaseEntityWithDates
{
    public EDisplayModel ComConfig { get; set; }
    public DisplayMode DisplayMode { get; set; }
    public FocusMode FocusMode { get; set; }
    public string ComPort { get; set; }

    /// <summary>
    /// Required by validation. CopyAction.Nothing excludes it from the copy mapping, so a copied
    /// display does not take over this identifier.
    /// </summary>
    [Required(ErrorMessageResourceType = typeof(Calvora.Common.Resources), ErrorMessageResourceName = "Validation_RequiredField")]
    [CopyAction(CopyAction.Nothing)]
    public Guid Guid { get; set; }

    [StringLength(50)]
    public string IpAddress { get; set; }
    public int IpPort { get; set; }

    [Calvora.Common.CreationDate]
    public DateTimeOffset CreationDate { get; set; }
    [Calvora.Common.ModificationDate]
    public DateTimeOffset LastUpdate { get; set; }

    /// <summary>
    /// A new Point is built on each read from PositionX and PositionY. Setting those two properties
    /// is the only way to move the display.
    /// </summary>
    [IgnoreDataMember]
    public Point Location => new Point(PositionX, PositionY);
    public int PositionX { get; set; }
    public int PositionY { get; set; }

    [Required(ErrorMessageResourceType = typeof(Calvora.Common.Resources), ErrorMessageResourceName = "Validation_RequiredField")]
    [StringLength(50)]
    public string Name { get; set; }

    /// <summary>
    /// Built the same way from ResolutionWidth and ResolutionHeight, for example 1920 and 1080
    /// giving a 1920x1080 Size.
    /// </summary>
    [IgnoreDataMember]
    public Size Size => new Size(ResolutionWidth, ResolutionHeight);
    public int ResolutionWidth { get; set; }
    public int ResolutionHeight { get; set; }
    /// <summary>
    /// Validation accepts 0 through 359 inclusive, so 360 is rejected rather than wrapped to 0.
    /// </summary>
    [Range(0, 359)]
    public int Rotation { get; set; }
    public bool SynchronizeContent { get; set; }
    /// <summary>
    /// New displays start active unless this is set to false.
    /// </summary>
    public bool Active { get; set; } = true;

    /// <summary>
    /// Unlike Scenario and Player, this relation is not marked IgnoreDataMember, so the monitoring
    /// configuration is serialized along with the display.
    /// </summary>
    [RelatedEntity(RelationType.Requirement, "Id")]
    public DisplayConfigBase DisplayMonitoringConfiguration { get; set; }

    [IgnoreDataMember]
    [RelatedEntity(RelationType.Requirement, "ScenarioId")]
    public DisplayScenario Scenario { get; set; }

    [IgnoreDataMember]
    [RelatedEntity(RelationType.Requirement, "PlayerId")]
    public PlayerDefinition Player { get; set; }
    /// <summary>
    /// Both ids are non-nullable. Every display therefore carries a scenario id and a player id,
    /// and the Scenario and Player relations are resolved from them.
    /// </summary>
    public long ScenarioId { get; set; }
    public long PlayerId { get; set; }
    public bool IsVirtual { get; set; }
    public byte? RenderMode { get; set; }
    public byte? SubImageInterval { get; set; }
    public decimal? AreaUpdateMaxDiff { get; set; }
    public string SubImageMode { get; set; }
    public bool ForceDithering { get; set; }

    [IgnoreDataMember]
    [RelatedEntityList(RelationType.Component, "Id")]
    public List<DisplayTemplateLink> TemplateLinks { get; set; } = new List<DisplayTemplateLink>();

    [IgnoreDataMember]
    [RelatedEntityList(RelationType.Component, "Id")]
    public List<UrgentMessageConfig> UrgentMessage { get; set; } = new List<UrgentMessageConfig>();
    /// <summary>
    /// True only when the list has at least one entry with Active set. A null list or an empty list
    /// both give false, so callers never see an exception from a missing list.
    /// </summary>
    public bool UrgentMessageActive
    {
        get
        {
            if (UrgentMessage != null && UrgentMessage.Count > 0)
            {
                return UrgentMessage.Where(um => um.Active).Count() > 0;
            }
            else
            {
                return false;
            }
        }
    }
    
    /// <summary>
    /// The only component list here without IgnoreDataMember, so these links are serialized with
    /// the display.
    /// </summary>
    [RelatedEntityList(RelationType.Component, "Id")]
    public List<EvtaVelLink> EvtaVelLinks { get; set; } = new List<EvtaVelLink>();
}
