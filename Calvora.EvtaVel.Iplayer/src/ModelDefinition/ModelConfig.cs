using System;
using System.Collections.Generic;
using System.Linq;
using Ical.Net;
using Ical.Net.CalendarComponents;
using Ical.Net.DataTypes;
using Ical.Net.Serialization;
using Calvora.Common;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Messages;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Iplayer.ModelDefinition.Recurrence;
using Calvora.EvtaVel.Iplayer.XmlToJsonConverterUtil;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Playlist.Transitions;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Template;

namespace Calvora.EvtaVel.Iplayer.ModelDefinition
{

    /// <summary>
    /// Holds a player's configuration. Display on/off and upgrade schedules are kept as iCalendar
    /// event text, one string per schedule entry, not as schedule objects.
    /// </summary>
    public class ModelConfig
    {

        // Properties

        public List<object> Config { get; set; } = [];

        public IplayerFilePath Path { get; set; }

        public List<object> ThemeColor { get; set; } = [];

        public List<ClipDataSourceInfo> DataSources { get; set; } = [];

        public List<string> DisplaySchedule { get; set; } = [];

        public List<string> UpgradeSchedule { get; set; } = [];

        public List<PlayerCommand> PlayerCommands { get; set; } = [];

        public string DefaultLanguage { get; set; }

        public string CurrentTemplateLanguage { get; set; }

        public Products.Player.PlayerDefinition PlayerDefinition { get; set; }

        public Display.DisplayDefinition DisplayDefinition { get; set; }

        public string WeatherApiUrl { get; set; }

        // Constructor

        public ModelConfig()
        {
            Config = [];
            ThemeColor = [];
            DataSources = [];
            DisplaySchedule = [];
            UpgradeSchedule = [];
            PlayerCommands = [];
        }

        /// <summary>
        /// A null filePath becomes a new IplayerFilePath, so Path is never null after this
        /// constructor. A null schedule leaves its list empty. A non-null playerCommands list is
        /// stored as the same reference, not copied.
        /// </summary>
        public ModelConfig(
            IplayerFilePath filePath,
            PlayerDisplayOnOffSchedule? displayOnOffSchedule = null,
            PlayerUpgradeSchedule? playerUpgradeSchedule = null,
            List<PlayerCommand>? playerCommands = null,
            Display.DisplayDefinition? displayDefinition = null,
            Products.Player.PlayerDefinition? playerDefinition = null)
        {
            this.Path = filePath ?? new IplayerFilePath();
            this.DefaultLanguage = null;
            this.CurrentTemplateLanguage = null;
            this.PlayerDefinition = playerDefinition;
            this.DisplayDefinition = displayDefinition;
            // One serializer is reused for every entry of both schedules.
            var serializer = new EventSerializer();
            if (displayOnOffSchedule != null)
            {
                foreach (var entry in displayOnOffSchedule.Entries)
                {
                    this.DisplaySchedule.Add(GetScheduleEntryAsString(entry, serializer));
                }
            }
            if (playerUpgradeSchedule != null)
            {
                foreach (var entry in playerUpgradeSchedule.Entries)
                {
                    this.UpgradeSchedule.Add(GetScheduleEntryAsString(entry, serializer));
                }
            }
            if (playerCommands != null)
            {
                this.PlayerCommands = playerCommands;
            }
        }

