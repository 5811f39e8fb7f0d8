/*
 * Supplies Facebook page data to clips by reading it from an HTTP endpoint and keeping it in a
 * caching store. It goes back to the source once a stored validation time is more than four
 * minutes old. GetDataForClipAsync stamps the clip's refresh rate and builds a cache key from
 * configuration and clip identifiers. It passes that key to GetFromCacheAsync, which checks a
 * status entry stored on disk to decide whether to call GetDataAsync or reuse stored data. After
 * each call, whether it succeeded or failed, the clip is recorded with the update tracker when one
 * was supplied.
 */
using Calvora.Common.Logging;
using Calvora.Common.Scheduler;
using Calvora.Common.Utils;
using Calvora.EvtaVel.BusinessLayer.Caching;
using Calvora.EvtaVel.BusinessLayer.Configuration;
using Calvora.EvtaVel.BusinessLayer.Scheduler;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Facebook;
using Calvora.EvtaVel.Playlist.Clips;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.DataProviders
{
    [DataProviderDefinition("FacebookDataProvider", Guid, false)]
    public class FacebookDataProvider : BaseDataProvider, IFacebookClipDataProvider
    {
        /// <summary>
        /// Used both as the provider's definition id and as part of every cache key, so changing it
        /// leaves entries stored under the old keys unreachable.
        /// </summary>
        protected const string Guid = "14e1d118-e104-4772-b09c-e6079a844967";

        /// <summary>
        /// Appended to a data key to form the key of its status entry, which holds the time the
        /// data was last validated; the data itself is stored under the bare key.
        /// </summary>
        private const string CACHING_STORE_UTILS_STATUS_SUFFIX = "_CachingStoreUtilsStatus";

        private readonly ExternalDataUpdateTracker updateTracker;
        private readonly ICachingStore cachingStore;
        private readonly HttpClient httpClient;
        private readonly FacebookSettings facebookSettings;

        /// <summary>
        /// Each of these properties rescans the configuration values on every access and returns
        /// the first entry whose key matches exactly, so a duplicate key resolves to its first
        /// occurrence; an absent key yields null.
        /// </summary>
        protected string? UserEmail { get => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == "UserEmail")?.Value; }

        protected string? UserId { get => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == "UserId")?.Value; }

        protected string? AccessToken { get => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == "AccessToken")?.Value; }

        protected string? TokenType { get => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == "TokenType")?.Value; }

        protected string? ExpiresIn { get => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == "ExpiresIn")?.Value; }

        protected string? PageToken { get => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == "PageToken")?.Value; }

        protected string? PageId { get => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == "PageId")?.Value; }

        protected string? PageName { get => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == "PageName")?.Value; }

        /// <summary>
        /// Refresh interval in seconds; it is copied onto every clip served and, minus one minute,
        /// sets the window after which cached data is revalidated.
        /// </summary>
        public int RefreshRate => 300;

        /// <summary>
        /// All dependencies except the logger are optional and stored with null-forgiving
        /// assignments. Only updateTracker is checked for null before use: cachingStore is used on
        /// every lookup, and httpClient and facebookSettings are used whenever PageId is set.
        /// </summary>
        public FacebookDataProvider(ICalvoraLogger logger, ExternalDataUpdateTracker? updateTracker = null, IScheduler? scheduler = null, ICachingStore? cachingStore = null, HttpClient? httpClient = null, IOptions<FacebookSettings>? facebookSettings = null)
            : base(logger, scheduler)
        {
            this.logger = logger;
            this.updateTracker = updateTracker!;
            this.cachingStore = cachingStore!;
            this.httpClient = httpClient!;
            this.facebookSettings = facebookSettings?.Value!;
        }

        /// <summary>
        /// Returns the twelve keys this provider expects in its configuration, in a fixed order.
        /// All are text fields except PageId, typed as a Facebook page field, and FacebookButton,
        /// typed as a Facebook button field; the property getters above read eight of these keys.
        /// </summary>
        public static IEnumerable<ConfigurationField> GetConfigurationFields()
        {
            return new List<ConfigurationField>()
            {
                new ConfigurationField()
                {
                    FieldType = Template.DynamicFieldType.Text,
                    KeyName = "UserId"
                },
                new ConfigurationField()
                {
                    FieldType = Template.DynamicFieldType.Text,
                    KeyName = "UserEmail"
                },
                new ConfigurationField()
                {
                    FieldType = Template.DynamicFieldType.Text,
                    KeyName = "FacebookName"
                },
                new ConfigurationField()
                {
                    FieldType = Template.DynamicFieldType.Text,
                    KeyName = "AccessToken"
                },
                new ConfigurationField()
                {
                    FieldType = Template.DynamicFieldType.Text,
                    KeyName = "TokenType"
                },
                new ConfigurationField()
                {
                    FieldType = Template.DynamicFieldType.Text,
                    KeyName = "ExpiresIn"
                },
                new ConfigurationField()
                {
                    FieldType = Template.DynamicFieldType.Text,
                    KeyName = "EvvavioUserId"
                },
                new ConfigurationField()
                {
                    FieldType = Template.DynamicFieldType.Text,
                    KeyName = "EvvavioUserName"
                },
                new ConfigurationField()
                {
                    FieldType = Template.DynamicFieldType.Text,
                    KeyName = "PageToken"
                },
                new ConfigurationField()
                {
                    FieldType = Template.DynamicFieldType.Text,
                    KeyName = "PageName"
                },
                new ConfigurationField()
                {
                    FieldType = Template.DynamicFieldType.FacebookPage,
                    KeyName = "PageId"
                },
                new ConfigurationField()
                {
                    FieldType = Template.DynamicFieldType.FacebookButton,
                    KeyName = "FacebookButton"
                }
            };
        }

        /// <summary>
        /// The refresh rate is set before the lookup, so it is in place even if the lookup throws.
        /// The finally block registers the clip with the tracker whether the lookup returned or
        /// failed, and any exception still reaches the caller.
        /// </summary>
        public async Task<FacebookClipData> GetDataForClipAsync(FacebookClip clip, IServiceProvider serviceProvider)
        {
            clip.RefreshRate = RefreshRate;
            try
            {
                return await _GetDataForClipAsync(clip).ConfigureAwait(false);
            }
            finally
            {
                if (updateTracker is not null)
                {
                    updateTracker.AddOrUpdate(clip);
                }
            }
        }

        private async Task<FacebookClipData> _GetDataForClipAsync(FacebookClip clip)
        {
            // A null UserId adds nothing to the concatenation. For example, UserId "7", template
            // id 3 and data provider id 9 give "7" + "3" + "FacebookDataProvider" + Guid + "9"
            // before CalculateKey is applied.
            string? key = UserId + clip.TemplateId + "FacebookDataProvider" + Guid + clip.DataProviderId;

            try
            {
                // The calculated key, not the raw string, is the base for both the data entry and
                // its status entry.
                FacebookWithModificationDate facebookData = await GetFromCacheAsync(CachingStoreUtils.CalculateKey(key), clip).ConfigureAwait(false);

                return new FacebookClipData(clip, facebookData);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses the disk-stored status entry as a clock: data is refreshed when no status exists or
        /// the window has passed. Otherwise data is read from the disk store, and the source is
        /// loaded only if nothing is stored there.
        /// </summary>
        private async Task<FacebookWithModificationDate?> GetFromCacheAsync(string key, FacebookClip clip)
        {
            CachingStoreUtilsStatus? status = await cachingStore.GetObjectAsync<CachingStoreUtilsStatus>(key + CACHING_STORE_UTILS_STATUS_SUFFIX, CachingDestination.Disk).ConfigureAwait(false);

            DateTimeOffset? statusLastModificationDate = status?.LastValidation;
            // 300 seconds minus one minute gives a 240-second window, so a status validated at
            // time t triggers a refresh on calls after t plus four minutes.
            TimeSpan? timeSpan = TimeSpan.FromSeconds(RefreshRate).Subtract(TimeSpan.FromMinutes(1));

            DateTimeOffset? itsTime = statusLastModificationDate + timeSpan;

            // A missing status forces a refresh; itsTime has a value whenever the status time
            // does, so the second check compares real timestamps.
            bool needUpdateDataFromSource = !statusLastModificationDate.HasValue || (itsTime.HasValue && itsTime < DateTimeOffset.Now);

            // Get source data if needed.
            if (needUpdateDataFromSource)
            {
                FacebookWithModificationDate? posts = await GetDataAsync(clip).ConfigureAwait(false);

                // The shown GetDataAsync always returns an object, so this fallback comes into
                // play only when an override returns null.
                if (posts == null)
                {
                    // When no data has been retrieved from source, fall back to the data saved on disk.
                    posts = await cachingStore.GetObjectAsync<FacebookWithModificationDate>(key, CachingDestination.Disk).ConfigureAwait(false);

                    if (posts == null)
                    {
                        // If the disk store also has nothing, the source is asked once more and
                        // that result is cached in memory for 15 minutes.
                        posts = await GetDataAsync(clip).ConfigureAwait(false);
                        await cachingStore.PutAsync(key, posts, new CachingOptions(CachingDestination.Memory, DateTimeOffset.Now, TimeSpan.FromMinutes(15))).ConfigureAwait(false);
                    }
                }
                else
                {
                    // Put data from the source in the memory cache.
                    await cachingStore.PutAsync(key, posts, new CachingOptions(CachingDestination.Memory, DateTimeOffset.Now, TimeSpan.FromMinutes(15))).ConfigureAwait(false);
                }

                // The status is renewed with the current time in every refresh outcome, so calls
                // in the next window skip the source even when this round fell back to stored
                // data.
                status = new CachingStoreUtilsStatus(UserId!, DateTimeOffset.Now);
                // Written to disk because that is the destination read back at the start of
                // GetFromCacheAsync.
                await cachingStore.PutAsync(key + CACHING_STORE_UTILS_STATUS_SUFFIX, status, new CachingOptions(CachingDestination.Disk, DateTimeOffset.Now)).ConfigureAwait(false);

                return posts;
            }

            // Retrieve data that has already been loaded before to the disk.
            FacebookWithModificationDate? facebook = await cachingStore.GetObjectAsync<FacebookWithModificationDate>(key, CachingDestination.Disk).ConfigureAwait(false);
            // Within the window the source is contacted only when the disk store has no data, and
            // that load restarts the window by writing a fresh status.
            if (facebook == null)
            {
                // Load data from source if not available from the disk cache.
                facebook = await GetDataAsync(clip).ConfigureAwait(false);
                await cachingStore.PutAsync(key, facebook, new CachingOptions(CachingDestination.Memory, DateTimeOffset.Now, TimeSpan.FromMinutes(15))).ConfigureAwait(false);

                status = new CachingStoreUtilsStatus(UserId!, DateTimeOffset.Now);
                await cachingStore.PutAsync(key + CACHING_STORE_UTILS_STATUS_SUFFIX, status, new CachingOptions(CachingDestination.Disk, DateTimeOffset.Now)).ConfigureAwait(false);
            }

            return facebook;
        }

        /// <summary>
        /// Gets the actual data from Facebook
        /// </summary>
        /// <param name="clip">The Clip object that contains all information</param>
        /// <returns>A task which returns an object containing the loaded page data</returns>
        protected virtual async Task<FacebookWithModificationDate?> GetDataAsync(FacebookClip clip)
        {
            // LastModificationDate is set to the fetch time even when no page ends up loaded.
            FacebookWithModificationDate facebook = new()
            {
                LastModificationDate = DateTimeOffset.Now,
            };

            // Without a PageId no request is made, and the returned object has no page assigned.
            if (string.IsNullOrEmpty(PageId) == false)
            {
                // The clip's requested attributes are comma-joined, so attributes "a" and "b"
                // become "a,b".
                var fields = string.Join(",", clip.GetAttributesToLoad());

                // The settings URL template takes positional arguments: {0} the clip's data
                // provider id, {1} the post count, {2} the period as an integer, {3} the number of
                // days and {4} the field list.
                using (var response = await httpClient.GetAsync(string.Format(facebookSettings.GetFacebookPageUrl, clip.DataProviderId, clip.AmountOfPostsToLoad, (int)clip.PeriodToDisplay, clip.NumberOfDays, fields)).ConfigureAwait(false))
                {
                    using (Stream? contentStream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    {
                        // The using blocks dispose of the stream and the response once the page
                        // has been deserialized.
                        var page = StreamUtils.DeserializeJsonFromStream<FacebookPage>(contentStream);

                        facebook.Page = page;
                    }
                }
            }

            return facebook;
        }

        public async Task<List<FacebookClipData>> GetDatasForClipAsync(FacebookClip clip, IServiceProvider serviceProvider)
        {
            // Wraps the single result in a one-element list; an exception from the lookup
            // propagates unchanged.
            return [await GetDataForClipAsync(clip, serviceProvider).ConfigureAwait(false)];
        }
    }
}
