/*
 * Keeps each cached player resource as a JSON text file, named after the resource, in the
 * configured cache folder, using Newtonsoft.Json in both directions. Every Save serializes and
 * goes through WriteToDisk, and every Get reads through ReadFromDisk and deserializes, with
 * GetRessourcePath building a path only for allow-listed names. Disk failures become false on
 * write and null on read. The display schedule is split over two files and merged on load.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Newtonsoft.Json;
using Calvora.EvtaVel;
using Calvora.EvtaVel.Products.Player;
using Calvora.Common.Utils;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Alerts;
using Calvora.EvtaVel.Data.Schedule;

namespace Calvora.EvtaVel.Iwatch.Core.Caching
{
    class JsonFileCacheProvider : ICacheProvider
    {
        /// <summary>
        /// Fixed set of names that may become file names; any other name makes GetRessourcePath
        /// throw, which the disk helpers turn into a failed result.
        /// </summary>
        private static readonly List<string> AllowedRessourceName = new List<string>() { "Commands", "Displays", "DisplayOnOffSchedule", "DisplayOnOffScheduleEntries", "IwatchConfiguration", "AlertsThreshold" };
        private bool disposedValue;

        /// <summary>
        /// Read on each access, so a change to the global cache path redirects later reads and
        /// writes.
        /// </summary>
        public string CacheFolderPath => GlobalConfiguration.CachePath;

        #region Helper Methods
        private bool WriteToDisk(string ressourceName, string data)
        {
            // Empty data returns false without touching the disk; Newtonsoft turns a null object
            // into the text null, so a null argument still writes a file.
            if (string.IsNullOrEmpty(data))
                return false;
            try
            {
                // The folder is created on first write, so reads before any save fail to find the
                // file and return null.
                if (!Directory.Exists(CacheFolderPath))
                    Directory.CreateDirectory(CacheFolderPath);
                File.WriteAllText(GetRessourcePath(ressourceName), data);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        private string ReadFromDisk(string ressourceName)
        {
            try
            {
                // Checked before the allow-list lookup; either rejection throws inside the try and
                // ends as a null result, the same as a missing or unreadable file.
                if (!IoUtils.IsValidFileName(ressourceName))
                    throw new ArgumentException($"Invalid ressource name : {ressourceName} ", ressourceName);
                return File.ReadAllText(GetRessourcePath(ressourceName));
            }
            catch (Exception)
            {
                return null;
            }
        }

        private string GetRessourcePath(string ressourceName)
        {
            if (!AllowedRessourceName.Contains(ressourceName))
                throw new ArgumentException($"Invalid ressource name : {ressourceName} ", ressourceName);
            return Path.Combine(CacheFolderPath, ressourceName + ".json");
        }

        #endregion

        #region Data methods

        public List<PlayerCommand> GetCommands()
        {
            var data = ReadFromDisk("Commands");

            if (data == null)
                return null;
            // Malformed JSON is not caught here, so a deserialization exception reaches the
            // caller, unlike a missing file, which yields null.
            return JsonConvert.DeserializeObject<List<PlayerCommand>>(data);
        }

        public List<DisplayDefinition> GetDisplays()
        {
            var data = ReadFromDisk("Displays");

            if (data == null)
                return null;
            return JsonConvert.DeserializeObject<List<DisplayDefinition>>(data);
        }

        public PlayerDisplayOnOffSchedule GetDisplayOnOffSchedule()
        {
            var data = ReadFromDisk("DisplayOnOffSchedule");
            if (data == null)
                return null;
            // Entries from the second file replace whatever the schedule file held only when both
            // parse to non-null values; otherwise the schedule keeps its own deserialized entries.
            var sch = JsonConvert.DeserializeObject<PlayerDisplayOnOffSchedule>(data);
            if (sch != null)
            {
                data = ReadFromDisk("DisplayOnOffScheduleEntries");
                if (data != null)
                {
                    var entries = JsonConvert.DeserializeObject<List<ScheduleEntry>>(data);
                    if (entries != null)
                        sch.Entries = entries;
                }
            }
            return sch;
        }

        public bool SaveDisplayOnOffSchedule(PlayerDisplayOnOffSchedule schedule)
        {
            // The entries file is written only after the schedule file succeeds; if it then fails,
            // the result is false although the schedule file has already been written.
            if (WriteToDisk("DisplayOnOffSchedule", JsonConvert.SerializeObject(schedule)))
                return WriteToDisk("DisplayOnOffScheduleEntries", JsonConvert.SerializeObject(schedule?.Entries));
            return false;
        }
        public bool SaveCommands(List<PlayerCommand> commands)
        {
            return WriteToDisk("Commands", JsonConvert.SerializeObject(commands));
        }

        public bool SaveDisplays(List<DisplayDefinition> displays)
        {
            return WriteToDisk("Displays", JsonConvert.SerializeObject(displays));
        }

        public IwatchPlayerConfig GetConfiguration()
        {
            var data = ReadFromDisk("IwatchConfiguration");

            if (data == null)
                return null;

            return JsonConvert.DeserializeObject<IwatchPlayerConfig>(data);
        }

        public bool SaveConfiguration(IwatchPlayerConfig iwatchPlayerConfig)
        {
            return WriteToDisk("IwatchConfiguration", JsonConvert.SerializeObject(iwatchPlayerConfig));
        }
        public List<ThresholdsConfigurationThreshold> GetAlertThresholds()
        {
            var data = ReadFromDisk("AlertsThreshold");

            if (data == null)
                return null;

            return JsonConvert.DeserializeObject<List<ThresholdsConfigurationThreshold>>(data);
        }
        public bool SaveAlertThresholds(List<ThresholdsConfigurationThreshold> thresholds)
        {
            return WriteToDisk("AlertsThreshold", JsonConvert.SerializeObject(thresholds));
        }

        #endregion

        #region IDisposable
        /// <summary>
        /// Only marks the instance disposed; no files or streams stay open between calls.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