        /// <summary>
        /// Builds one calendar event and returns its serialized property lines without the
        /// BEGIN:VEVENT and END:VEVENT wrapper lines. The removal only matches CRLF line endings.
        /// </summary>
        private string GetScheduleEntryAsString(ScheduleEntry entry, EventSerializer serializer)
        {
#if OTHER_VARIANT // another variant of this method body, built on Ical.Net 4 members (settable IsAllDay and HasTime, FrequencyType.None, Period(CalDateTime)) that the referenced Ical.Net 5 lacks; not compiled
            var calendarEvent = new CalendarEvent
            {
                DtStart = new CalDateTime(entry.Start),
                DtEnd = new CalDateTime(entry.End),
                IsAllDay = entry.IsAllDay
            };

            if (!string.IsNullOrEmpty(entry.RecurrenceRule))
            {
                RecurrencePattern pattern = new(entry.RecurrenceRule);
                // A rule string that parses to no frequency is dropped, so the event carries no
                // RRULE rather than an empty one.
                if (pattern.Frequency != FrequencyType.None)
                {
                    calendarEvent.RecurrenceRules = [pattern];
                }
            }

            if (!string.IsNullOrEmpty(entry.RecurrenceException))
            {
                PeriodList dates = new PeriodList();
                // Each exception is moved to UTC and cut to its date, and HasTime makes it
                // serialize as midnight date-time. For example, 01:00 local at UTC+2 is 23:00 UTC
                // the day before, so the previous day is excluded.
                foreach (DateTime d in entry.GetRecurrenceException())
                {
                    DateTime utc = d.ToUniversalTime();
                    CalDateTime cal = new CalDateTime(utc.Year, utc.Month, utc.Day)
                    {
                        HasTime = true
                    };
                    dates.Add(new Period(cal));
                }
                // If the exception text yields no dates, no EXDATE is written.
                if (dates.Count > 0)
                {
                    calendarEvent.ExceptionDates = [dates];
                }
            }

            // For all-day entries the end is recomputed as exactly one day after the start, so
            // entry.End is ignored.
            if (calendarEvent.IsAllDay)
            {
                calendarEvent.DtStart.HasTime = true;
                calendarEvent.DtEnd.HasTime = true;
                calendarEvent.DtEnd = calendarEvent.DtStart.AddDays(1);
            }
#else
            var calendarEvent = new CalendarEvent
            {
                DtStart = new CalDateTime(entry.Start),
                DtEnd = new CalDateTime(entry.End)
            };

            if (!string.IsNullOrEmpty(entry.RecurrenceRule))
            {
                // A rule string without a frequency is dropped (Ical.Net 5 refuses to parse it), so
                // the event carries no RRULE rather than an empty one.
                try
                {
                    calendarEvent.RecurrenceRules = [new RecurrencePattern(entry.RecurrenceRule)];
                }
                catch (ArgumentOutOfRangeException) { }
            }

            if (!string.IsNullOrEmpty(entry.RecurrenceException))
            {
                // Each exception is moved to UTC and cut to its date, and serializes as midnight
                // date-time. For example, 01:00 local at UTC+2 is 23:00 UTC the day before, so the
                // previous day is excluded. If the exception text yields no dates, no EXDATE is written.
                foreach (DateTime d in entry.GetRecurrenceException())
                {
                    DateTime utc = d.ToUniversalTime();
                    calendarEvent.ExceptionDates.Add(new CalDateTime(utc.Year, utc.Month, utc.Day, 0, 0, 0));
                }
            }

            // For all-day entries the end is recomputed as exactly one day after the start, so
            // entry.End is ignored.
            if (entry.IsAllday)
            {
                calendarEvent.DtEnd = calendarEvent.DtStart.AddDays(1);
            }
#endif
            return serializer.SerializeToString(calendarEvent).Replace("BEGIN:VEVENT\r\n", "").Replace("END:VEVENT\r\n", "");
        }

    }


    /// <summary>
    /// Language settings for a clip. CurrentLanguageIndex points into Languages.
    /// </summary>
    public class MultiLanguage
    {
        // Properties

        public Transition Transition { get; set; }

        public int CurrentLanguageIndex { get; set; }

        public List<string> Languages { get; set; }


        // Constructors

        public MultiLanguage()
        {
            this.Transition = new Transition();
            this.Languages = [];
        }

        public MultiLanguage(Clip clip)
        {
            this.Transition = new Transition(clip.LanguageTransitionType, clip.LanguageTransitionDuration);
            this.CurrentLanguageIndex = 0;
            // Codes are sorted by Order, and index 0 is the lowest Order. Equal Order values keep
            // their source order because OrderBy is stable.
            this.Languages = clip.Languages.OrderBy(l => l.Order).Select(l => l.LanguageCode).ToList();
        }
    }

    public class NumberFormat
    {
        // Properties

        public string Style { get; set; }

        public string Currency { get; set; }

        public string Locale { get; set; }

        public int? MaxFractionDigits { get; set; }

        public int? MinFractionDigits { get; set; }

    }

    public class PlaySettings
    {

        // Properties

