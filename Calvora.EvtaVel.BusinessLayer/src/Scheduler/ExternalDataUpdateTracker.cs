/*
 * Keeps the scheduler jobs for external data feeds and for clips in step with their settings.
 * Settings that share URL, headers, data type and processor values are merged into one
 * ExternalUpdateInfo with a single job, under _lock. Clips are tracked by id in a concurrent
 * dictionary, each with zero to two jobs. Every change removes the old jobs before registering new
 * ones, so an item never holds stale and fresh jobs together. Without a scheduler, the bookkeeping
 * still runs but no job is registered or removed.
 */
using Calvora.Common;
using Calvora.Common.Scheduler;
using Calvora.EvtaVel.BusinessLayer.Scheduler.Job;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Playlist.Clips;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Calvora.EvtaVel.BusinessLayer.Scheduler
{
    public class ExternalDataUpdateTracker
    {
        #region fields and properties
        IScheduler _Scheduler;
        ISessionProvider sessionProvider;

        // A copy taken under the lock, so callers enumerate it while feeds are added or removed.
        public List<ExternalUpdateInfo> UpdateInfos { get { lock (_lock) { return _UpdateInfos.ToList(); } } }
        /// <summary>
        /// Only read or changed while _lock is held.
        /// </summary>
        private List<ExternalUpdateInfo> _UpdateInfos = new List<ExternalUpdateInfo>();
        private object _lock = new object();
        /// <summary>
        /// Keyed by clip id; an entry stays after deactivation, with its job keys emptied.
        /// </summary>
        protected ConcurrentDictionary<long, ClipUpdateInfo> ClipUpdateInfos = new ConcurrentDictionary<long, ClipUpdateInfo>();
        #endregion
        #region ctor
        /// <summary>
        /// The scheduler is optional; when it is null, every AddJob and RemoveJob call does
        /// nothing.
        /// </summary>
        public ExternalDataUpdateTracker(ISessionProvider sessionProvider, IScheduler scheduler = null)
        {
            _Scheduler = scheduler;
            this.sessionProvider = sessionProvider;
        }
        #endregion
        #region AddOrUpdate
        public void AddOrUpdate(ExternalDataSettings settings)
        {
            lock (_lock)
            {
                // These five values identify a feed, so two settings that differ only in refresh
                // rate, timeout or matcher share one entry and one job.
                var existingUpdateInfo = _UpdateInfos.FirstOrDefault(u => u.UrlOrPath == settings.Url
                                                                && u.RequestHeaders == settings.RequestHeaders
                                                                && u.ExternalDataType == settings.DataType
                                                                && u.DataProcessor == settings.DataProcessor && u.DataProcessorParameter == settings.DataProcessorParameter);

                if (existingUpdateInfo != null)
                {
                    Update(existingUpdateInfo, settings);

                    return;
                }

                ExternalUpdateInfo externalUpdateInfo = new ExternalUpdateInfo(settings);

                Add(externalUpdateInfo);
            }
        }
        /// <summary>
        /// A known, deactivated clip loses its jobs but keeps its dictionary entry. Its empty
        /// JobKeys later forces a rebuild on reactivation, even when its values are unchanged.
        /// </summary>
        public void AddOrUpdate(IEntityWithRefreshRate clip)
        {
            if (ClipUpdateInfos.TryGetValue(clip.Id, out ClipUpdateInfo existingUpdateInfo))
            {
                if (clip is Clip && !(clip as Clip).IsActive)
                {
                    RemoveJob(existingUpdateInfo);

                    return;
                }

                // Jobs are rebuilt when one of the three scheduling values changed or, after a
                // deactivation, none is left. An unchanged clip keeps its running jobs.
                if (((clip.RefreshRate != existingUpdateInfo.RefreshRate)
                        || ((clip as IEntityWithExpectedRefreshRate)?.ExpectedRefreshRate != existingUpdateInfo.ExpectedRefreshRate)
                        || (clip.RefreshOnDateChange != existingUpdateInfo.RefreshOnDateChange)
                        || (existingUpdateInfo.JobKeys.Count == 0)))
                {
                    existingUpdateInfo.RefreshRate = clip.RefreshRate;
                    existingUpdateInfo.ExpectedRefreshRate = (clip as IEntityWithExpectedRefreshRate)?.ExpectedRefreshRate;
                    existingUpdateInfo.RefreshOnDateChange = clip.RefreshOnDateChange;

                    RemoveJob(existingUpdateInfo);
                    AddJob(existingUpdateInfo);
                }

                return;
            }
            else
            {
                // An inactive clip that is not yet tracked is ignored, so no entry or job is
                // created.
                if (clip is Clip && !(clip as Clip).IsActive)
                {
                    return;
                }

                existingUpdateInfo = new ClipUpdateInfo(clip.Id, clip.RefreshRate, (clip as IEntityWithExpectedRefreshRate)?.ExpectedRefreshRate, clip.RefreshOnDateChange);

                // If another thread added the same id first, this call registers nothing and
                // leaves the jobs to that thread.
                if (ClipUpdateInfos.TryAdd(clip.Id, existingUpdateInfo))
                {
                    AddJob(existingUpdateInfo);
                }
            }
        }
        #endregion
        #region RemoveAJobByUrl
        public void RemoveAJobByUrl(ExternalDataSettings settings)
        {
            RemoveAJobByUrl(settings.Url, settings.RequestHeaders, settings.DataType, settings.DataProcessor, settings.DataProcessorParameter);
        }
        /// <summary>
        /// Matching uses the same five values as AddOrUpdate. When nothing matches, nothing
        /// happens.
        /// </summary>
        public void RemoveAJobByUrl(string url, string requestHeaders, ExternalDataTypes externalDataType, string dataProcessor, string dataProcessorParameter)
        {
            lock (_lock)
            {
                var existingUpdateInfo = _UpdateInfos.FirstOrDefault(u => u.UrlOrPath == url &&
                                                      u.RequestHeaders == requestHeaders && u.ExternalDataType == externalDataType
                                                      && u.DataProcessor == dataProcessor && u.DataProcessorParameter == dataProcessorParameter);

                if (existingUpdateInfo != null)
                {
                    RemoveJob(existingUpdateInfo);
                    _UpdateInfos.Remove(existingUpdateInfo);
                }
            }
        }
        #endregion
        #region private methods
        /// <summary>
        /// Callers hold _lock.
        /// </summary>
        protected void Add(ExternalUpdateInfo info)
        {
            _UpdateInfos.Add(info);

            AddJob(info);
        }
        /// <summary>
        /// The incoming settings are merged first, and the feed's aggregated values are recomputed
        /// from all merged settings. The job is rebuilt only when that recomputation reports a
        /// change; otherwise the running job is kept untouched.
        /// </summary>
        protected void Update(ExternalUpdateInfo info, ExternalDataSettings settings)
        {
            info.CheckRelatedFile = false;

            info.Add(settings);

            if (info.RefreshValues())
            {
                RemoveJob(info);
                // Here the incoming settings' refresh rate and timeout are put on the feed.
                // UpdateExternalDataSettings then copies them onto every merged settings entry.
                info.RefreshRate = settings.RefreshRate;
                info.RequestTimeout = settings.RequestTimeout;

                // CheckRelatedFile was reset above, and it turns true only when the matcher values
                // differ from the feed's.
                if ((settings.RelatedUriMatcher != info.RelatedUriMatcher) || (settings.RelatedUriMatcherParameter != info.RelatedUriMatcherParameter))
                {
                    info.RelatedUriMatcher = settings.RelatedUriMatcher;
                    info.RelatedUriMatcherParameter = settings.RelatedUriMatcherParameter;

                    info.CheckRelatedFile = true;
                }

                if ((settings.DataProcessor != info.DataProcessor) || (settings.DataProcessorParameter != info.DataProcessorParameter))
                {
                    info.DataProcessor = settings.DataProcessor;
                    info.DataProcessorParameter = settings.DataProcessorParameter;
                }

                info.UpdateExternalDataSettings();

                AddJob(info);
            }
        }

        /// <summary>
        /// The stored JobKey is left in place after unregistering.
        /// </summary>
        protected void RemoveJob(ExternalUpdateInfo info)
        {
            if (_Scheduler != null && !string.IsNullOrEmpty(info.JobKey))
            {
                _Scheduler.UnRegister(info.JobKey);
            }
        }
        /// <summary>
        /// A refresh rate of 0 or less registers no job. For example, RefreshRate 60 gives a job
        /// repeating every 60 seconds.
        /// </summary>
        protected void AddJob(ExternalUpdateInfo info)
        {
            if (_Scheduler != null && info.RefreshRate > 0)
            {
                var ts = TimeSpan.FromSeconds(info.RefreshRate);

                info.JobKey = _Scheduler.Register(new ExternalDataProviderUpdateJobDefinition(info), ts);
            }
        }
        /// <summary>
        /// The key list is cleared only when a scheduler exists.
        /// </summary>
        protected void RemoveJob(ClipUpdateInfo info)
        {
            if (_Scheduler != null)
            {
                foreach (var jobKey in info.JobKeys)
                {
                    _Scheduler.UnRegister(jobKey);
                }

                info.JobKeys.Clear();
            }
        }
        /// <summary>
        /// Registers up to two jobs. A periodic one first runs one interval from now; for example,
        /// RefreshRate 0 with ExpectedRefreshRate 10 runs every 30 seconds. A null
        /// ExpectedRefreshRate makes the second test false.
        /// </summary>
        protected void AddJob(ClipUpdateInfo info)
        {
            if (_Scheduler != null)
            {
                if ((info.RefreshRate > 0) || (info.ExpectedRefreshRate > 0))
                {
                    info.JobKeys.Add(_Scheduler.Register(new ClipUpdateJobDefinition(info), DateTime.Now.Add(info.TimeSpan), info.TimeSpan));
                }
            }

            if (_Scheduler != null && info.RefreshOnDateChange)
            {
                // A second job for date changes starts at the next local midnight and repeats
                // daily by an iCalendar-style recurrence rule.
                info.JobKeys.Add(_Scheduler.Register(new ClipUpdateJobDefinition(info), DateTime.Today.AddDays(1), "FREQ=DAILY;INTERVAL=1"));
            }
        }
        #endregion
        #region public
        /// <summary>
        /// Works on a locked copy. URLs are compared after trimming, headers exactly; data type and
        /// processor are ignored, so the first of several matching feeds wins. A null urlOrPath
        /// throws.
        /// </summary>
        public ExternalUpdateInfo GetByUrlAndHeaders(string urlOrPath, string requestHeaders)
        {
            return UpdateInfos.FirstOrDefault(u => u.UrlOrPath.Trim() == urlOrPath.Trim() && u.RequestHeaders == requestHeaders);
        }
        #endregion
    }
}
