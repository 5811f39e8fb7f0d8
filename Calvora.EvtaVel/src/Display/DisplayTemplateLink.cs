/*
 * Links a template to a display and carries what is needed to play it there: component
 * configurations, per-component playlists, schedules, validity dates, colour themes, fonts,
 * dynamic field values, transition settings and position. DataUniqueIdentifiers first wires each
 * external-data component to its template data source, then maps data source names to identifiers.
 * IsActive combines the Active flag with the validity dates. GetEntitiesInUse collects the
 * template and file ids this link depends on.
 */
using Calvora.Common;
using Calvora.Common.Fonts;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Playlist.Transitions;
using Calvora.EvtaVel.Template;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Display
{
    [CopyRestrictions(CopyRestriction.ExplicitOnly)]
    public class DisplayTemplateLink : BaseEntity, IBaseEntityWithDates, IEntityWithFonts, IEntityWithActivation
    {
        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(TemplateId))]
        public TemplateDefinition Template { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Child, nameof(DisplayId))]
        public DisplayDefinition Display { get; set; }

        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, nameof(TemplateComponentConfiguration.Id))]
        public List<TemplateComponentConfiguration> Components { get; set; } = new List<TemplateComponentConfiguration>();

        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, nameof(DisplayTemplateLinkPlaylist.Id))]
        public List<DisplayTemplateLinkPlaylist> Playlists { get; set; } = new List<DisplayTemplateLinkPlaylist>();

        public bool Active { get; set; } = true;

        [RelatedEntityList(RelationType.Component, nameof(RecurrenceSettings.Id))]
        public List<RecurrenceSettings> Schedules { get; set; } = new List<RecurrenceSettings>();

        /// <summary>
        /// Returns the first schedule, or null when Schedules is empty.
        /// </summary>
        [Obsolete]
        public RecurrenceSettings Schedule => Schedules.FirstOrDefault();

        [RelatedEntityList(RelationType.Component, nameof(DisplayDates.Id))]
        public List<DisplayDates> ValidityDates { get; set; } = new List<DisplayDates>();

        /// <summary>
        /// Reads only the first validity period. With no periods, StartDate is DateTime.MinValue
        /// and EndDate is null.
        /// </summary>
        [Obsolete]
        public DateTime StartDate => ValidityDates.FirstOrDefault()?.StartDate ?? DateTime.MinValue;

        [Obsolete]
        public DateTime? EndDate => ValidityDates.FirstOrDefault()?.EndDate;

        public long DisplayId { get; set; }

        public long TemplateId { get; set; }

        public int Playlength { get; set; }

        public TransitionType TransitionType { get; set; }

        public string LanguageCode { get; set; }

        public int Position { get; set; }

        [StringLength(200)]
        public string Title { get; set; }

        public decimal TransitionDuration { get; set; } = 1;

        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, "Id")]
        public List<DisplayTemplateLinkColorTheme> ColorThemes { get; set; } = new List<DisplayTemplateLinkColorTheme>();

        [RelatedEntityList(RelationType.Component, nameof(DisplayTemplateDynamicField.Id))]
        public List<DisplayTemplateDynamicField> DynamicFieldList { get; set; } = new List<DisplayTemplateDynamicField>();

        [RelatedEntityList(RelationType.Component, "Id")]
        public List<DisplayTemplateLinkFontFamily> DisplayTemplateLinkFontFamilies { get; set; } = [];

        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }

        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }

        public bool ContainFonts => DisplayTemplateLinkFontFamilies.Count > 0;

        [IgnoreDataMember]
        public bool SkipBeforeTrack { get; set; } = false;

        [IgnoreDataMember]
        public Dictionary<string, string> DataUniqueIdentifiers
        {
            // Each read reassigns TemplateDataSourceLink on every external-data component, so this
            // getter changes Components as a side effect.
            get
            {
                foreach (var component in Components)
                {
                    if (component is ExternalDataComponent edc)
                    {
                        // Null when the component has no template component name or no template
                        // data source has a matching ModelDsName. Otherwise it is the first match.
                        edc.TemplateDataSourceLink = string.IsNullOrEmpty(component?.TemplateComponent?.Name)
                            ? null
                            : Template?.DataSources?.FirstOrDefault(d => d.ModelDsName == component.TemplateComponent.Name);
                    }
                }

                // Every component needs a loaded TemplateComponent whose name is non-null and
                // distinct from the others, because ToDictionary throws on a null or duplicate
                // key.
                var datasources = Components
                    .ToDictionary(c => c.TemplateComponent.Name, c => c.UniqueIdentifier);

                // We must add the live data separately, because the key value rule is different
                // Dictionary<datasourcelinkname, uniqueidentifier>

                var liveDatasource = Template?.DataSources?
                    .Where(d => d.DataSource is not null && d.DataSource.ProviderType == DatasourceProviderType.Live)
                    .ToDictionary(c => c.ModelDsName, c => $"Live_{c.DataSource.DataType}_{c.DataSource.GetUrl}_{c.DataSource.SaveUrl}")
                    ?? [];

                // The live part is an empty dictionary when Template or its DataSources is null.
                // The merge throws if a live ModelDsName equals a component name. Example:
                // component Weather with identifier abc plus live source Scores gives Weather to
                // abc and Scores to Live_<DataType>_<GetUrl>_<SaveUrl>.
                return datasources.Concat(liveDatasource).ToDictionary(c => c.Key, c => c.Value);
            }
        }

        [IgnoreDataMember]
        public bool IsActive
        {
            get
            {
                // The cutoff is seven days before the current UTC time, so a period that ended
                // within the last week still counts.
                var limit = DateTimeOffset.UtcNow.AddDays(-7);
                if (!Active) return false;

                // Gives false only when at least one validity period exists and every period ends
                // before the cutoff. Example: periods ending 10 days and 3 days ago give true,
                // because the second ended within the week. No periods, or an open-ended one, also
                // keep the link active.
                if (ValidityDates.Any() && ValidityDates.All(d => d.EndDate.HasValue && d.EndDate < limit))
                    return false;

                return true;
            }
        }

        public IDictionary<string, ICollection<object>> GetEntitiesInUse()
        {
            Dictionary<string, ICollection<object>> list = [];

            // Without a positive TemplateId, neither the template nor its files are recorded.
            if (this.TemplateId > 0)
            {
                Clip.AddEntityUsage(list, typeof(TemplateDefinition).FullName, this.TemplateId);

                // Template files are added only when the Template entity is loaded. A bare
                // TemplateId still records the template itself.
                this.Template?.Files.ForEach(f =>
                {
                    Clip.AddEntityUsage(list, typeof(Files.File).FullName, f.FileId);
                });
            }

            // Dynamic Fields
            if (DynamicFieldList != null)
            {
                // Only fields that have a FileId contribute, which is why the non-null Value
                // access below holds.
                foreach (var field in this.DynamicFieldList.Where(f => f.FileId.HasValue))
                {
                    Clip.AddEntityUsage(list, typeof(Calvora.EvtaVel.Files.File).FullName, field.FileId!.Value);
                }
            }

            return list;
        }

    }
}