        public List<ClipDates> ValidityDates { get; set; } = [];

        public int TotalTime { get; set; }

        public List<RecurrenceBase> RecurrenceSettings { get; set; } = [];


        // Constructors
        public PlaySettings()
        {
            ValidityDates = [];
            RecurrenceSettings = [];
        }

        /// <summary>
        /// Wraps a single date range into a one-item list. A null endDate is passed through
        /// unchanged.
        /// </summary>
        public PlaySettings(DateTime startDate, DateTime? endDate, int totalTime, List<RecurrenceSettings>? schedules = null)
            : this([new ClipDates { StartDate = startDate, EndDate = endDate }], totalTime, schedules) { }

        /// <summary>
        /// Each DisplayDates is copied field by field into a ClipDates. validityDates must not be
        /// null.
        /// </summary>
        public PlaySettings(List<DisplayDates> validityDates, int totalTime, List<RecurrenceSettings>? schedules = null)
            : this(validityDates.Select(
                d => new ClipDates()
                {
                    EndDate = d.EndDate,
                    StartDate = d.StartDate
                }).ToList(), totalTime, schedules)
        {
        }

        /// <summary>
        /// validityDates is stored as the same list reference.
        /// </summary>
        public PlaySettings(List<ClipDates> validityDates, int totalTime, List<RecurrenceSettings>? schedules = null)
        {
            this.TotalTime = totalTime;
            this.ValidityDates = validityDates;

            if (schedules != null)
            {
                // Null schedule entries are skipped.
                foreach (RecurrenceSettings s in schedules.Where(s => s != null))
                {
                    RecurrenceBase recurrence;
                    switch (s.ScheduleType)
                    {
                        case RecurrenceType.Once:
                            // Once has no extra fields, so the base type is used.
                            recurrence = new RecurrenceBase(RecurrenceType.Once);
                            break;

                        case RecurrenceType.Daily:
                            recurrence = new RecurrenceDaily(s);
                            break;

                        case RecurrenceType.Weekly:
                            recurrence = new RecurrenceWeekly(s);
                            break;

                        case RecurrenceType.Monthly:
                            recurrence = new RecurrenceMonthly(s);
                            break;

                        case RecurrenceType.Yearly:
                            recurrence = new RecurrenceYearly(s);
                            break;

                        default:
                            // Unknown types, including None, skip the shared field copy and add
                            // nothing.
                            continue;
                    }
                    // Shared fields are set after construction because the subclass constructors
                    // only copy their type-specific fields.
                    recurrence.StartTime = s.StartTime;
                    recurrence.EndTime = s.EndTime;
                    recurrence.PlayEvery = s.PlayEvery;
                    recurrence.Name = s.Name;
                    RecurrenceSettings.Add(recurrence);
                }
            }
        }
    }

    public class TemplateConfig
    {

        // Properties

        public List<object> Config { get; set; }

        public List<object> ThemeColor { get; set; }

        public List<ClipDataSourceInfo> DataSources { get; set; }

        public string DefaultLanguage { get; set; }

        public string CurrentTemplateLanguage { get; set; }

        // Constructors
        public TemplateConfig()
        {
            Config = [];
            ThemeColor = [];
            DataSources = [];
            DefaultLanguage = null;
            CurrentTemplateLanguage = null;
        }

