/*
 * One scheduled external data feed, merged from every external data settings entry that reads the
 * same source. Add keeps one entry per settings id. RefreshValues folds the list into a single
 * refresh rate, request timeout and matcher and processor values, and it reports whether anything
 * changed. UpdateExternalDataSettings copies the feed's values back onto every entry.
 */
using Calvora.EvtaVel.Data;
using System;
using System.Collections.Generic;

namespace Calvora.EvtaVel.BusinessLayer.Scheduler
{
    public class ExternalUpdateInfo : IEquatable<ExternalUpdateInfo>
    {
        public string UrlOrPath { get; set; }
        public string RequestHeaders { get; set; }
        public int RefreshRate { get; set; }
        public byte RequestTimeout { get;  set; }
        public string RelatedUriMatcher { get; set; }
        public string RelatedUriMatcherParameter { get; set; }
        public bool CheckRelatedFile { get; set; }
        public ExternalDataTypes ExternalDataType { get; set; }
        /// <summary>
        /// Key returned by the scheduler when the feed's job was registered.
        /// </summary>
        public string JobKey { get;  set; }
        public string DataProcessor { get; set; }
        public string DataProcessorParameter { get; set; }
        public List<ExternalDataSettings> ExternalDataSettings { get; set; } = new List<ExternalDataSettings>();

        public ExternalUpdateInfo()
        {
        }
        /// <summary>
        /// Starts the merged list with the given settings, so RefreshValues has at least one entry.
        /// </summary>
        public ExternalUpdateInfo(ExternalDataSettings externalDataSettings)
        {
            UrlOrPath = externalDataSettings.Url;
            RequestHeaders = externalDataSettings.RequestHeaders;
            RefreshRate = externalDataSettings.RefreshRate;
            RequestTimeout = externalDataSettings.RequestTimeout;
            ExternalDataType = externalDataSettings.DataType;
            RelatedUriMatcher = externalDataSettings.RelatedUriMatcher;
            RelatedUriMatcherParameter = externalDataSettings.RelatedUriMatcherParameter;

            CheckRelatedFile = false;
            DataProcessor = externalDataSettings.DataProcessor;
            DataProcessorParameter = externalDataSettings.DataProcessorParameter;

            Add(externalDataSettings);
        }
        /// <summary>
        /// Builds a fresh settings object from the feed's values; its id and list membership are
        /// not set.
        /// </summary>
        public ExternalDataSettings TransposeInExternalDataSettings()
        {
            return new ExternalDataSettings()
            {
                Url = UrlOrPath,
                RequestHeaders = RequestHeaders,
                RefreshRate = RefreshRate,
                RequestTimeout = RequestTimeout,
                DataType = ExternalDataType,
                RelatedUriMatcher = RelatedUriMatcher,
                RelatedUriMatcherParameter = RelatedUriMatcherParameter,
                DataProcessor = DataProcessor,
                DataProcessorParameter = DataProcessorParameter
            };
        }
        /// <summary>
        /// Replaces an entry with the same id instead of adding a duplicate; the new one goes to
        /// the end of the list.
        /// </summary>
        public void Add(ExternalDataSettings externalDataSettings)
        {
            ExternalDataSettings.RemoveAll(s => s.Id == externalDataSettings.Id);
            ExternalDataSettings.Add(externalDataSettings);
        }
        public void UpdateExternalDataSettings()
        {
            foreach (var s in ExternalDataSettings)
            {
                s.RefreshRate = RefreshRate;
                s.RelatedUriMatcher = RelatedUriMatcher;
                s.RelatedUriMatcherParameter = RelatedUriMatcherParameter;
                s.DataProcessor = DataProcessor;
                s.DataProcessorParameter = DataProcessorParameter;
                s.RequestTimeout = RequestTimeout;
            }
        }
        /// <summary>
        /// Takes the smallest refresh rate and the largest timeout, never below 5. For example,
        /// entries with rates 60 and 30 and timeouts 3 and 10 give RefreshRate 30 and
        /// RequestTimeout 10. Matcher and processor values end up as those of the last entry. A
        /// current rate of 0 always counts as a change.
        /// </summary>
        public bool RefreshValues()
        {
            bool changed = false;
            int minRefreshRate = 0;
            byte maxRequestTimeout = 5;

            foreach (var s in ExternalDataSettings)
            {
                // A rate of 0 restarts the minimum. Rates 60, 0, 45 end as 45.
                if (minRefreshRate == 0 || s.RefreshRate < minRefreshRate)
                {
                    minRefreshRate = s.RefreshRate;
                }

                if (s.RequestTimeout > maxRequestTimeout)
                {
                    maxRequestTimeout = s.RequestTimeout;
                }

                if (RelatedUriMatcher != s.RelatedUriMatcher)
                {
                    RelatedUriMatcher = s.RelatedUriMatcher;
                    changed = true;
                }

                if (RelatedUriMatcherParameter != s.RelatedUriMatcherParameter)
                {
                    RelatedUriMatcherParameter = s.RelatedUriMatcherParameter;
                    changed = true;
                }

                if (DataProcessor != s.DataProcessor)
                {
                    DataProcessor = s.DataProcessor;
                    changed = true;
                }

                if (DataProcessorParameter != s.DataProcessorParameter)
                {
                    DataProcessorParameter = s.DataProcessorParameter;
                    changed = true;
                }
            }

            if (RefreshRate == 0 || RefreshRate != minRefreshRate)
            {
                RefreshRate = minRefreshRate;
                changed = true;
            }

            if (RequestTimeout != maxRequestTimeout)
            {
                RequestTimeout = maxRequestTimeout;
                changed = true;
            }

            return changed;
        }

        /// <summary>
        /// Compares the same five values the tracker uses to find a feed; rate, timeout and
        /// matchers are ignored.
        /// </summary>
        public bool Equals(ExternalUpdateInfo other)
        {
            if (other == null)
            {
                return false;
            }

            return this.UrlOrPath == other.UrlOrPath
                && RequestHeaders == other.RequestHeaders 
                && ExternalDataType == other.ExternalDataType 
                && DataProcessor == other.DataProcessor 
                && DataProcessorParameter == other.DataProcessorParameter;
        }

        public override string ToString()
        {
            return GetType().ToString() + "-" + UrlOrPath?.ToString();
        }
    }
}
