/*
 * Describes a template with its type, size, markup, intro settings and links to a data group and a
 * parent template. It also holds component lists for files, color themes, data sources, fields,
 * font families, components and languages. Each list starts empty rather than null, so
 * ContainFonts and LanguagesCodes can read them unless a caller assigns null. Each new instance
 * gets a fresh random Guid. DataGroup and ParentTemplateDefinition are excluded from data-contract
 * serialization and resolved through their id fields.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Calvora.Common;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Playlist.Transitions;

namespace Calvora.EvtaVel.Template
{
	public class TemplateDefinition : BaseEntity, IBaseEntityWithDates, IEntityWithFonts
	{
		public TemplateDefinition()
		{
		}

		public TemplateTypes Type { get; set; }

		public PlaylistClipSubType SubType { get; set; }

		[StringLength(100)]
		public string Name { get; set; }

		/// <summary>
		/// The Guid is initialised per instance, so each constructed template starts with a
		/// distinct value until it is overwritten.
		/// </summary>
		public Guid Guid { get; set; } = Guid.NewGuid();

		public int Width { get; set; }

		public int Height { get; set; }

		public string Definition { get; set; }

		public string DefinitionHtml { get; set; }

		public string ContentSource { get; set; }

		public string ContentEditorOptions { get; set; }

		public string IntroDefinition { get; set; }

		public TransitionType IntroTransitionType { get; set; }

		public decimal IntroTransitionLength { get; set; }

		public int IntroDuration { get; set; }

		[StringLength(50)]
		public string IconFileName { get; set; }

		public byte? IconStorageInstanceId { get; set; }

		[Required(ErrorMessageResourceType = typeof(Calvora.Common.Resources), ErrorMessageResourceName = "Validation_RequiredField")]
		public long DataGroupId { get; set; }

		[IgnoreDataMember]
		[RelatedEntity(RelationType.Requirement, "DataGroupId", false, false)]
		public DataGroup DataGroup { get; set; }

		/// <summary>
		/// The parent is another TemplateDefinition, so templates can chain to one another through
		/// this id.
		/// </summary>
		[Required(ErrorMessageResourceType = typeof(Calvora.Common.Resources), ErrorMessageResourceName = "Validation_RequiredField")]
		public long ParentTemplateDefinitionId { get; set; }

		[IgnoreDataMember]
		[RelatedEntity(RelationType.Requirement, "ParentTemplateDefinitionId", false, false)]
		public TemplateDefinition ParentTemplateDefinition { get; set; }

		[RelatedEntityList(RelationType.Component, "Id", false)]
		public List<TemplateDefinitionFile> Files { get; set; } = [];

		[RelatedEntityList(RelationType.Component, "Id", false)]
		public List<TemplateDefinitionColorTheme> ColorThemes { get; set; } = [];

		[RelatedEntityList(RelationType.Component, "Id", false)]
		public List<TemplateDataSourceLink> DataSources { get; set; } = [];

		[RelatedEntityList(RelationType.Component, "Id", false)]
		public List<DynamicFieldDefinition> Fields { get; set; } = [];

		[CreationDate]
		public DateTimeOffset CreationDate { get; set; }

		[ModificationDate]
		public DateTimeOffset LastUpdate { get; set; }

		[RelatedEntityList(RelationType.Component, "Id", false)]
		public List<TemplateFontFamily> TemplateFontFamilies { get; set; } = [];

		[RelatedEntityList(RelationType.Component, "Id", false)]
		public List<TemplateComponent> Components { get; set; } = [];

		public int MinimumPlaylength { get; set; }

		public bool UsesDataPaging { get; set; }

		public bool EnforceColorThemes { get; set; }

		/// <summary>
		/// True when at least one font family link exists; this throws if TemplateFontFamilies has
		/// been set to null.
		/// </summary>
		public bool ContainFonts { get { return TemplateFontFamilies.Count > 0; } }

		/// <summary>
		/// Represents one or more languages associated with this template.
		/// </summary>
		[Obsolete]
		public IEnumerable<string> LanguagesCodes
		{
			get
			{
				// The projection is lazy: each enumeration reads Languages at that moment, so
				// later changes to the list show up in the result.
				return Languages.Select(l => l.LanguageCode);
			}
		}

		[RelatedEntityList(RelationType.Component, "Id", false)]
		public List<TemplateLanguage> Languages { get; set; } = [];
	}
}
