using Calvora.EvtaVel.Playlist.Clips;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Calvora.EvtaVel.Iplayer.ModelDefinition;
using Calvora.EvtaVel.Data;
using System.Linq;

namespace Calvora.EvtaVel.Iplayer
{
    /// <summary>
    /// <para>
    /// Defines provider that provides requested definitions.
    /// </para>
    /// </summary>
    public interface IDefinitionProvider
    {
        /// <summary>
        /// <para>
        /// Determines if this <see cref="IDefinitionProvider" /> supports caching.
        /// </para>
        /// <para>
        /// Getting <see cref="bool" /> equal to <see langword="true" /> means, the <see cref="IDefinitionProvider" /> supports caching.
        /// </para>
        /// <para>
        /// Getting <see cref="bool" /> equal to <see langword="false" /> means, the <see cref="IDefinitionProvider" /> does not support caching.
        /// </para>
        /// </summary>
        bool SupportsCache { get; }

        /// <summary>
        /// <para>
        /// Determines if this <see cref="IDefinitionProvider" /> supports local data provider mode. If <see langword="true"/> the provider handles the data request actively, if false only after request.
        /// </para>
        /// <para>
        /// Getting <see cref="bool" /> equal to <see langword="true" /> means, the <see cref="IDefinitionProvider" /> supports local data mode.
        /// </para>
        /// <para>
        /// Getting <see cref="bool" /> equal to <see langword="false" /> means, the <see cref="IDefinitionProvider" /> does not support local data mode.
        /// </para>
        /// </summary>
        bool SupportsLocalDataProvider { get; set; }

        /// <summary>
        /// <para>
        /// Gets player definition from provider.
        /// </para>
        /// </summary>
        /// <returns>
        /// <see cref="IplayerDefinition"/>
        /// </returns>
        Task<IplayerDefinition> GetPlayerDefinitionAsync(long displayId, IplayerFilePath filePath);

        /// <summary>
        /// <para>
        /// Gets player data from this provider.
        /// </para>
        /// </summary>
        /// <returns>
        /// <see cref="PlayerData"/>
        /// </returns>
        Task<PlayerData> GetPlayerDataAsync(long displayId, Boolean isUpdate, IplayerFilePath filePath);

        /// <summary>
        /// <para>
        /// Sync related data based on a changes made to a clip's order value in the content plan
        /// </para>
        /// </summary>
        /// <returns>
        /// <see cref="Task"/>
        /// </returns>
        Task<(IEnumerable<PlayerData.Datasource>, IEnumerable<DataProviderConfiguration>)> UpdateClipDataAsync(long displayId, Clip clip);

        /// <summary>
        /// <para>
        /// Sync related data based on a changes made to the clips' order value in the content plan
        /// </para>
        /// </summary>
        /// <returns>
        /// <see cref="Task"/>
        /// </returns>
        Task<(IEnumerable<PlayerData.Datasource>, IEnumerable<DataProviderConfiguration>)> UpdateClipsDataAsync(long displayId, IEnumerable<Clip> clips);

        /// <summary>
        /// <para>
        /// Gets new player data from this provider
        /// </para>
        /// </summary>
        /// <returns>
        /// <see cref="Task"/>
        /// </returns>
        Task<(IEnumerable<PlayerData.Datasource>, IEnumerable<DataProviderConfiguration>)> GetPlayerDataUpdatesAsync(long displayId, IplayerFilePath filePath);

        /// <summary>
        /// <para>
        /// Invalidates the cache of this provider.
        /// </para>
        /// </summary>
        /// <returns>
        /// <see cref="Task"/>
        /// </returns>
        Task InvalidateCacheAsync();
        /// <summary>
        /// Undocumented on the interface. Its effect depends on the implementation.
        /// </summary>
        void SetOverrideCurrentTime(DateTime overrideTime);
    }
}
