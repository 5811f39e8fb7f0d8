using Calvora.Common;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Playlist.Clips;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Data
{
    /// <summary>
    /// Represents a data provider configuration.
    /// </summary>
    public partial class DataProviderConfiguration
    {
        /// <summary>
        /// Caches keyed by the provider type's Guid, shared by every configuration. Entries are
        /// built on first use. Two threads may both compute a list, and the last AddOrUpdate wins.
        /// </summary>
        private static ConcurrentDictionary<Guid, List<KeyValuePair<PlaylistClipType, PlaylistClipSubType>>?> clipsTypes = new ConcurrentDictionary<Guid, List<KeyValuePair<PlaylistClipType, PlaylistClipSubType>>?>();
        private static ConcurrentDictionary<Guid, List<TemplateComponentTypes>?> componentsTypes = new ConcurrentDictionary<Guid, List<TemplateComponentTypes>?>();

        /// <summary>
        /// Gets the data provider type.
        /// </summary>
        /// <returns reference="Type"/>
        public Type? GetDataProviderType()
        {
            return DataProviderConfiguration.GetDataProviderTypeByGuid(this.Guid);
        }

        /// <summary>
        /// Only types that were found are stored. An unknown Guid triggers a full rescan on every
        /// call.
        /// </summary>
        private static ConcurrentDictionary<Guid, Type?> dataProviderTypes = new ConcurrentDictionary<Guid, Type?>();

        /// <summary>
        /// Gets the data provider type by its GUID.
        /// </summary>
        /// <param name="guid">The GUID of the data provider type.</param>
        /// <returns reference="Type"/>
        public static Type? GetDataProviderTypeByGuid(Guid guid)
        {
            if (DataProviderConfiguration.dataProviderTypes.TryGetValue(guid, out Type? dataProvider))
                return dataProvider;

            // Linear scan over all provider types on a cache miss. The first type whose definition
            // Guid matches is returned.
            foreach (Type dataProviderType in BaseDataProvider.GetDataProvidersTypes())
            {
                // Every type from GetDataProvidersTypes must carry
                // DataProviderDefinitionAttribute; otherwise First() throws.
                if ((dataProviderType.GetCustomAttributes(typeof(DataProviderDefinitionAttribute), false).First() as DataProviderDefinitionAttribute)!.Guid == guid)
                {
                    DataProviderConfiguration.dataProviderTypes.AddOrUpdate(guid,
                        key => dataProviderType,
                        (key, oldValue) => dataProviderType
                    );
                    return dataProviderType;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the clip types that this data provider implements.
        /// </summary>
        /// <returns reference="IReadOnlyCollection{PlaylistClipType}"/>
        public IReadOnlyCollection<KeyValuePair<PlaylistClipType, PlaylistClipSubType>> GetClipTypes()
        {
            List<KeyValuePair<PlaylistClipType, PlaylistClipSubType>>? clipsFound;
            // A hit returns a read-only view over the stored list. The stored list is never
            // modified after it is cached.
            if (DataProviderConfiguration.clipsTypes.TryGetValue(this.Guid, out clipsFound))
            {
                return clipsFound!.AsReadOnly();
            }
            clipsFound = new List<KeyValuePair<PlaylistClipType, PlaylistClipSubType>>();
            Type? dataProviderType = DataProviderConfiguration.GetDataProviderTypeByGuid(this.Guid);

            // An unknown provider gives an empty list that is not cached, so a later call looks
            // again.
            if (dataProviderType == null)
                return clipsFound;

            IEnumerable<Type> allClipTypes = Clip.GetAllClipTypes();

            // Only interfaces matching the open generic IClipDataProvider<,> are considered.
            foreach (Type clipInterface in dataProviderType.GetInterfaces().Where(i => ReflectionUtils.TypeIsAssignableFrom(typeof(IClipDataProvider<,>), i)))
            {
                // A clip type qualifies when one of its DataProviderInterfaceAttribute entries
                // names exactly this interface.
                foreach (Type clipType in allClipTypes.Where(c => c.GetCustomAttributes(typeof(DataProviderInterfaceAttribute), false).Any(a => (a as DataProviderInterfaceAttribute)!.InterfaceType == clipInterface)))
                {
                    var playlistClipType = Clip.GetClipTypeFromType(clipType);
                    if (!playlistClipType.HasValue)
                        continue;

                    // Only the DataProviderInterfaceAttribute entries on a qualifying clip type
                    // that name this interface contribute their sub-type.
                    foreach (var attribute in clipType.GetCustomAttributes(typeof(DataProviderInterfaceAttribute), false).Where(a => (a as DataProviderInterfaceAttribute)!.InterfaceType == clipInterface))
                    {
                        var dataProviderInterfaceAttribute = (attribute as DataProviderInterfaceAttribute)!;
                        // Pairs of the same clip type and sub-type are added only once, even if
                        // several interfaces lead to the same clip.
                        if (!clipsFound.Any(t => t.Key == playlistClipType && t.Value == dataProviderInterfaceAttribute.ClipSubType))
                        {
                            clipsFound.Add(new(playlistClipType.Value, dataProviderInterfaceAttribute.ClipSubType));
                        }
                    }
                }
            }
            DataProviderConfiguration.clipsTypes.AddOrUpdate(this.Guid,
                key => clipsFound,
                (key, oldValue) => clipsFound
            );
            return clipsFound.AsReadOnly();
        }

        /// <summary>
        /// Gets the component types that this data provider implements.
        /// </summary>
        /// <returns reference="IReadOnlyCollection{TemplateComponentTypes}"/>
        public IReadOnlyCollection<TemplateComponentTypes> GetComponentsTypes()
        {
            List<TemplateComponentTypes>? componentsFound;
            if (DataProviderConfiguration.componentsTypes.TryGetValue(this.Guid, out componentsFound))
            {
                return componentsFound!.AsReadOnly();
            }
            componentsFound = new List<TemplateComponentTypes>();
            Type? dataProviderType = DataProviderConfiguration.GetDataProviderTypeByGuid(this.Guid);

            // As with clip types, an unknown provider's empty result is not cached.
            if (dataProviderType == null)
                return componentsFound.AsReadOnly();

            IEnumerable<Type> allComponentTypes = TemplateComponentConfiguration.GetAllComponentTypes();

            // Only interfaces matching the open generic IComponentDataProvider<,> are considered.
            foreach (Type componentInterface in dataProviderType.GetInterfaces().Where(i => ReflectionUtils.TypeIsAssignableFrom(typeof(IComponentDataProvider<,>), i)))
            {
                foreach (Type componentType in allComponentTypes.Where(c => c.GetCustomAttributes(typeof(DataProviderInterfaceAttribute), false).Any(a => (a as DataProviderInterfaceAttribute)!.InterfaceType == componentInterface)))
                {
                    var componentTypeFromType = TemplateComponentConfiguration.GetComponentTypeFromType(componentType);
                    // Each component kind appears once, even when several component classes or
                    // interfaces map to it.
                    if (componentTypeFromType.HasValue && !componentsFound.Contains(componentTypeFromType.Value))
                        componentsFound.Add(componentTypeFromType.Value);
                }
            }
            DataProviderConfiguration.componentsTypes.AddOrUpdate(this.Guid,
                key => componentsFound,
                (key, oldValue) => componentsFound
            );
            return componentsFound.AsReadOnly();
        }

        /// <summary>
        /// Gets the configuration fields that this data provider has.
        /// </summary>
        /// <returns reference="IEnumerable{ConfigurationField}"/>
        public IEnumerable<ConfigurationField>? GetConfigurationFields()
        {
            return DataProviderConfiguration.GetConfigurationFields(this.Guid);
        }

        /// <summary>
        /// Gets the configuration fields that this data provider has.
        /// </summary>
        /// <param name="guid">The GUID of the data provider type.</param>
        /// <returns reference="IEnumerable{ConfigurationField}"/>
        public static IEnumerable<ConfigurationField>? GetConfigurationFields(Guid guid)
        {
            Type? dataProviderType = DataProviderConfiguration.GetDataProviderTypeByGuid(guid);
            // The provider type must expose a public static parameterless GetConfigurationFields.
            // An unknown Guid or a missing method throws here. A return value of another type
            // yields null.
            return dataProviderType!.GetMethod("GetConfigurationFields", BindingFlags.Public | BindingFlags.Static)!.Invoke(null, null) as IEnumerable<ConfigurationField>;
        }

        /// <summary>
        /// Gets the data of this data provider downloaded for a given clip.
        /// </summary>
        /// <param name="clip">The clip to download data for.</param>
        /// <param name="serviceProvider">The services provider.</param>
        /// <returns reference="IDatasourceData"/>
        /// <exception cref="DataProviderException">Thrown when the data provider for this data provider wasn't found or when the data
        /// is not meant to be downloaded for a clip.</exception>
        public async Task<IDatasourceData> GetDataForClipAsync(Clip clip, IServiceProvider serviceProvider)
        {
            Type? dataProviderType = this.GetDataProviderType();

            // This configuration is passed along so the provider can read its own stored values.
            return await BaseDataProvider.GetDataForClip(clip, serviceProvider, dataProviderType!, this).ConfigureAwait(false);
        }
    }

}
