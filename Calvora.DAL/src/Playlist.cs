/*
 * Playlist entity with its zones, elements, source clips and tag links. Before tracking, it loads
 * any stored copy with its tags and reconciles the tag links. Stored links missing from the
 * incoming set or flagged Deleted are marked Deleted, new ones are marked Added, and matching ones
 * are detached so they stay as stored. For a playlist not yet stored, each incoming tag is marked
 * Added. IgnoreTags skips this reconciliation in both cases.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Calvora.Common;
using EntityState = Calvora.Common.EntityState;
using Microsoft.EntityFrameworkCore;

namespace Calvora.DAL.Entities;

public class Playlist : NorleTroEntity, INorleTroEntityWithDates
{
	public Playlist()
	{
		DisplayPlaylistsZones = new HashSet<DisplayPlaylistZone>();
		PlaylistElements = new HashSet<PlaylistElement>();
		PlaylistSourceClips = new HashSet<PlaylistSourceClip>();
		PlaylistTags = new HashSet<PlaylistTag>();
	}

	public string Name { get; set; }
	public long? DataGroupId { get; set; }
	[ModificationDate]
	public DateTimeOffset LastUpdate { get; set; }
	[CreationDate]
	public DateTimeOffset CreationDate { get; set; }
	public int? PreferredWidth { get; set; }
	public decimal? TransitionLength { get; set; }
	public byte? TransitionType { get; set; }
	public int? PreferredHeight { get; set; }
	public byte? UseAnalytics { get; set; }
	public int? Playlength { get; set; }

	[StringLength(500)]
	public string ControlServerUrl { get; set; }

	[RelatedEntity(RelationType.ParentContainer, nameof(DataGroupId))]
	public DataGroup DataGroup { get; set; }
	[RelatedEntityList(RelationType.Child, nameof(DisplayPlaylistZone.Id))]
	public ICollection<DisplayPlaylistZone> DisplayPlaylistsZones { get; set; }
	[RelatedEntityList(RelationType.Child, nameof(PlaylistElement.Id))]
	public ICollection<PlaylistElement> PlaylistElements { get; set; }
	[RelatedEntityList(RelationType.Child, nameof(PlaylistSourceClip.Id))]
	public ICollection<PlaylistSourceClip> PlaylistSourceClips { get; set; }
	[RelatedEntityList(RelationType.Link, nameof(PlaylistTag.Id))]
	public ICollection<PlaylistTag> PlaylistTags { get; set; }

	/// <summary>
	/// Not stored in the database; set it to leave tag links unchanged, for example when only some
	/// playlist images change.
	/// </summary>
	[NotMapped]
	public bool IgnoreTags { get; set; }
	public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
	{
		var item = await context.Playlists.Include(s => s.PlaylistTags).Where(m => m.Id == Id).FirstOrDefaultAsync().ConfigureAwait(false);
		if (item != null)
		{
			if (!IgnoreTags) // para que no se marken como eliminados cuando se cambian una deteminadas imagenes de la playlist
			{
				List<PlaylistTag> newTags = new List<PlaylistTag>();
				// Example: with stored tags 1 and 2 and incoming tags 2 and 3, tag 1 is marked
				// Deleted and remembered in newTags.
				foreach (var db in item.PlaylistTags.Where(db => !PlaylistTags.Any(l => l.TagId == db.TagId) || PlaylistTags.Any(l => l.TagId == db.TagId && l.EntityState == EntityState.Deleted)))
				{
					db.EntityState = EntityState.Deleted;
					changes.Add(db);
					newTags.Add(db);
				}

				foreach (var tag in PlaylistTags.ToList())
				{
					// Tag 3 from that example is not stored, so it is marked Added.
					if (!item.PlaylistTags.Any(db => db.TagId == tag.TagId))
					{
						tag.EntityState = EntityState.Added;
						changes.Add(tag);
					}
					else
					{
						// Tag 2 already exists, so detaching the incoming copy stops the context
						// from writing it again, unless it is the instance just marked Deleted.
						if (!newTags.Contains(tag))
						{
							context.Entry(tag).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
						}
					}
				}
			}


		}
		else
		{
			// There is no stored playlist, so each incoming tag link is new.
			if (!IgnoreTags)
			{
				foreach (var tag in PlaylistTags)
				{
					tag.EntityState = EntityState.Added;
					changes.Add(tag);
				}
			}
		}
	}
}
