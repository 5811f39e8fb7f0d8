/*
 * Loads, saves and deletes clips on behalf of the repository base class. Fetch goes through the
 * playlists API client, while get, save and delete go through the playlist services, which the
 * constructor gives a GodIdentity. Each loaded clip is marked Unchanged, together with its child
 * collections, before it is returned and cached.
 */
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Playlists;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using Ical.Net.Serialization.DataTypes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    public class ClipRepository : BaseIClientRepository<Calvora.EvtaVel.Playlist.Clips.Clip>
    {
        private IPlaylistsClient _playlistsClient;
        private PlaylistServices _playlistsServices;

        public ClipRepository(IPlaylistsClient playlistsClient, PlaylistServices playlistServices, ICalvoraLogger logger = null) : base(logger)
        {
            this._playlistsClient = playlistsClient;
            this._playlistsServices = playlistServices;
            // Set once here, so every later call on this services instance runs under that
            // identity.
            this._playlistsServices.AttachIdentity(new EvtaVel.BusinessLayer.Identities.GodIdentity() { });
        }

        /// <summary>
        /// Walks the clip and its child lists, skipping any list that is null, and gives them all
        /// the same state. The directory filters are checked on their own, but the message, parking
        /// and external-data checks form one else-if chain, so at most one of those three applies.
        /// </summary>
        public static void SetEntityState(Calvora.EvtaVel.Playlist.Clips.Clip clip, EntityState state)
        {
            clip.EntityState = state;
            if (clip.ClipDynamicFieldList != null)
                foreach (var cdf in clip.ClipDynamicFieldList)
                    cdf.EntityState = state;
            if (clip.ClipSchedules != null)
                foreach (var s in clip.ClipSchedules)
                    s.EntityState = state;
            if (clip.ValidityDates != null)
                foreach (var v in clip.ValidityDates)
                    v.EntityState = state;
            if (clip.Languages != null)
                foreach (var l in clip.Languages)
                    l.EntityState = state;
            if (clip.ClipFontFamilies != null)
                foreach (var cff in clip.ClipFontFamilies)
                    cff.EntityState = state;
            // Directory Clip
            if (clip is DirectoryClip dc)
            {
                if (dc.DirectoryCategoryFilters != null)
                    foreach (var cat in dc.DirectoryCategoryFilters)
                        cat.EntityState = state;
            }
            // Message Clip
            if (clip is MessageClip mc)
            {
                if (mc.MessagesToShow != null)
                    foreach (var messages in mc.MessagesToShow)
                        messages.EntityState = state;
            }
            // Parking Clip
            else if (clip is ParkingClip pc)
            {
                if (pc.ParkingClipParkings != null)
                    foreach (var parkings in pc.ParkingClipParkings)
                        parkings.EntityState = state;
                if (pc.ParkingStatusFilters != null)
                    foreach (var psf in pc.ParkingStatusFilters)
                        psf.EntityState = state;
            }
            // External Data Clip
            else if (clip is ExternalDataClip exdc)
            {
                if (exdc.ExternalDataSettings != null)
                    foreach (var exd in exdc.ExternalDataSettings)
                    {
                        // Each external data setting may carry a parking settings object, which
                        // gets the same state.
                        exd.EntityState = state;
                        if (exd.ExternalDataClipParkingSettings != null)
                            exd.ExternalDataClipParkingSettings.EntityState = state;
                    }
            }
        }

        protected async override Task<IBaseEntity> _FetchAsync(object identifier, System.Threading.CancellationToken cancellationToken)
        {
            // Convert.ToInt64 accepts any convertible identifier: int 42 and string "42" both
            // become 42L. A value that cannot convert throws here.
            var entity = await this._playlistsClient.GetClipAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);
            // A null clip is returned as is, and the base class caches that miss.
            if (entity != null)
                SetEntityState(entity, EntityState.Unchanged);
            return entity;
        }

        protected async override Task<IBaseEntity> _GetAsync(object identifier, System.Threading.CancellationToken cancellationToken)
        {
            // Uses the same conversion as _FetchAsync, but the clip comes from the playlist
            // services rather than the API client.
            var entity = await _playlistsServices.GetClipAsync(Convert.ToInt64(identifier), false).ConfigureAwait(false);
            if (entity != null)
                SetEntityState(entity, EntityState.Unchanged);
            return entity;
        }

        protected async override Task<SaveResult> _PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            // A resource that is not a Clip throws InvalidCastException here, which PersistAsync
            // turns into a Failed result.
            return await _playlistsServices.SaveClipAsync((Calvora.EvtaVel.Playlist.Clips.Clip)resource, resourcesToDelete).ConfigureAwait(false);
        }

        protected async override Task<DeleteResult> _DeleteAsync(IBaseEntity resource, bool saveChanges = true)
        {
            // Only the clip's Id is passed on; any failure is reported by DeleteAsync as a Failed
            // result.
            return await _playlistsServices.DeleteClipAsync(((Calvora.EvtaVel.Playlist.Clips.Clip)resource).Id).ConfigureAwait(false);
        }
    }
}
