/*
 * Repository for playlists that also answers which objects a playlist sits under. Parent lookups
 * build deferred id queries over display zones, source clips and the playlist's own data group,
 * and pass each to the base helper _GetParentsTypeWithIdentifierAsync with one shared result list.
 * One overload checks every kind, the other only what the caller asks for. GetQuery eagerly loads
 * tags and is also static, so callers holding only a context get the same shape.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using PlaylistModel = Calvora.EvtaVel.Playlist.PlaylistDefinition;
using Microsoft.EntityFrameworkCore;
using Calvora.Common;
using DataGroup = Calvora.Common.DataGroup;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class PlaylistRepository : BaseJalbeNorRepository<PlaylistModel, Calvora.DAL.Entities.Playlist>
    {
        protected override ObjectPermissionsObjectType ObjectShareType => ObjectPermissionsObjectType.PLAYLIST;

        public PlaylistRepository(IxraNix context,
            IAuthorizationService authorizationService,
            IRepositoryProvider repositoryProvider,
            IMapper mapper,
            Common.IUpdateNotifierService updateNotifierService = null,
            ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger) { }

        /// <summary>
        /// Checks display template links, then clips, then the data group, each step writing into
        /// the same result list.
        /// </summary>
        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var result = new List<TypeWithIdentifier>();
            var displayPlaylistsZonesIds = _context.DisplayPlaylistsZones
                .Where(p => p.PlaylistId == (long)identifier)
                .Select(p => p.Id);

            await _GetParentsTypeWithIdentifierAsync<long, DisplayTemplateLinkPlaylist>(displayPlaylistsZonesIds, result, false).ConfigureAwait(false);

            var clipsIds = _context.PlaylistSourceClips
                .Where(p => p.TargetPlaylist == (long)identifier)
                .Select(p => p.PlaylistElementId);

            await _GetParentsTypeWithIdentifierAsync<long, Clip>(clipsIds, result, false).ConfigureAwait(false);

            // The HasValue filter drops playlists without a data group, so reading Value never
            // meets a null.
            var dataGroupIds =
                _context.Playlists
                .Where(p => p.Id == (long)identifier && p.DataGroupId.HasValue)
                .Select(p => p.DataGroupId.Value);

            await _GetParentsTypeWithIdentifierAsync<long, DataGroup>(dataGroupIds, result, true).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// The narrowed lookup is driven by lookingForTypes, which must not be null, because Any
        /// would throw. Player or Site takes precedence: through the else-if, a Display request is
        /// served only when neither is asked for. Clips are looked up on every call, so an empty
        /// lookingForTypes still returns clip parents.
        /// </summary>
        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier, ICollection<System.Type> lookingForTypes)
        {
            var result = new List<TypeWithIdentifier>();
            if (lookingForTypes.Any(t => t == typeof(Calvora.EvtaVel.Products.Player.PlayerDefinition) || t == typeof(Calvora.EvtaVel.Products.Site)))
            {
                // Convert.ToInt64 accepts any convertible form, but the clip and data group
                // queries below unbox with (long), so the identifier must still be a boxed long.
                var playlistId = System.Convert.ToInt64(identifier);
                // Walks from the zone through the display to the player. Rows without a player, or
                // whose player, site or group account is flagged Deleted, are dropped, and
                // Distinct reports a player reached through several zones once. Player and Site
                // requests alike get player ids.
                var playersIds = _context.DisplayPlaylistsZones
                    .Where(p => p.PlaylistId == playlistId && p.Display.Display.PlayerId.HasValue && !p.Display.Display.Player.Deleted
                    && !p.Display.Display.Player.Site.Deleted
                    && !p.Display.Display.Player.Site.GroupAccount.Deleted)
                    .Select(p => p.Display.Display.PlayerId.Value)
                    .Distinct();

                await _GetParentsTypeWithIdentifierAsync<long, Calvora.EvtaVel.Products.Player.PlayerDefinition>(playersIds, result, false).ConfigureAwait(false);
            }
            else if (lookingForTypes.Any(t => t == typeof(Calvora.EvtaVel.Display.DisplayDefinition)))
            {
                var playlistId = System.Convert.ToInt64(identifier);
                // No Deleted checks apply here, unlike the player branch; Distinct collapses a
                // display that uses the playlist in several zones.
                var displaysIds = _context.DisplayPlaylistsZones
                    .Where(p => p.PlaylistId == playlistId)
                    .Select(p => p.Display.DisplayId)
                    .Distinct();

                await _GetParentsTypeWithIdentifierAsync<long, Calvora.EvtaVel.Display.DisplayDefinition>(displaysIds, result, false).ConfigureAwait(false);
            }

            var clipsIds = _context.PlaylistSourceClips
                .Where(p => p.TargetPlaylist == (long)identifier)
                .Select(p => p.PlaylistElementId);

            await _GetParentsTypeWithIdentifierAsync<long, Clip>(clipsIds, result, false).ConfigureAwait(false);

            if (lookingForTypes.Any(t => t == typeof(AccountGroup) || t == typeof(DataGroup)))
            {
                var dataGroupIds =
                   _context.Playlists
                   .Where(p => p.Id == (long)identifier && p.DataGroupId.HasValue)
                   .Select(p => p.DataGroupId.Value);

                await _GetParentsTypeWithIdentifierAsync<long, DataGroup>(dataGroupIds, result, true).ConfigureAwait(false);
            }
            return result;
        }

        protected override IQueryable<Calvora.DAL.Entities.Playlist> GetQuery() => GetQuery(_context);

        public static IQueryable<Calvora.DAL.Entities.Playlist> GetQuery(IxraNix context)
        {
            return context.Playlists.Include(t => t.PlaylistTags);
        }
    }
}