        /// <summary>
        /// With a null templateLink, the lists stay empty, the languages stay null and
        /// transitionXmlDictionary is not read.
        /// </summary>
        public TemplateConfig(DisplayTemplateLink templateLink, Dictionary<string, object> transitionXmlDictionary)
        {
            Config = [];
            ThemeColor = [];
            DataSources = [];
            DefaultLanguage = null;
            CurrentTemplateLanguage = null;
            if (templateLink != null)
            {
                // Add dynamic field settings from template
                if (templateLink.DynamicFieldList != null)
                {
                    foreach (var dynamicField in templateLink.DynamicFieldList)
                    {
                        // If Display default value has changed from template value update the display setting with the new value
                        if (dynamicField.FileId.HasValue && !String.IsNullOrEmpty(dynamicField.Value))
                        {
                            // Values have the form "<fileId>_<rest>". If the prefix differs from
                            // FileId, it is replaced; FileId 42 with "17_logo.png" gives
                            // "42_logo.png". Such a value must contain an underscore. The change
                            // is written back into templateLink's own field.
                            var val = dynamicField.Value.Split('_', 2);
                            if (val.First() != dynamicField.FileId.Value.ToString())
                            {
                                dynamicField.Value = dynamicField.FileId.Value.ToString() + "_" + val.ElementAt(1);
                            }
                        }
                        // Each entry is a two-item list, [name, value], and theme colours use the
                        // same shape.
                        Config.Add(new List<object> { dynamicField.Definition.Name, dynamicField.Value });
                    }
                }

                // Add ColorTheme item to configuration if there is a active color theme in the template.
                // Same structure as the xml data to iplayer can be reused.
                if (templateLink.ColorThemes != null && templateLink.ColorThemes.Count > 0 && templateLink.ColorThemes[0].ColorTheme != null)
                {
                    // Only the first colour theme is used. EntryNumber 3 gives the key
                    // "themeColor3".
                    foreach (ColorThemeEntry colorEntry in templateLink.ColorThemes[0].ColorTheme.Entries)
                    {
                        ThemeColor.Add(new List<object> { $"themeColor{colorEntry.EntryNumber.ToString()}", colorEntry.EntryValue });
                    }
                }
                // Add language settings from template
                DefaultLanguage = templateLink.LanguageCode;
                CurrentTemplateLanguage = templateLink.LanguageCode;
                DataInfo dataInfo = new DataInfo();

                XmlToJsonDefinitionConverter.GetDataInfo(ref transitionXmlDictionary, ref dataInfo);
                if (dataInfo.DataSource.Count > 0)
                {
                    foreach (ClipDataSourceInfo t in dataInfo.DataSource)
                    {
                        // A missing identifier leaves keyId null, and null is passed on.
                        // DataUniqueIdentifiers must not be null.
                        templateLink.DataUniqueIdentifiers.TryGetValue(t.DataSourceId, out String keyId);
                        // Every template data source gets NoDataAvailableScreen, whatever the
                        // source data says.
                        DataSources.Add(new ClipDataSourceInfo(t.DataSourceId, keyId, t.MainDataNode, t.ItemsPerSlide, DataNotAvailableHandlingOption.NoDataAvailableScreen, null));
                    }
                }
            }
        }
    }

    public class TextFormatting
    {
        // Properties

        public Boolean RemoveAll { get; set; }

        public Boolean RemoveLinks { get; set; }

        public Boolean RemoveLinksFormatting { get; set; }

    }

    public class TextInfo
    {

        // Properties

        public string ValueType { get; set; }

        public string Value { get; set; }

        public string DataSourceNode { get; set; }

        public string DataSource { get; set; }

        public string ModelConfig { get; set; }

        public string FormatType { get; set; }

        public NumberFormat NumberFormat { get; set; }

        public DateFormat DateFormat { get; set; }

        public TextFormatting? TextFormatting { get; set; }

    }

    public class Transition
    {

        // Properties

        public decimal Length { get; set; }

        public TransitionType Type { get; set; }


        // Constructor(s)

        public Transition()
        {
            // The default is an instant cut with zero length.
            Length = 0;
            Type = TransitionType.None;
        }

        public Transition(TransitionType type, decimal length)
        {
            Length = length;
            Type = type;
        }
    }

    public class UpdatePlaylistInfo
    {
        public string PlaylistId { get; set; }
        public int PlaylistTransitionType { get; set; }
        public decimal PlaylistTransitionLength { get; set; }
        public List<string> PlaylistClipOrder { get; set; }

    }

    public class IplayerUrgentMessageConfig : ScreenClip
    {
        public IplayerUrgentMessageConfig(UrgentMessageConfig urgentMessage)
        {
            // The message's Id is stored in its string form.
            this.Id = urgentMessage.Id.ToString();
            this.Active = urgentMessage.Active;
            this.Layout = new IplayerLayout(urgentMessage);
            this.LastUpdate = urgentMessage.LastUpdate;
            // Each field value is a [name, value] pair, as a template link's dynamic fields are.
            foreach (var field in urgentMessage.UrgentMessageField)
                this.Config.Config.Add(new List<object> { field.Definition.Name, field.Value });
        }
    }
}
