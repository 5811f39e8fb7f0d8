/*
 * Models one display of a player: geometry, rendering options, device configurations and child
 * collections. Before the entity is tracked, BeforeTrackAsync compares the incoming preview links
 * and e-ink configuration with the stored display. It then adds each one to the change list as
 * Added, Modified or Deleted.
 */
using Calvora.Common;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using EntityState = Calvora.Common.EntityState;

namespace Calvora.DAL.Entities;

public partial class PlayerDisplay : NorleTroEntity
{
    /// <summary>
    /// Every child collection starts empty, so a new display has no null collections;
    /// BeforeTrackAsync enumerates PlayerDisplayPreviewLinks without checking it for null.
    /// </summary>
    public PlayerDisplay()
    {
        DisplayConfigCzledcurrentValues = new HashSet<DisplayConfigCzledcurrentValues>();
        DisplayConfigWatchdogCurrentValues = new HashSet<DisplayConfigWatchdogCurrentValues>();
        DisplayConfigLedNetcurrentValues = new HashSet<DisplayConfigLedNetcurrentValues>();
        DisplayConfigTelestecurrentValues = new HashSet<DisplayConfigTelestecurrentValues>();
        PlayerDisplayTemplates = new HashSet<PlayerDisplayTemplate>();
        PlayerDisplayPreviewLinks = new HashSet<PlayerDisplayPreviewLink>();
        PlayerDisplayScreenshots = new HashSet<PlayerDisplayScreenshot>();
        PlayerUrgentMessageConfigs = new HashSet<PlayerUrgentMessageConfig>();
    }

    public long? PlayerId { get; set; }

    public byte Active { get; set; }

    public string? Name { get; set; }

    public string? Guid { get; set; }

    public byte? ConfigurationType { get; set; }

    public byte? PortType { get; set; }

    public string? Ipaddress { get; set; }

    public int? Port { get; set; }

    public int ResolutionWidth { get; set; }

    public int ResolutionHeight { get; set; }

    public int X { get; set; }

    public int Y { get; set; }

    /// <summary>
    /// Re-declares the inherited Deleted flag; both accessors pass straight through to the base
    /// member.
    /// </summary>
    public new bool Deleted
    {
        get { return base.Deleted; }
        set { base.Deleted = value; }
    }

    public short Rotation { get; set; }

    public byte DisplayMode { get; set; }

    public byte FocusMode { get; set; }

    public bool SynchronizeContent { get; set; }

    public bool IsVirtual { get; set; }

    [CreationDate]
    public DateTimeOffset CreationDate { get; set; }

    [ModificationDate]
    public DateTimeOffset LastUpdate { get; set; }

    public long? ScenarioId { get; set; }

    public byte? RenderMode { get; set; }

    public byte? SubImageInterval { get; set; }

    public decimal? AreaUpdateMaxDiff { get; set; }

    /// <summary>
    /// Limited to 8 non-Unicode characters in the store.
    /// </summary>
    [Unicode(false)]
    [StringLength(8)]
    public string? SubImageMode { get; set; }

    public bool ForceDithering { get; set; }

    [RelatedEntity(RelationType.Requirement, "PlayerId")]
    public virtual Player? Player { get; set; }

    [RelatedEntity(RelationType.Requirement, "ScenarioId")]
    public virtual DisplayScenario? Scenario { get; set; }

    [RelatedEntity(RelationType.Requirement, "Id", false)]
    public virtual PlayerDisplayBrightSignConfigurations? PlayerDisplayBrightSignConfigurations { get; set; }

    [RelatedEntity(RelationType.Requirement, "Id", false)]
    public virtual PlayerDisplayDigitalViewEInkConfigurations? PlayerDisplayDigitalViewEInkConfigurations { get; set; }

    [RelatedEntityList(RelationType.Child, "Id", false)]
    public virtual DisplayConfigCzled? DisplayConfigCzled { get; set; }

    [RelatedEntityList(RelationType.Child, "Id", false)]
    public virtual ICollection<DisplayConfigCzledcurrentValues> DisplayConfigCzledcurrentValues { get; set; }

    [RelatedEntityList(RelationType.Child, "Id", false)]
    public virtual DisplayConfigWatchdog? DisplayConfigWatchdog { get; set; }

    public virtual DisplayConfigLedNet? DisplayConfigLedNet { get; set; }

