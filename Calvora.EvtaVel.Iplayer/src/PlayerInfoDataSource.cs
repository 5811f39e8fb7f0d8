/*
 * Copies one display's definition, its player and the player's content path into flat properties
 * that templates read under the "PlayerInfo" data identifier.
 */
using System;
using System.Collections.Generic;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Iplayer.ModelDefinition;

namespace Calvora.EvtaVel.Iplayer
{
    /// <summary>
    /// The "_PlayerInfo" data templates read: which display and player they run on, and where its
    /// content is served from.
    /// </summary>
    public class PlayerInfoDataSource : IDatasourceData
    {
        public long DisplayId { get; set; }
        public string DisplayName { get; set; }
        public long PlayerId { get; set; }
        public string SiteName { get; set; }
        public string Timezone { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public string ContentPath { get; set; }

        public PlayerInfoDataSource(Display.DisplayDefinition display, IplayerFilePath filePath)
        {
            DisplayId = display.Id;
            DisplayName = display.Name;
            PlayerId = display.PlayerId;
            // A display without a player leaves SiteName and Timezone null instead of throwing,
            // while PlayerId still comes from the display.
            SiteName = display.Player?.SiteName;
            Timezone = display.Player?.Timezone;
            Width = display.ResolutionWidth;
            Height = display.ResolutionHeight;
            ContentPath = filePath.ContentPath;
            LastUpdate = display.LastUpdate;
        }

        /// <summary>
        /// Display 42 gives "PlayerInfo_42", so each display has its own identifier while
        /// DataIdentifier stays the same.
        /// </summary>
        public string UniqueIdentifier => $"PlayerInfo_{DisplayId}";

        public string DataIdentifier => "PlayerInfo";

        /// <summary>
        /// Get-only, so it keeps the display's LastUpdate from construction.
        /// </summary>
        public DateTimeOffset LastUpdate { get; }

        /// <summary>
        /// Returns a new empty dictionary on each call, so this source reports no entities in use.
        /// </summary>
        public IDictionary<string, ICollection<object>> GetEntitiesInUse() => new Dictionary<string, ICollection<object>>();
    }
}
