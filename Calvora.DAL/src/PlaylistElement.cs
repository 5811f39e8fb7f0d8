/*
 * Maps one playlist element row and its related clip and child entities, and prepares a whole
 * incoming element graph for saving. BeforeTrackAsync compares that graph with the stored row and
 * its five child collections, read through the given context. It records each entity to be saved
 * in the shared changes list, with the state to save it in. When a stored row exists, stored
 * children missing from the incoming sets are marked Deleted first. Then some nested collections
 * and the element itself are detached, the element is marked Modified, and each incoming child is
 * marked Added or Modified, or only detached. With no stored row, the element and all its children
 * are marked Added.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Calvora.Common;
using EntityState = Calvora.Common.EntityState;
using Microsoft.EntityFrameworkCore;

namespace Calvora.DAL.Entities;

/// <summary>
/// The relation attributes classify each navigation as Requirement, Component or Child, and the
/// child lists name Id as their linking property. Only the five collections set up in the
/// constructor, and three of the components, are handled by BeforeTrackAsync.
/// </summary>
public class PlaylistElement : NorleTroEntity, INorleTroEntityWithDates
{
    /// <summary>
    /// These five collections are the ones BeforeTrackAsync loops over without null checks, so they
    /// must stay non-null. ExternalDataClips and ReferenceClips start null and are read only
    /// through null-conditional access.
    /// </summary>
    public PlaylistElement()
    {
        this.ClipDynamicInputValues = new HashSet<ClipDynamicInputValue>();
        this.PlaylistElementsFontFamilies = new HashSet<PlaylistElementsFontFamilies>();
        this.PlaylistElementLanguages = new HashSet<PlaylistElementLanguage>();
        this.LinkClipRecurrenceOptions = new HashSet<LinkClipRecurrenceOption>();
        this.PlaylistElementDates = new HashSet<PlaylistElementDates>();
    }
    
    /// <summary>
    /// NotMapped keeps this and Template out of the table mapping, so they are never read from or
    /// written to the row.
    /// </summary>
    [NotMapped]
    public long TemplateId { get; set; }
    
    [NotMapped]
    public Template Template { get; set; }

    /// <summary>
    /// Nullable so the element can exist without a playlist, and BeforeTrackAsync may clear it when
    /// AllowPlaylistNull is set.
    /// </summary>
    public long? PlaylistId { get; set; }
    public int Type { get; set; }
    public byte? SubType { get; set; }
    public bool Active { get; set; }
    public int Position { get; set; }
    public int? Playlength { get; set; }
    public decimal? TransitionLength { get; set; }

    public byte TransitionType { get; set; }

    [CreationDate]
    public DateTimeOffset CreationDate { get; set; }

    [ModificationDate]
    public DateTimeOffset LastUpdate { get; set; }

    public byte? UnindexedClipData { get; set; }

    public string ClipTitle { get; set; }

    public byte? PlayFullScreen { get; set; }

    public byte? IsDefaultClip { get; set; }

    public byte? DoesNotEnd { get; set; }

    public int Priority { get; set; }
    public byte ShuffleData { get; set; }
    public long? DataProviderId { get; set; }

    public byte? LanguageTransitionType { get; set; }
    public decimal? LanguageTransitionLength { get; set; }

    public byte Volume { get; set; }
    public bool DataPagingUsePagingAsPlaylength { get; set; }
    public int DataPagingPagePlaylength { get; set; }
    public int DataPagingAdditionalPlaylengthPerElement { get; set; }
    public long ExceptionCount { get; set; }
    public DateTime? FirstAlertSentDateTime { get; set; }

    /// <summary>
    /// A public static flag shared by every instance, so setting it changes how every element
    /// tracked afterwards treats PlaylistId. While it is false, PlaylistId is never touched.
    /// </summary>
    public static bool AllowPlaylistNull = false;
    
    [RelatedEntity(RelationType.Requirement)]
    public Playlist Playlist { get; set; }

    /// <summary>
    /// nameof(DataProviderId) names the scalar property that links this navigation to DataProvider.
    /// </summary>
    [RelatedEntity(RelationType.Requirement, nameof(DataProviderId))]
    public DataProvider DataProvider { get; set; }

    [RelatedEntity(RelationType.Component)] public FileClip FileClip { get; set; }

    [RelatedEntity(RelationType.Component)] public MessageClip MessageClip { get; set; }

    [RelatedEntity(RelationType.Component)] public WebPageClip WebPageClip { get; set; }

    [RelatedEntity(RelationType.Component)] public GoogleClip GoogleClip { get; set; }

    [RelatedEntity(RelationType.Component)] public Office365Clip Office365Clip { get; set; }

    [RelatedEntity(RelationType.Component)] public ImmoClip ImmoClip { get; set; }

    [RelatedEntity(RelationType.Component)] public WeatherClip WeatherClip { get; set; }

    [RelatedEntity(RelationType.Component)] public TemplateClip TemplateClip { get; set; }

    [RelatedEntity(RelationType.Component)] public InputSourceClip InputSourceClip { get; set; }

    [RelatedEntity(RelationType.Component)] public LiveStreamClip LiveStreamClip { get; set; }

    [RelatedEntity(RelationType.Component)] public PlaylistSourceClip PlaylistSourceClip { get; set; }

    /// <summary>
    /// Reconciled against the stored row by InputFieldId, not by Id.
    /// </summary>
    [RelatedEntityList(RelationType.Child, nameof(Id))]
    public ICollection<ClipDynamicInputValue> ClipDynamicInputValues { get; set; }
    /// <summary>
    /// Only the first item's ExternalDataClipParkingSettings gets special handling before saving.
    /// </summary>
    [RelatedEntityList(RelationType.Child, nameof(Id))]
    public ICollection<ExternalDataClip> ExternalDataClips { get; set; }

    [RelatedEntity(RelationType.Component)] public DirectoryClip DirectoryClip { get; set; }

    [RelatedEntity(RelationType.Component)] public ScheduleClip ScheduleClip { get; set; }

    [RelatedEntity(RelationType.Component)] public OutlookCalendarClip OutlookCalendarClip { get; set; }
    
    [RelatedEntity(RelationType.Component)] public TransportClip TransportClip { get; set; }
    
    [RelatedEntity(RelationType.Component)] public ParkingClip ParkingClip { get; set; }
    
    [RelatedEntity(RelationType.Component)] public FacebookClip FacebookClip { get; set; }

    [RelatedEntity(RelationType.Component)] public ReferenceClip ReferenceClip { get; set; }

    /// <summary>
    /// Reconciled by FontFamilyId.
    /// </summary>
    [RelatedEntityList(RelationType.Child, nameof(Id))]
    public ICollection<PlaylistElementsFontFamilies> PlaylistElementsFontFamilies { get; set; }

    /// <summary>
    /// Reconciled by LanguageCode; a matched incoming language takes the stored row's Id.
    /// </summary>
    [RelatedEntityList(RelationType.Child, nameof(Id))]
    public ICollection<PlaylistElementLanguage> PlaylistElementLanguages { get; set; }

    /// <summary>
    /// Reconciled by RecurrenceOptionId, and each link's RecurrenceOption is added or deleted along
    /// with it.
    /// </summary>
    [RelatedEntityList(RelationType.Child, nameof(Id))]
    public ICollection<LinkClipRecurrenceOption> LinkClipRecurrenceOptions { get; set; }

    /// <summary>
    /// Reconciled by the StartDate and EndDate pair, since incoming dates may carry an Id that does
    /// not belong to them.
    /// </summary>
    [RelatedEntityList(RelationType.Child, nameof(Id))]
    public ICollection<PlaylistElementDates> PlaylistElementDates { get; set; }

    [RelatedEntityList(RelationType.Child, nameof(Id))]
    public ICollection<ReferenceClip> ReferenceClips { get; set; }

    /// <summary>
    /// Expects the incoming instance to carry the full desired child sets, because any stored child
    /// missing from them is deleted. The caller owns changes, and every entity to save is appended
    /// to it. An element whose Id matches no stored row, such as a new one with Id 0, takes the
    /// insert branch.
    /// </summary>
    public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
    {
        if (AllowPlaylistNull)
        {
            // A loaded Playlist skips the query. With PlaylistId null, no playlist Id equals it,
            // so playlistExists is false.
            var playlistExists = Playlist != null || await context.Playlists.AnyAsync(p => p.Id == this.PlaylistId).ConfigureAwait(false);
        
            // hack. Sometimes the playlist is not set, when the element is actually bound to a playlist, so we avoid unbinding it.
            if (!playlistExists)
            {
                // For long? the default is null, which unbinds the element from any playlist.
                this.PlaylistId = default;
            }
        }

        // ThenInclude loads RecurrenceOption because a deleted stored link also deletes its option
        // below. A missing include there would make RecurrenceOption null.
        var db = await context.PlaylistElements
            .Include(p => p.ClipDynamicInputValues)
            .Include(p => p.PlaylistElementsFontFamilies)
            .Include(p => p.PlaylistElementLanguages)
            .Include(p => p.LinkClipRecurrenceOptions).ThenInclude(c => c.RecurrenceOption)
            .Include(p => p.PlaylistElementDates)
            .FirstOrDefaultAsync(m => m.Id == Id).ConfigureAwait(false);

        // Update path. Deletions are decided before the element is detached, and additions after.
        if (db != null)
        {
            // Each of these five loops selects stored children whose key is absent from the
            // incoming set. For example, stored languages {en, fr} and incoming {en, de} delete
            // fr, add de and update en.
            var toAddCi = new List<ClipDynamicInputValue>();
            // The lambda parameter db shadows the outer db and means one stored child.
            foreach (var dbClipDynamicInputValue in db.ClipDynamicInputValues.Where(db =>
                         !ClipDynamicInputValues.Any(i => i.InputFieldId == db.InputFieldId)))
            {
                dbClipDynamicInputValue.EntityState = EntityState.Deleted;
                changes.Add(dbClipDynamicInputValue);
                toAddCi.Add(dbClipDynamicInputValue);
            }

            var toAddFt = new List<PlaylistElementsFontFamilies>();
            foreach (var dbClipFont in db.PlaylistElementsFontFamilies.Where(db =>
                         !this.PlaylistElementsFontFamilies.Any(l => l.FontFamilyId == db.FontFamilyId)))
            {
                dbClipFont.EntityState = EntityState.Deleted;
                changes.Add(dbClipFont);
                toAddFt.Add(dbClipFont);
            }

            var toAddLa = new List<PlaylistElementLanguage>();
            foreach (var dbClipLanguage in db.PlaylistElementLanguages.Where(db =>
                         !PlaylistElementLanguages.Any(l => l.LanguageCode == db.LanguageCode)))
            {
                dbClipLanguage.EntityState = EntityState.Deleted;
                changes.Add(dbClipLanguage);
                toAddLa.Add(dbClipLanguage);
            }

            var toAddLc = new List<LinkClipRecurrenceOption>();
            foreach (var dbClipRecurrence in db.LinkClipRecurrenceOptions.Where(db =>
                         !this.LinkClipRecurrenceOptions.Any(l => l.RecurrenceOptionId == db.RecurrenceOptionId)))
            {
                dbClipRecurrence.EntityState = EntityState.Deleted;
                changes.Add(dbClipRecurrence);
                // The option row goes with its link, so the stored recurrence option is not left
                // behind without a link.
                dbClipRecurrence.RecurrenceOption.EntityState = EntityState.Deleted;
                changes.Add(dbClipRecurrence.RecurrenceOption);
                toAddLc.Add(dbClipRecurrence);
            }

            var toAddPd = new List<PlaylistElementDates>();
            // Both dates must match. For example, a stored start S with no end and an incoming
            // start S with end E do not match, so the stored row is deleted and the incoming one
            // is added.
            foreach (var dbClipDates in db.PlaylistElementDates.Where(db => !PlaylistElementDates.Any(l =>
                         l.StartDate == db.StartDate && ((l.EndDate == null && db.EndDate == null) ||
                                                         l.EndDate == db.EndDate))))
            {
                dbClipDates.EntityState = EntityState.Deleted;
                changes.Add(dbClipDates);
                toAddPd.Add(dbClipDates);
            }

            // The settings object is detached, then put back on the same clip, so the clip still
            // holds the reference after detaching.
            if (ExternalDataClips?.Any() == true && ExternalDataClips.First().ExternalDataClipParkingSettings != null)
            {
                var set = ExternalDataClips.First().ExternalDataClipParkingSettings;
                context.Detach(set);
                ExternalDataClips.First().ExternalDataClipParkingSettings = set;
            }

            // Copying the list first lets each filter be detached without changing the collection
            // being looped over. The second loop puts back any filter that detaching removed from
            // the collection.
            if (DirectoryClip?.DirectoryClipCategoryFilters?.Any() == true)
            {
                var toDelete = this.DirectoryClip.DirectoryClipCategoryFilters.ToList();
                foreach (var e in toDelete)
                {
                    context.Detach(e);
                }

                foreach (var e in toDelete)
                {
                    if (!this.DirectoryClip.DirectoryClipCategoryFilters.Contains(e))
                    {
                        this.DirectoryClip.DirectoryClipCategoryFilters.Add(e);
                    }
                }
            }
            
            // Same detach-and-restore steps for schedule resource filters.
            if (ScheduleClip?.ScheduleClipResourceFilters?.Any() == true)
            {
                var toDelete = this.ScheduleClip.ScheduleClipResourceFilters.ToList();
                foreach (var e in toDelete)
                {
                    context.Detach(e);
                }
            
                foreach (var e in toDelete)
                {
                    if (!this.ScheduleClip.ScheduleClipResourceFilters.Contains(e))
                    {
                        this.ScheduleClip.ScheduleClipResourceFilters.Add(e);
                    }
                }
            }
            
            // Same detach-and-restore steps for message items.
            if (MessageClip?.MessageClipItems?.Any() == true)
            {
                var toDelete = this.MessageClip.MessageClipItems.ToList();
                foreach (var e in toDelete)
                {
                    context.Detach(e);
                }
            
                foreach (var e in toDelete)
                {
                    if (!this.MessageClip.MessageClipItems.Contains(e))
                    {
                        this.MessageClip.MessageClipItems.Add(e);
                    }
                }
            }

            // The stored row loaded above has the same Id, so the incoming instance is detached
            // before it is recorded as the version to save.
            context.Detach(this);

            // db was found by m.Id == Id, so this keeps the stored key on the instance being
            // saved.
            this.Id = db.Id;

            // Modified makes the incoming scalar values the ones written over the stored row.
            EntityState = EntityState.Modified;
            changes.Add(this);

            // An incoming value with a new InputFieldId is added. One matching a stored row is
            // only detached and not recorded, so the stored row stays as it is.
            foreach (var dbClipDynamicInputValue in this.ClipDynamicInputValues.ToList())
            {
                if (
                    !db.ClipDynamicInputValues.Any(db =>
                        db.InputFieldId == dbClipDynamicInputValue.InputFieldId))
                {
                    dbClipDynamicInputValue.EntityState = EntityState.Added;
                    changes.Add(dbClipDynamicInputValue);
                }
                else
                {
                    if (!toAddCi.Contains(dbClipDynamicInputValue))
                    {
                        context.Entry(dbClipDynamicInputValue).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                    }
                }
            }

            // Fonts follow the same rule as dynamic input values: new FontFamilyId rows are added,
            // and matched ones are detached and left as stored.
            foreach (var clipFont in this.PlaylistElementsFontFamilies.ToList())
            {
                if (!db.PlaylistElementsFontFamilies.Any(db => db.FontFamilyId == clipFont.FontFamilyId))
                {
                    clipFont.EntityState = EntityState.Added;
                    changes.Add(clipFont);
                }
                else
                {
                    if (!toAddFt.Contains(clipFont))
                    {
                        context.Entry(clipFont).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                    }
                }
            }

            // Unlike the loops above, a matched language is recorded as Modified. Its values are
            // then written over the stored row.
            foreach (var language in this.PlaylistElementLanguages.ToList())
            {
                if (
                    !db.PlaylistElementLanguages.Any(db =>
                        db.LanguageCode == language.LanguageCode))
                {
                    // A new row, as a new date below: the Id it came with may be the one of the stored row deleted above.
                    context.Entry(language).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                    // Id 0 makes the row a new insert, whatever Id the incoming object carried.
                    language.Id = 0;
                    language.EntityState = EntityState.Added;
                    changes.Add(language);
                }
                else
                {
                    // Skips languages already marked Deleted.
                    if (!toAddLa.Contains(language) && language.EntityState != EntityState.Deleted)
                    {
                        context.Entry(language).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                        // Takes the stored row's Id for the same LanguageCode, so the update
                        // targets that row. For example, incoming en with Id 0 and stored en with
                        // Id 42 updates row 42.
                        language.Id = db.PlaylistElementLanguages.First(db => db.LanguageCode == language.LanguageCode).Id;
                        language.EntityState = EntityState.Modified;
                        changes.Add(language);
                    }
                }
            }

            // A new RecurrenceOptionId adds both the link and its option.
            foreach (var recurrence in this.LinkClipRecurrenceOptions.ToList())
            {
                if (
                    !db.LinkClipRecurrenceOptions.Any(db =>
                        db.RecurrenceOptionId == recurrence.RecurrenceOptionId))
                {
                    recurrence.EntityState = EntityState.Added;
                    changes.Add(recurrence);
                    recurrence.RecurrenceOption.EntityState = EntityState.Added;
                    changes.Add(recurrence.RecurrenceOption);
                }
                else
                {

                    // A matched link is detached and not recorded, while its option is marked
                    // Modified in the context, so the option's values are updated but the link row
                    // is not.
                    if (!toAddLc.Contains(recurrence) && recurrence.EntityState != EntityState.Deleted)
                    {
                        context.Entry(recurrence).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                        context.Entry(recurrence.RecurrenceOption).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
                    }
                }
            }

            // Dates are never updated in place. A date pair with no stored match becomes a new row
            // with Id 0, and a matched one is only detached.
            foreach (var date in this.PlaylistElementDates.ToList())
            {
                if (
                    !db.PlaylistElementDates.Any(db =>
                        db.StartDate == date.StartDate && ((date.EndDate == null && db.EndDate == null) ||
                                                           date.EndDate == db.EndDate)))
                {
                    context.Entry(date).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                    date.Id = 0;
                    date.EntityState = EntityState.Added;
                    changes.Add(date);
                }
                else
                {
                    if (!toAddPd.Contains(date) && date.EntityState != EntityState.Deleted)
                    {
                        context.Entry(date).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                    }
                }
            }
        }
        else
        {
            // Insert path: the element and every child in the five collections are marked Added,
            // with no comparison. Each recurrence link's RecurrenceOption must be non-null here
            // too.
            this.EntityState = EntityState.Added;
            changes.Add(this);

            foreach (var dbClipDynamicInputValue in this.ClipDynamicInputValues)
            {
                dbClipDynamicInputValue.EntityState = EntityState.Added;
                changes.Add(dbClipDynamicInputValue);
            }

            foreach (var clipFont in this.PlaylistElementsFontFamilies)
            {
                clipFont.EntityState = EntityState.Added;
                changes.Add(clipFont);
            }

            foreach (var language in this.PlaylistElementLanguages)
            {
                language.EntityState = EntityState.Added;
                changes.Add(language);
            }

            foreach (var date in this.PlaylistElementDates)
            {
                date.EntityState = EntityState.Added;
                changes.Add(date);
            }

            // Each link is recorded before its option, in the same order as in the update path.
            foreach (var recurrence in this.LinkClipRecurrenceOptions)
            {
                recurrence.EntityState = EntityState.Added;
                changes.Add(recurrence);
                recurrence.RecurrenceOption.EntityState = EntityState.Added;
                changes.Add(recurrence.RecurrenceOption);
            }
        }
    }
}
