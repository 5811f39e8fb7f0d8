/*
 * An entity placing a template on a player display, with playback, scheduling and transition
 * fields and many link collections. Before it is tracked, BeforeTrackAsync loads the stored row
 * with the same Id and four of its link collections and compares them with this instance. When a
 * stored row exists, stored links missing here are queued as Deleted, this instance is queued as
 * Modified, new links are queued as Added, and matched links are detached. When none exists, the
 * instance and those four link sets are all queued as Added. The changes list passed in is the
 * shared output, and entries are appended in that order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common;
using Microsoft.EntityFrameworkCore;
using TrackingState = Calvora.Common.EntityState;

namespace Calvora.DAL.Entities
{
	public class PlayerDisplayTemplate : NorleTroEntity, INorleTroEntityWithDates
	{
		/// <summary>
		/// Every collection starts as an empty HashSet, so a freshly built instance can be
		/// enumerated and queried by BeforeTrackAsync without null checks.
		/// </summary>
		public PlayerDisplayTemplate()
		{
			DisplayPlaylistsZones = new HashSet<DisplayPlaylistZone>();
			ExternalDataComponentConfigs = new HashSet<ExternalDataComponentConfig>();
			PlayerDisplayModelDynamicInputValues = new HashSet<PlayerDisplayTemplateDynamicInputValue>();
			WebComponentConfigs = new HashSet<WebComponentConfig>();
			PlayerDisplayTemplateColorThemes = new HashSet<PlayerDisplayTemplateColorTheme>();
			RealEstateComponents = new HashSet<RealEstateComponent>();
			DirectoryComponentConfigs = new HashSet<DirectoryComponentConfig>();
			PlayerDisplayTemplatesFontFamilies = new HashSet<PlayerDisplayTemplatesFontFamilies>();
			MotionDetectionComponentConfigs = new HashSet<MotionDetectionComponentConfig>();
			TextToSpeechComponentConfigs = new HashSet<TextToSpeechComponentConfig>();
			TransportComponentConfigs = new HashSet<TransportComponentConfig>();
			LinkDisplayModelRecurrenceOptions = new HashSet<LinkDisplayModelRecurrenceOption>();
			PlayerDisplayTemplateDates = new HashSet<PlayerDisplayTemplateDates>();
		}

		public long DisplayId { get; set; }

		public long? TemplateId { get; set; }

		public int Playlength { get; set; }

		public byte Active { get; set; }

		public int Position { get; set; }

		[CreationDate]
		public DateTimeOffset CreationDate { get; set; }

		[ModificationDate]
		public DateTimeOffset LastUpdate { get; set; }

		public DateTime? StartDate { get; set; }

		public DateTime? EndDate { get; set; }

		public byte? TransitionType { get; set; }

		public decimal? TransitionDuration { get; set; }

		public string LanguageCode { get; set; }

		[StringLength(200)]
		public string Title { get; set; }

		/// <summary>
		/// Unlike the attributed collections below, this one carries no attribute, yet
		/// BeforeTrackAsync reconciles it by hand together with each link's RecurrenceOption.
		/// </summary>
		public ICollection<LinkDisplayModelRecurrenceOption> LinkDisplayModelRecurrenceOptions { get; set; }

		#region Related Entities

		/// <summary>
		/// Marked as a requirement keyed by DisplayId, whereas Template below is a parent keyed by
		/// the nullable TemplateId.
		/// </summary>
		[RelatedEntity(RelationType.Requirement, nameof(DisplayId), false, false)]
		public PlayerDisplay Display { get; set; }

		[RelatedEntity(RelationType.Parent, nameof(TemplateId), false, false)]
		public Template Template { get; set; }

		[RelatedEntityList(RelationType.Link, nameof(Id), false)]
		public ICollection<DisplayPlaylistZone> DisplayPlaylistsZones { get; set; }

		[RelatedEntityList(RelationType.Link, nameof(Id), false)]
		public ICollection<ExternalDataComponentConfig> ExternalDataComponentConfigs { get; set; }

		[RelatedEntityList(RelationType.Child, nameof(Id), false)]
		public ICollection<PlayerDisplayTemplateDynamicInputValue> PlayerDisplayModelDynamicInputValues { get; set; }

		/// <summary>
		/// This collection and the other unattributed ones here, apart from
		/// PlayerDisplayTemplateDates, are left untouched by BeforeTrackAsync.
		/// </summary>
		public ICollection<WebComponentConfig> WebComponentConfigs { get; set; }

		[RelatedEntityList(RelationType.Link, nameof(Id), false)]
		public ICollection<PlayerDisplayTemplateColorTheme> PlayerDisplayTemplateColorThemes { get; set; }

		public ICollection<RealEstateComponent> RealEstateComponents { get; set; }

		public ICollection<DirectoryComponentConfig> DirectoryComponentConfigs { get; set; }

		[RelatedEntityList(RelationType.Child, nameof(Id), false)]
		public ICollection<PlayerDisplayTemplatesFontFamilies> PlayerDisplayTemplatesFontFamilies { get; set; }

		public ICollection<MotionDetectionComponentConfig> MotionDetectionComponentConfigs { get; set; }

		public ICollection<TextToSpeechComponentConfig> TextToSpeechComponentConfigs { get; set; }

		public ICollection<TransportComponentConfig> TransportComponentConfigs { get; set; }

		/// <summary>
		/// This collection has no attribute, but BeforeTrackAsync reconciles it, matching rows on
		/// their start and end pair rather than on a key.
		/// </summary>
		public ICollection<PlayerDisplayTemplateDates> PlayerDisplayTemplateDates { get; set; }

		#endregion

		/// <summary>
		/// The collections are matched on different keys: font links by FontFamilyId, recurrence
		/// links by RecurrenceOptionId, dates by StartDate and EndDate together, and color themes
		/// by ColorThemeId.
		/// </summary>
		public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
		{

			// The four included collections are exactly the ones reconciled below; ThenInclude
			// loads each link's RecurrenceOption because it is deleted or added along with its
			// link. A null result means no row has this Id.
			var nuevoPlayerDisplayTemplate = await context.PlayerDisplayTemplates
                .Include(p => p.PlayerDisplayTemplateColorThemes)
                .Include(p => p.LinkDisplayModelRecurrenceOptions).ThenInclude(r => r.RecurrenceOption)
                .Include(p => p.PlayerDisplayTemplateDates)
                .Include(p => p.PlayerDisplayTemplatesFontFamilies)
                .FirstOrDefaultAsync(m => m.Id == Id)
                .ConfigureAwait(false);

			if (nuevoPlayerDisplayTemplate != null)
			{
				//Proceso para limpiar los datos de FontFamilies
				var linksFontFamilyToAdd = new List<PlayerDisplayTemplatesFontFamilies>();
				// Stored links with no FontFamilyId match in this instance are queued as Deleted and
				// remembered, so the second pass does not detach them.
				foreach (var add in nuevoPlayerDisplayTemplate.PlayerDisplayTemplatesFontFamilies.Where(db => !PlayerDisplayTemplatesFontFamilies.Any(i => i.FontFamilyId == db.FontFamilyId)))
				{
					add.EntityState = TrackingState.Deleted;
					changes.Add(add);
					linksFontFamilyToAdd.Add(add);
				}

				//Proceso para limpiar los datos de Recurrence
				var recurrencesToAdd = new List<LinkDisplayModelRecurrenceOption>();
				// Deleting a stored recurrence link also queues its RecurrenceOption as Deleted,
				// so the option goes with the link.
				foreach (var add in nuevoPlayerDisplayTemplate.LinkDisplayModelRecurrenceOptions.Where(db => !LinkDisplayModelRecurrenceOptions.Any(l => l.RecurrenceOptionId == db.RecurrenceOptionId)))
				{
					add.EntityState = TrackingState.Deleted;
					changes.Add(add);
					add.RecurrenceOption.EntityState = TrackingState.Deleted;
					changes.Add(add.RecurrenceOption);
					recurrencesToAdd.Add(add);
				}

				//Proceso para limpiar los datos de Fechas de emisión personalizadas
				var linkDatesToAdd = new List<PlayerDisplayTemplateDates>();
				// Dates match only when both ends are equal, so a changed range gives one delete here
				// and one add below rather than an edit.
				foreach (var add in nuevoPlayerDisplayTemplate.PlayerDisplayTemplateDates.Where(db => !PlayerDisplayTemplateDates.Any(l => l.StartDate == db.StartDate && l.EndDate == db.EndDate)))
				{
					add.EntityState = TrackingState.Deleted;
					changes.Add(add);
					linkDatesToAdd.Add(add);
				}

				//PROCESO PARA LIMPIAR LOS DATOS DE COLORES
				var linkThemeToAdd = new List<PlayerDisplayTemplateColorTheme>();
				// Color themes follow the same rule as font families, matched on ColorThemeId
				// alone.
				foreach (var add in nuevoPlayerDisplayTemplate.PlayerDisplayTemplateColorThemes.Where(db => !PlayerDisplayTemplateColorThemes.Any(l => l.ColorThemeId == db.ColorThemeId)))
				{
					add.EntityState = TrackingState.Deleted;
					changes.Add(add);
					linkThemeToAdd.Add(add);
				}

				// This instance leaves the context's tracking before its Id and state are set,
				// because the stored copy just loaded into the same context shares its key.
				context.Detach(this);

				Id = nuevoPlayerDisplayTemplate.Id;
				// The instance is queued as Modified once, after all the Deleted link entries.
				EntityState = TrackingState.Modified;
				changes.Add(this);

				// For example, with stored font links {1, 2} and incoming {2, 3}: the first pass
				// deletes 1, and here 3 is queued as Added while 2 is detached, so it produces no
				// change.
				foreach (var linkFontFamily in PlayerDisplayTemplatesFontFamilies.ToList())
				{
					if (nuevoPlayerDisplayTemplate.PlayerDisplayTemplatesFontFamilies.All(db => db.FontFamilyId != linkFontFamily.FontFamilyId))
					{
						linkFontFamily.EntityState = TrackingState.Added;
						changes.Add(linkFontFamily);
					}
					else if (!linksFontFamilyToAdd.Contains(linkFontFamily))
					{
						context.Entry(linkFontFamily).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
					}
				}

				// A matched recurrence link is detached, but its RecurrenceOption is set to
				// Modified, so edits to the option's own values are still saved while the link
				// itself is unchanged.
				foreach (var recurrence in LinkDisplayModelRecurrenceOptions.ToList())
				{
					if (nuevoPlayerDisplayTemplate.LinkDisplayModelRecurrenceOptions.All(db => db.RecurrenceOptionId != recurrence.RecurrenceOptionId))
					{
						recurrence.EntityState = TrackingState.Added;
						changes.Add(recurrence);
						recurrence.RecurrenceOption.EntityState = TrackingState.Added;
						changes.Add(recurrence.RecurrenceOption);
					}
					else if (!recurrencesToAdd.Contains(recurrence) && recurrence.EntityState != TrackingState.Deleted)
					{
						context.Entry(recurrence).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
						context.Entry(recurrence.RecurrenceOption).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
					}
				}

				foreach (var date in PlayerDisplayTemplateDates.ToList())
				{
					// For example, a stored range (S, E1) and an incoming range (S, E2) differ at
					// the end, so the incoming row reaches this branch and the stored one was
					// queued as Deleted above.
					if (nuevoPlayerDisplayTemplate.PlayerDisplayTemplateDates.All(db => db.StartDate != date.StartDate || db.EndDate != date.EndDate))
					{
						// A new row: the Id it came with may be the one of the stored row deleted above.
						context.Entry(date).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
						date.Id = 0;
						// Along with the Id reset just above, this makes the row an insert rather
						// than an update of the deleted row's key.
						date.EntityState = TrackingState.Added;
						changes.Add(date);
					}
					else if (!linkDatesToAdd.Contains(date) && date.EntityState != TrackingState.Deleted)
					{
						context.Entry(date).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
					}
				}

				foreach (var theme in PlayerDisplayTemplateColorThemes.ToList())
				{
					// The negated Any is the same test as the All with inequality used for font
					// families; matched themes are detached unless already queued for deletion.
					if (!nuevoPlayerDisplayTemplate.PlayerDisplayTemplateColorThemes.Any(db => db.ColorThemeId == theme.ColorThemeId))
					{
						theme.EntityState = TrackingState.Added;
						changes.Add(theme);
					}
					else if (!linkThemeToAdd.Contains(theme) && theme.EntityState != TrackingState.Deleted)
					{
						context.Entry(theme).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
					}
				}
			}
			else
			{
				// With no stored row, this instance and every link it holds, recurrence options
				// included, are queued as Added.
				EntityState = TrackingState.Added;
				// This instance is appended before its links, so in changes the parent entry comes
				// ahead of its child entries.
				changes.Add(this);

				foreach (var linkFontFamily in PlayerDisplayTemplatesFontFamilies)
				{
					linkFontFamily.EntityState = TrackingState.Added;
					changes.Add(linkFontFamily);
				}

				foreach (var date in PlayerDisplayTemplateDates)
				{
					date.EntityState = TrackingState.Added;
					changes.Add(date);
				}

				foreach (var recurrence in LinkDisplayModelRecurrenceOptions)
				{
					recurrence.EntityState = TrackingState.Added;
					changes.Add(recurrence);
					// Each RecurrenceOption is appended right after its own link, as in the
					// Modified branch.
					recurrence.RecurrenceOption.EntityState = TrackingState.Added;
					changes.Add(recurrence.RecurrenceOption);
				}

				foreach (var theme in PlayerDisplayTemplateColorThemes)
				{
					theme.EntityState = TrackingState.Added;
					changes.Add(theme);
				}
			}
		}
	}
}
