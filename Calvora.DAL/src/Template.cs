/*
 * Maps the template table as an entity and, before saving, reconciles a template graph sent in
 * from outside with the rows already stored. BeforeTrackAsync looks up the stored row by Id. If
 * there is none, it queues the template and the rows of seven child collections as Added.
 * Otherwise it loads the stored children and queues stored rows missing from the incoming graph as
 * Deleted. It then queues incoming rows missing from the store as Added and sets the state of
 * matched rows directly on the context. The changes list is shared with the caller and with the
 * input fields' own BeforeTrackAsync, and entries are appended in the order these steps run.
 */
using Calvora.Common;
using EntityState = Calvora.Common.EntityState;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;

namespace Calvora.DAL.Entities;

public class Template : NorleTroEntity, INorleTroEntityWithDates
{
    /// <summary>
    /// Every collection starts as an empty HashSet, so BeforeTrackAsync can enumerate a fresh
    /// template's children without null checks; a new template has no children until some are added
    /// or loaded.
    /// </summary>
    public Template()
    {
        DisplayScenarios = new HashSet<DisplayScenario>();
        ExternalDataClips = new HashSet<ExternalDataClip>();
        ImmoClips = new HashSet<ImmoClip>();
        LinkedModelsModel1 = new HashSet<LinkedModel>();
        LinkedModelsModel2 = new HashSet<LinkedModel>();
        MessageClips = new HashSet<MessageClip>();
        MessageCollection = new HashSet<MessageCollection>();
        TemplateColorThemes = new HashSet<TemplateColorTheme>();
        TemplateComponents = new HashSet<TemplateComponent>();
        TemplateDatasourceLinks = new HashSet<TemplateDatasourceLink>();
        TemplateFiles = new HashSet<TemplateFile>();
        TemplateInputFields = new HashSet<TemplateInputField>();
        PlayerDisplayTemplates = new HashSet<PlayerDisplayTemplate>();
        PlayerUrgentMessageConfigs = new HashSet<PlayerUrgentMessageConfig>();
        TemplateClips = new HashSet<TemplateClip>();
        WeatherClips = new HashSet<WeatherClip>();
        DirectoryClips = new HashSet<DirectoryClip>();
        ScheduleClips = new HashSet<ScheduleClip>();
        OutlookCalendarClips = new HashSet<OutlookCalendarClip>();
        TransportClips = new HashSet<TransportClip>();
        TemplatesFontFamilies = new HashSet<TemplatesFontFamilies>();
        ParkingClips = new HashSet<ParkingClip>();
        TemplateLanguages = new HashSet<TemplateLanguage>();
        FacebookClips = new HashSet<FacebookClip>();
        TransportMessageCollectionPreviewTemplates = new HashSet<TransportMessageCollectionPreviewTemplate>();
    }

