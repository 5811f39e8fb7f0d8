/*
 * Maps a playlist element to a directory and a template, with optional category filters, and
 * chooses between insert and update before tracking. BeforeTrackAsync looks for a stored clip with
 * the same PlaylistElementId. If one exists, this instance takes its Id, is marked modified and
 * has its filters diffed against the stored ones by DirectoryEntryId. Otherwise the clip and every
 * filter are marked added. Each entity whose state is set here is appended to the caller's changes
 * list.
 */
using System.ComponentModel.DataAnnotations;
using Calvora.Common;
using EntityState = Calvora.Common.EntityState;
using Microsoft.EntityFrameworkCore;

namespace Calvora.DAL.Entities;

public class DirectoryClip : NorleTroEntity
{
    public DirectoryClip()
    {
        DirectoryClipCategoryFilters = new HashSet<DirectoryClipCategoryFilter>();
    }
    
    public long PlaylistElementId { get; set; }
    
    public long DirectoryId { get; set; }
    
    public long TemplateId { get; set; }

    public bool UseCategoryFilter { get; set; }
    
    [RelatedEntity(RelationType.Requirement, nameof(DirectoryId))]
    public Directory? Directory { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(TemplateId))]
    public Template? Template { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(PlaylistElementId))]
    public PlaylistElement PlaylistElement { get; set; } = null!;
    
    [RelatedEntityList(RelationType.Child, nameof(Id))]
    public ICollection<DirectoryClipCategoryFilter> DirectoryClipCategoryFilters { get; set; }

    public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
    {
        // The stored filters are loaded with the clip because the diff below compares them against
        // this instance's filters.
        var clip = await context.DirectoryClips.Include(s => s.DirectoryClipCategoryFilters)
            .FirstOrDefaultAsync(m => m.PlaylistElementId == PlaylistElementId)
            .ConfigureAwait(false);
        
        if (clip is not null)
        {
            context.Detach(this);
            
            var changed = new List<DirectoryClipCategoryFilter>();
            
            // Stored filters whose DirectoryEntryId is absent from the incoming filters are marked
            // deleted. With stored entries {1, 2} and incoming {2, 3}, only entry 1 is deleted.
            foreach (var filter in clip.DirectoryClipCategoryFilters.Where(db => !DirectoryClipCategoryFilters.Any(l =>  l.DirectoryEntryId == db.DirectoryEntryId)))
            {
                filter.EntityState = EntityState.Deleted;
                    
                changes.Add(filter);
                    
                changed.Add(filter);
            }
            
            // Taking the stored Id makes the modified state apply to the existing row rather than
            // create a new one.
            Id = clip.Id;
            
            EntityState = EntityState.Modified;
            
            changes.Add(this);
            
            // Incoming filters that have no stored match are added, like entry 3 in the example. A
            // matching one that was not just marked deleted, like entry 2, is detached, so it is
            // neither inserted again nor updated.
            foreach (var filter in DirectoryClipCategoryFilters.ToList())
            {                
                if (!clip.DirectoryClipCategoryFilters.Any(db => db.DirectoryEntryId == filter.DirectoryEntryId))
                {
                    filter.EntityState = EntityState.Added;
                    
                    changes.Add(filter);
                }
                else if (!changed.Contains(filter))
                {
                    // Uses the EF Core state enum by its full name because EntityState in this
                    // file is aliased to Calvora.Common.EntityState.
                    context.Entry(filter).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                }
            }
            
            return;
        }
        
        EntityState = EntityState.Added;
            
        changes.Add(this);
            
        foreach (var place in DirectoryClipCategoryFilters)
        {
            place.EntityState = EntityState.Added;
                    
            changes.Add(place);
        }
    }
}
