/*
 * Base class for data providers. It holds the logger, an optional scheduler and the configuration,
 * and its static helpers find provider types by reflection and fetch clip data through them. The
 * constructor rejects any subclass that does not declare its own public static
 * GetConfigurationFields. Per-configuration state lives in static dictionaries keyed by
 * Configuration.Id, so every instance with the same Id sees the same last-update map, and
 * SetConfiguration must run before that map is read. GetKnownDataProviders reads each discovered
 * type's DataProviderDefinitionAttribute, and GetBaseDataProviderForClipType filters that list
 * down to base providers. GetDataForClip resolves a provider from the service provider and invokes
 * its clip-specific GetDataForClipAsync by reflection.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.Common.Scheduler;
using Calvora.EvtaVel.Alerts;
using Calvora.EvtaVel.Data.External;
using Calvora.EvtaVel.Playlist.Clips;
using Newtonsoft.Json;

namespace Calvora.EvtaVel.Data
{
    public abstract class BaseDataProvider : IDataProvider
    {
        protected ICalvoraLogger logger;
        protected IScheduler scheduler;
        public DataProviderConfiguration Configuration { get; private set; }
        private static ConcurrentDictionary<long, ConcurrentDictionary<string, DateTimeOffset>> _DataGatheringErrorsLastSent = new ConcurrentDictionary<long, ConcurrentDictionary<string, DateTimeOffset>>();
        /// <summary>
        /// Static, so it outlives instances: keyed by Configuration.Id, and each inner map holds
        /// one timestamp per URL string.
        /// </summary>
        private static ConcurrentDictionary<long, ConcurrentDictionary<string, DateTimeOffset>> _DataProvidersLastKnownLastUpdateByUrl = new ConcurrentDictionary<long, ConcurrentDictionary<string, DateTimeOffset>>();
        private static IEnumerable<Type> dataProvidersTypes;


        protected bool HasScheduler => scheduler != null;

        protected ConcurrentDictionary<string, DateTimeOffset> DataProvidersLastKnownLastUpdateByUrl
        {
            get
            {
                // Throws rather than fall back to a default key, because the map is chosen by
                // configuration Id.
                if (Configuration == null)
                {
                    throw new InvalidOperationException("Configuration must be set before calling DataProvidersLastKnownLastUpdateByUrl");
                }

                ConcurrentDictionary<string, DateTimeOffset> dictionary;
                // The fast path returns the existing map; otherwise GetOrAdd stores the new one.
                // If another thread added a map first, GetOrAdd returns that stored map and the
                // new one is dropped, so all callers with one Id share a single map.
                if (_DataProvidersLastKnownLastUpdateByUrl.TryGetValue(Configuration.Id, out dictionary))
                {
                    return dictionary;
                }

                dictionary = new ConcurrentDictionary<string, DateTimeOffset>();
                return _DataProvidersLastKnownLastUpdateByUrl.GetOrAdd(Configuration.Id, dictionary);
            }
        }

        public string ConfigurationName => Configuration?.Name;
        public static IEnumerable<ConfigurationField> GetConfigurationFields()
        {
            return new List<ConfigurationField>();
        }


        public BaseDataProvider(ICalvoraLogger logger, IScheduler scheduler = null)
        {
            // GetMethod with Static and Public but no FlattenHierarchy sees only statics declared
            // on the runtime type itself. The base class's own GetConfigurationFields therefore
            // does not satisfy this check, and each subclass must declare one.
            if (this.GetType().GetMethod(nameof(GetConfigurationFields), BindingFlags.Static | BindingFlags.Public) == null)
            {
                throw new InvalidOperationException("DataProviders must implemented a GetConfigurationFields static method");
            }

            this.logger = logger;
            this.scheduler = scheduler;
        }

        public virtual void SetConfiguration(DataProviderConfiguration configuration)
        {
            this.Configuration = configuration;
        }

        
        /// <summary>
        /// A hook for subclasses; the base ignores the value.
        /// </summary>
        public virtual void SetOverrideCurrentTime(DateTimeOffset overrideCurrentTime)
        {

        }

        public static IEnumerable<Type> GetDataProvidersTypes()
        {
            if (dataProvidersTypes == null)
            {
                // The cached value is a deferred LINQ query, so the abstract and IDataProvider
                // filters are reapplied to the captured type sequence on each enumeration.
                dataProvidersTypes = ReflectionUtils.GetTypes().Where(t => !t.IsAbstract && t.GetInterfaces().Any(i => i == typeof(IDataProvider)));
            }

            return dataProvidersTypes;
        }

        public static IEnumerable<DataProviderConfiguration> GetKnownDataProviders(bool includeSpecific = true, bool includeBase = false)
        {
            var dataProviderConfigurations = new List<DataProviderConfiguration>();
            foreach (var type in GetDataProvidersTypes())
            {
                // Since inherit is false, the attribute must sit on the type itself; First throws
                // InvalidOperationException for a discovered type that lacks it.
                var attribute = type.GetCustomAttributes(typeof(DataProviderDefinitionAttribute), false).First() as DataProviderDefinitionAttribute;
                // With the defaults, only non-base providers are returned; (false, true) returns
                // only base ones, (true, true) returns both and (false, false) returns none.
                if ((attribute.Base == false && includeSpecific) || (attribute.Base == true && includeBase))
                {
                    // Only Name and Guid are filled in.
                    dataProviderConfigurations.Add(new DataProviderConfiguration { Name = attribute.Name, Guid = attribute.Guid });
                }
            }

            return dataProviderConfigurations;
        }

        public static void SetBaseDataProviderConfigurationValues(DataProviderConfiguration configuration, IServiceProvider serviceProvider)
        {
        }


        /// <summary>
        /// Searches base providers only; the first one whose clip types contain this exact type and
        /// subtype pair wins; Guid.Empty when none lists it.
        /// </summary>
        public static Guid GetBaseDataProviderForClipType(PlaylistClipType clipType, PlaylistClipSubType clipSubType)
        {
             return GetKnownDataProviders(false, true).FirstOrDefault(d => d.GetClipTypes().Any(c => c.Key == clipType && c.Value == clipSubType))?.Guid ?? Guid.Empty;
        }

        public static async Task<IDatasourceData> GetDataForClip(Clip clip, IServiceProvider serviceProvider, Type dataProviderType, DataProviderConfiguration dataProviderConfiguration = null)
        {
            var dataProvider = serviceProvider.GetService(dataProviderType) as IDataProvider;
            // The configuration is applied only when one is given; otherwise the resolved instance
            // is used as is.
            if (dataProviderConfiguration != null)
            {
                dataProvider.SetConfiguration(dataProviderConfiguration);
            }

            // The method is looked up using the clip's runtime type, so a provider can offer a
            // GetDataForClipAsync overload per clip class.
            var task = dataProviderType.GetMethod("GetDataForClipAsync", new Type[] { clip.GetType(), typeof(IServiceProvider) })
                    .Invoke(dataProvider, new object[] { clip, serviceProvider });
            // Awaiting through dynamic accepts whatever Task result type the method returns;
            // ConfigureAwait(false) avoids resuming on the caller's context.
            var result = await ((dynamic)task).ConfigureAwait(false);

            // A result that is not IDatasourceData becomes null.
            return result as IDatasourceData;
        }
    }
}