    public Guid Guid { get; set; }
    public byte Type { get; set; }
    public byte SubType { get; set; }
    /// <summary>
    /// Name is non-nullable but starts as null!, so the entity can be built before a value is set;
    /// nothing in this class fills it.
    /// </summary>
    public string Name { get; set; } = null!;
    public int? Width { get; set; }
    public int? Height { get; set; }
    public string? Definition { get; set; }
    public string? IconFileName { get; set; }
    public byte? IconStorageInstanceId { get; set; }
    public long? ParentTemplateId { get; set; }
    public long? DataGroupId { get; set; }
    public int? MinimumPlaylength { get; set; }
    [CreationDate]
    public DateTimeOffset CreationDate { get; set; }
    [ModificationDate]
    public DateTimeOffset LastUpdate { get; set; }
    public long? MappedFrom { get; set; }
    public byte? UsesDataPaging { get; set; }
    public string? DefinitionHtml { get; set; }
    public byte? EnforceColorThemes { get; set; }
    public string? ContentSource { get; set; }
    public string? ContentEditorOptions { get; set; }
    public int? IntroDuration { get; set; }
    public decimal? IntroTransitionLength { get; set; }
    public byte? IntroTransitionType { get; set; }
    public string? IntroDefinition { get; set; }
    /// <summary>
    /// DataGroup pairs with the DataGroupId key above, which the attribute names by nameof so a
    /// rename of the key stays in step.
    /// </summary>
    [RelatedEntity(RelationType.ParentContainer, nameof(DataGroupId), false, false)]
    public DataGroup? DataGroup { get; set; }
    public ICollection<DisplayScenario> DisplayScenarios { get; set; }
    /// <summary>
    /// Most child collections carry RelatedEntityList naming Id. DisplayScenarios, both LinkedModel
    /// sets, TemplateColorThemes, TemplateComponents, PlayerUrgentMessageConfigs, ParkingClips,
    /// TemplateLanguages and the preview templates carry none. BeforeTrackAsync reconciles only
    /// seven collections, whether they are marked or not.
    /// </summary>
    [RelatedEntityList(RelationType.Child, nameof(Id), false)]
    public ICollection<ExternalDataClip> ExternalDataClips { get; set; }
    [RelatedEntityList(RelationType.Child, nameof(Id), false)]
    public ICollection<ImmoClip> ImmoClips { get; set; }
    /// <summary>
    /// Two separate collections of the same LinkedModel type; BeforeTrackAsync touches neither, so
    /// they are not reconciled when a template is saved.
    /// </summary>
    public ICollection<LinkedModel> LinkedModelsModel1 { get; set; }
    public ICollection<LinkedModel> LinkedModelsModel2 { get; set; }
    [RelatedEntityList(RelationType.Child, nameof(Id), false)]
    public ICollection<MessageClip> MessageClips { get; set; }
    [RelatedEntityList(RelationType.Child, nameof(Id), false)]
    public ICollection<MessageCollection> MessageCollection { get; set; }
    public ICollection<TemplateColorTheme> TemplateColorThemes { get; set; }
    public ICollection<TemplateComponent> TemplateComponents { get; set; }
    [RelatedEntityList(RelationType.Child, nameof(Id), false)]
    public ICollection<TemplateDatasourceLink> TemplateDatasourceLinks { get; set; }
    [RelatedEntityList(RelationType.Child, nameof(Id), false)]
    public ICollection<TemplateFile> TemplateFiles { get; set; }
    [RelatedEntityList(RelationType.Child, nameof(Id), false)]
    public ICollection<TemplateInputField> TemplateInputFields { get; set; }
    [RelatedEntityList(RelationType.Child, nameof(Id), false)]
    public ICollection<PlayerDisplayTemplate> PlayerDisplayTemplates { get; set; }
    public ICollection<PlayerUrgentMessageConfig> PlayerUrgentMessageConfigs { get; set; }
    [RelatedEntityList(RelationType.Child, nameof(Id), false)]
    public ICollection<TemplateClip> TemplateClips { get; set; }
    [RelatedEntityList(RelationType.Child, nameof(Id), false)]
    public ICollection<WeatherClip> WeatherClips { get; set; }
    [RelatedEntityList(RelationType.Child, nameof(Id), false)]
    public ICollection<DirectoryClip> DirectoryClips { get; set; }
    [RelatedEntityList(RelationType.Child, nameof(Id), false)]
    public ICollection<ScheduleClip> ScheduleClips { get; set; }
    [RelatedEntityList(RelationType.Child, nameof(Id), false)]
    public ICollection<OutlookCalendarClip> OutlookCalendarClips { get; set; }
    [RelatedEntityList(RelationType.Child, nameof(Id), false)]
    public ICollection<TransportClip> TransportClips { get; set; }
    [RelatedEntityList(RelationType.Child, nameof(Id), false)]
    public ICollection<TemplatesFontFamilies> TemplatesFontFamilies { get; set; }
    public ICollection<ParkingClip> ParkingClips { get; set; }
    public ICollection<TemplateLanguage> TemplateLanguages { get; set; }
    [RelatedEntityList(RelationType.Child, nameof(Id), false)]
    public ICollection<FacebookClip> FacebookClips { get; set; }
    /// <summary>
    /// Written with expanded accessor braces, but it behaves as an ordinary auto-property.
    /// </summary>
    public ICollection<TransportMessageCollectionPreviewTemplate> TransportMessageCollectionPreviewTemplates
    {
        get;
        set;
    }