    [RelatedEntityList(RelationType.Child, "Id", false)]
    public virtual ICollection<DisplayConfigWatchdogCurrentValues> DisplayConfigWatchdogCurrentValues { get; set; }

    public virtual ICollection<DisplayConfigLedNetcurrentValues> DisplayConfigLedNetcurrentValues { get; set; }

    public virtual ICollection<DisplayConfigTelestecurrentValues> DisplayConfigTelestecurrentValues { get; set; }

    [RelatedEntityList(RelationType.Child, "Id", false)]
    public virtual ICollection<PlayerDisplayTemplate> PlayerDisplayTemplates { get; set; }

    [RelatedEntityList(RelationType.Child, "Id", false)]
    public virtual ICollection<PlayerDisplayScreenshot> PlayerDisplayScreenshots { get; set; }

    public virtual ICollection<PlayerUrgentMessageConfig> PlayerUrgentMessageConfigs { get; set; }

    [RelatedEntityList(RelationType.Child, "Id", false)]
    public virtual ICollection<PlayerDisplayPreviewLink> PlayerDisplayPreviewLinks { get; set; }

    // Trata de relacionar con los display preview link.
    public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
    {
        // Loads the stored copy of this display by Id, with its preview links and e-ink
        // configuration, as the baseline for the comparison below.
        var originalDisplay = await context.PlayerDisplay
            .Include(s => s.PlayerDisplayPreviewLinks)
            .Include(s => s.PlayerDisplayDigitalViewEInkConfigurations)
            .FirstOrDefaultAsync(m => m.Id == Id)
            .ConfigureAwait(false);

        // A null result means the display is not stored yet, so every child goes in as new (the
        // else branch).
        if (originalDisplay != null)
        {
            // Records the stored links marked Deleted here, so the next loop does not also send an
            // update for them.
            var processed = new List<PlayerDisplayPreviewLink>();
            // Picks stored links whose LinkId is missing from the incoming set, or present there
            // but marked Deleted. For example, stored A and B with incoming B and C: A is deleted
            // here, B is updated and C is added in the next loop.
            foreach (var db in originalDisplay.PlayerDisplayPreviewLinks.Where(db => !PlayerDisplayPreviewLinks.Any(l => l.LinkId == db.LinkId) || PlayerDisplayPreviewLinks.Any(l => l.LinkId == db.LinkId && l.EntityState == EntityState.Deleted)))
            {
                db.EntityState = EntityState.Deleted;
                changes.Add(db);
                processed.Add(db);
            }

            // ToList takes a snapshot so the loop reads a fixed list while it changes entity
            // states.
            foreach (var link in PlayerDisplayPreviewLinks.ToList())
            {
                // Incoming and stored links are matched by LinkId, not by Id.
                var b = originalDisplay.PlayerDisplayPreviewLinks.FirstOrDefault(db => db.LinkId == link.LinkId);
                // No stored match means the link is new to this display.
                if (b == null)
                {
                    link.EntityState = EntityState.Added;
                    changes.Add(link);
                }
                else if (!processed.Contains(b))
                {
                    // Detached first so the context is not tracking this instance when its Id is
                    // set to the stored row's key, which belongs to the copy loaded above. Once it
                    // has that Id, the update targets the existing row.
                    context.Entry(link).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                    link.EntityState = EntityState.Modified;
                    link.Id = b.Id;
                    changes.Add(link);
                }
            }

            // The e-ink configuration is updated if the stored display already has one; otherwise
            // it is inserted.
            if (PlayerDisplayDigitalViewEInkConfigurations != null)
            {
                PlayerDisplayDigitalViewEInkConfigurations.EntityState = originalDisplay.PlayerDisplayDigitalViewEInkConfigurations != null
                    ? EntityState.Modified
                    : EntityState.Added;
                changes.Add(PlayerDisplayDigitalViewEInkConfigurations);
            }
        }
        else
        {
            // With no stored display, nothing can match, so every preview link is added.
            foreach (var preview in PlayerDisplayPreviewLinks)
            {
                preview.EntityState = EntityState.Added;
                changes.Add(preview);
            }
            if (PlayerDisplayDigitalViewEInkConfigurations != null)
            {
                PlayerDisplayDigitalViewEInkConfigurations.EntityState = EntityState.Added;
                changes.Add(PlayerDisplayDigitalViewEInkConfigurations);
            }
        }
    }
}