    /// <summary>
    /// Runs before this template is tracked and compares the incoming graph with the stored one.
    /// New or removed rows are appended to changes with a Calvora.Common EntityState. In the found
    /// branch, matched children instead get an EF Core state set straight through context.Entry, so
    /// they never pass through changes.
    /// </summary>
    public override async Task BeforeTrackAsync(IxraNix context,
        List<IDataBaseEntity<IxraNix>> changes)
    {
        // This lookup decides which branch runs and later holds the stored child collections.
        // Because it is AsNoTracking, the context does not attach this copy, which has the same
        // key as this instance.
        var template = await context.Templates.AsNoTracking()
            .FirstOrDefaultAsync(t => t.Id == this.Id).ConfigureAwait(false);

        if (template is not null)
        {
            // A stored template reached as added, e.g. the local copy a clip's row holds, is updated.
            if (EntityState == EntityState.Added)
            {
                // Only an Added template is switched to Modified and queued; one arriving in
                // another state is left as it is and is not appended here.
                EntityState = EntityState.Modified;
                changes.Add(this);
            }

            // Second query projects just the seven reconciled collections into a throwaway
            // Template, with input fields requesting their select values through the Include
            // chain. The deletion and matching loops below compare against these stored children.
            var loadedTemplate = await context.Templates.Include(t => t.TemplateInputFields)
                .ThenInclude(t => t.TemplateInputFieldSelectValues).AsNoTracking().Where(t => t.Id == this.Id)
                .Select(t => new Template
                {
                    TemplateInputFields = t.TemplateInputFields,
                    TemplatesFontFamilies = t.TemplatesFontFamilies,
                    TemplateLanguages = t.TemplateLanguages,
                    TemplateComponents = t.TemplateComponents,
                    TemplateFiles = t.TemplateFiles,
                    TemplateColorThemes = t.TemplateColorThemes,
                    TemplateDatasourceLinks = t.TemplateDatasourceLinks
                }).FirstOrDefaultAsync().ConfigureAwait(false);

            // The ! relies on the first query having found a row with this Id, since this query
            // filters on the same Id.
            template.TemplateInputFields = loadedTemplate!.TemplateInputFields;
            template.TemplatesFontFamilies = loadedTemplate.TemplatesFontFamilies;
            template.TemplateLanguages = loadedTemplate.TemplateLanguages;
            template.TemplateComponents = loadedTemplate.TemplateComponents;
            template.TemplateFiles = loadedTemplate.TemplateFiles;
            template.TemplateColorThemes = loadedTemplate.TemplateColorThemes;
            template.TemplateDatasourceLinks = loadedTemplate.TemplateDatasourceLinks;

            // Stored input fields whose Id no longer appears among this template's fields are
            // queued as Deleted and remembered in saveTif, so the matching loop can skip them. For
            // example, stored Ids 1, 2 and 3 against incoming 2, 3 and 4 queue field 1 for
            // deletion.
            var saveTif = new List<TemplateInputField>();
            foreach (var db in template.TemplateInputFields.Where(f => !this.TemplateInputFields.Any(i => i.Id == f.Id)))
            {
                db.EntityState = EntityState.Deleted;
                changes.Add(db);
                saveTif.Add(db);
            }

            // Font family links are matched by FontFamilyId rather than a row Id, so a stored link
            // to a font family absent from the incoming list is deleted.
            var saveTff = new List<TemplatesFontFamilies>();
            foreach ( var db in template.TemplatesFontFamilies.Where(f => !this.TemplatesFontFamilies.Any(l => l.FontFamilyId == f.FontFamilyId)))
            {
                db.EntityState = EntityState.Deleted;
                changes.Add(db);
                saveTff.Add(db);
            }

            // Languages, files and color themes follow the same pattern, keyed by LanguageCode,
            // FileId and ColorThemeId; datasource links and components are keyed by Id.
            var saveTl = new List<TemplateLanguage>();
            foreach (var db in template.TemplateLanguages.Where(f => !this.TemplateLanguages.Any(l => l.LanguageCode == f.LanguageCode)))
            {
                db.EntityState = EntityState.Deleted;
                changes.Add(db);
                saveTl.Add(db);
            }
            
            var saveTf = new List<TemplateFile>();
            foreach (var db in template.TemplateFiles.Where(f => !this.TemplateFiles.Any(l => l.FileId == f.FileId)))
            {
                db.EntityState = EntityState.Deleted;
                changes.Add(db);
                saveTf.Add(db);
            }
            
            var saveTct = new List<TemplateColorTheme>();
            foreach (var db in template.TemplateColorThemes.Where(f => !this.TemplateColorThemes.Any(l => l.ColorThemeId == f.ColorThemeId)))
            {
                db.EntityState = EntityState.Deleted;
                changes.Add(db);
                saveTct.Add(db);
            }
            
            var saveTdsl = new List<TemplateDatasourceLink>();
            foreach (var db in template.TemplateDatasourceLinks.Where(f => !this.TemplateDatasourceLinks.Any(l => l.Id == f.Id)))
            {
                db.EntityState = EntityState.Deleted;
                changes.Add(db);
                saveTdsl.Add(db);
            }
            
            var saveTc = new List<TemplateComponent>();
            foreach (var db in template.TemplateComponents.Where(f => !this.TemplateComponents.Any(l => l.Id == f.Id)))
            {
                db.EntityState = EntityState.Deleted;
                changes.Add(db);
                saveTc.Add(db);
            }

            {
                // An input field whose Id is not stored runs its own BeforeTrackAsync. A stored
                // one is set to Modified directly on the EF Core tracker, unless it is in saveTif.
                // Fields the caller already marked Deleted are skipped. ToList takes a copy first,
                // so the loop keeps working if the body's calls change the collection.
                foreach (var templateInputField in this.TemplateInputFields.Where(f=> f.EntityState != EntityState.Deleted).ToList())
                {
                    if (!template.TemplateInputFields.Any(i => i.Id == templateInputField.Id))
                    {
                        await templateInputField.BeforeTrackAsync(context, changes).ConfigureAwait(false);
                    } else if (!saveTif.Contains(templateInputField))
                    {
                        context.Entry(templateInputField).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
                    }
                }

                // A font family missing from the store is queued as Added, and a stored one is
                // detached so EF Core writes nothing for it. For example, with stored 3 and 7 and
                // incoming 7 and 9, 3 was queued Deleted above, 9 is queued Added here and 7 is
                // detached.
                foreach (var templateFont in this.TemplatesFontFamilies.ToList())
                {
                    if (!template.TemplatesFontFamilies.Any(db => db.FontFamilyId == templateFont.FontFamilyId))
                    {
                        templateFont.EntityState = EntityState.Added;
                        changes.Add(templateFont);
                    } else if (!saveTff.Contains(templateFont) && templateFont.EntityState != EntityState.Deleted)
                    {
                        context.Entry(templateFont).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                    }
                }

                // Unlike font families, a matched language is set to Modified, so its row is
                // updated; a LanguageCode not stored is queued as Added.
                foreach (var templateLanguage in this.TemplateLanguages.ToList())
                {
                    if (!template.TemplateLanguages.Any(db => db.LanguageCode == templateLanguage.LanguageCode))
                    {
                        templateLanguage.EntityState = EntityState.Added;
                        changes.Add(templateLanguage);
                    } else if (!saveTl.Contains(templateLanguage) && templateLanguage.EntityState != EntityState.Deleted )
                    {
                        context.Entry(templateLanguage).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
                    }
                }

                // Matched files are detached like font families, so for files this method writes
                // only the additions here and the deletions above.
                foreach (var templateFile in this.TemplateFiles.ToList())
                {
                    if (!template.TemplateFiles.Any(db => db.FileId == templateFile.FileId))
                    {
                        templateFile.EntityState = EntityState.Added;
                        changes.Add(templateFile);
                    } else if (!saveTf.Contains(templateFile) && templateFile.EntityState != EntityState.Deleted )
                    {
                        context.Entry(templateFile).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                    }
                }
                
                // Color themes behave like files: new ColorThemeIds are queued Added and matched
                // ones are detached, so nothing is written for them.
                foreach (var templateColorTheme in this.TemplateColorThemes.ToList())
                {
                    if (!template.TemplateColorThemes.Any(db => db.ColorThemeId == templateColorTheme.ColorThemeId))
                    {
                        templateColorTheme.EntityState = EntityState.Added;
                        changes.Add(templateColorTheme);
                    } else if (!saveTct.Contains(templateColorTheme) && templateColorTheme.EntityState != EntityState.Deleted)
                    {
                        context.Entry(templateColorTheme).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                    }
                }

                // Datasource links are matched by Id. Any Id not among the stored links is queued
                // Added, and a matched link is set to Modified so its row is updated.
                foreach (var templateDatasourceLink in this.TemplateDatasourceLinks.ToList())
                {
                    if (!template.TemplateDatasourceLinks.Any(db => db.Id == templateDatasourceLink.Id))
                    {
                        templateDatasourceLink.EntityState = EntityState.Added;
                        changes.Add(templateDatasourceLink);
                    } else if (!saveTdsl.Contains(templateDatasourceLink) && templateDatasourceLink.EntityState != EntityState.Deleted)
                    {
                        context.Entry(templateDatasourceLink).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
                    }
                }
                
                // Components follow the same rule as datasource links: an unknown Id is queued
                // Added and a matched Id is set to Modified, unless the component is in saveTc or
                // already marked Deleted.
                foreach (var templateComponent in this.TemplateComponents.ToList())
                {
                    if (!template.TemplateComponents.Any(db => db.Id == templateComponent.Id))
                    {
                        templateComponent.EntityState = EntityState.Added;
                        changes.Add(templateComponent);
                    } else if (!saveTc.Contains(templateComponent) && templateComponent.EntityState != EntityState.Deleted)
                    {
                        context.Entry(templateComponent).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
                    }
                }
            }
        }
        else
        {
            // No stored row has this Id, so the template is queued first, ahead of all its
            // children, and the found-branch comparisons are skipped entirely.
            EntityState = EntityState.Added;
            changes.Add(this);
           
            // Each field queues itself and its select values as Added.
            foreach (var db in TemplateInputFields)
                await db.BeforeTrackAsync(context, changes).ConfigureAwait(false);
            
            // In this branch, rows are set to Added without any key comparison or check of their
            // previous state.
            foreach (var db in TemplatesFontFamilies)
            {
                db.EntityState = EntityState.Added;
                changes.Add(db);
            }

            foreach (var db in TemplateLanguages)
            {
                db.EntityState = EntityState.Added;
                changes.Add(db);
            }
            
            foreach (var db in TemplateFiles)
            {
                db.EntityState = EntityState.Added;
                changes.Add(db);
            }
            
            foreach (var db in TemplateColorThemes)
            {
                db.EntityState = EntityState.Added;
                changes.Add(db);
            }
            
            foreach (var db in TemplateComponents)
            {
                db.EntityState = EntityState.Added;
                changes.Add(db);
            }

            // Datasource links are appended last here, so in this branch they follow components in
            // changes.
            foreach (var db in TemplateDatasourceLinks)
            {
                db.EntityState = EntityState.Added;
                changes.Add(db);
            }
        }
    }
}
