/*
 * Log entries plus the attributes placed on LogCode enum members. While a Log is being built, its
 * details live in a string dictionary; SerializeDetails turns them into the Details JSON string.
 * FormatLogMessage reads the details back when it needs them to fill placeholders in a message
 * template taken from the resources. Priority and log level are read by reflection from attributes
 * on the LogCode enum member, with defaults when none is present.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using Calvora.Common.Utils;
using Newtonsoft.Json;
using Microsoft.Extensions.Logging;

namespace Calvora.Common.Logging
{
    [CopyRestrictions(CopyRestriction.Never, MappingRestriction.NoRestriction)]
    public class Log : BaseEntity
    {
        public long SubjectEntityId { get; set; }
        public long SubjectEntityTypeId { get; set; }
        public long ApplicationSessionId { get; set; }
        public LogCode LogCode { get; set; }
        public DateTimeOffset SourceDate { get; set; }
        public DateTimeOffset CreationDate { get; set; }
        public string Details { get; set; }
        public string SubjectDetail { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(SubjectEntityTypeId))]
        public EntityType SubjectEntityType { get; set; }
        [RelatedEntity(RelationType.Parent, nameof(ApplicationSessionId))]
        public ApplicationSession ApplicationSession {get; set;}

        /// <summary>
        /// Writes Details only when the dictionary has entries, so an empty or null dictionary
        /// leaves any earlier Details unchanged. The dictionary is set to null in every case, so
        /// FormatLogMessage later rebuilds it from Details.
        /// </summary>
        public void SerializeDetails()
        {
            if (DetailsDictionnary?.Count > 0)
            {
                Details = JsonConvert.SerializeObject(DetailsDictionnary);
            }
            DetailsDictionnary = null;
        }

        /// <summary>
        /// Reads LogPriorityAttribute from the enum member that LogCode names, and defaults to High
        /// priority with a zero frequency. A LogCode value that matches no named member makes
        /// Enum.GetName return null, and GetField then throws.
        /// </summary>
        public LogPriorityAttribute GetPriority()
        {
            Type type = LogCode.GetType();
            return type.GetField(Enum.GetName(type, LogCode)).GetCustomAttributes(typeof(LogPriorityAttribute), false).FirstOrDefault() as LogPriorityAttribute ?? new LogPriorityAttribute(LogPriority.High, 0);
        }

        public LogLevelAttribute GetLogLevel()
        {
            return GetLogLevel(LogCode);
        }

        /// <summary>
        /// Joins the code, subject id and subject type class name with underscores. Example: code
        /// C, id 42 and no subject type give "C_42_".
        /// </summary>
        public string GetUniqueKey()
        {
            var type = SubjectEntityType?.ClassName ?? "";
            return $"{LogCode.ToString()}_{SubjectEntityId}_{type}";
        }

        /// <summary>
        /// A member without LogLevelAttribute gets level None with ForceSend false. An unnamed
        /// value throws, as in GetPriority.
        /// </summary>
        public static LogLevelAttribute GetLogLevel(LogCode logCode)
        {
            Type type = logCode.GetType();
            return type.GetField(Enum.GetName(type, logCode)).GetCustomAttributes(typeof(LogLevelAttribute), false).FirstOrDefault() as LogLevelAttribute ?? new LogLevelAttribute(Microsoft.Extensions.Logging.LogLevel.None);
        }

        /// <summary>
        /// Looks up a static resource property named LogCode_ followed by the code and _Message.
        /// When no such property exists, a generic template with subject and details placeholders
        /// is used. Either template then goes through FormatLogMessage.
        /// </summary>
        public static string CreateMessageFromRessource(Log log)
        {
            PropertyInfo pi = typeof(Resources).GetProperty("LogCode_" + log.LogCode.ToString() + "_Message");
            return FormatLogMessage(pi != null ? pi.GetValue(null).ToString() : "Log {LogCode} from {SubjectEntityType} {SubjectEntityId}: {SubjectDetail} {Details}", log);
        }

        /// <summary>
        /// Fills placeholders in a fixed order: first {SubjectEntityType} with the class name or an
        /// empty string, then StringUtils.FormatMessageText with the log, then the detail
        /// placeholders. Details are parsed from the Details JSON only when the dictionary is null
        /// and Details is not empty, and the parsed dictionary is stored back on the log.
        /// </summary>
        public static String FormatLogMessage(string message, Log log)
        {
            message = message.Replace("{SubjectEntityType}", log.SubjectEntityType?.ClassName ?? "");
            message = StringUtils.FormatMessageText(message, log);
            if (log.DetailsDictionnary == null && !string.IsNullOrEmpty(log.Details))
            {
                log.DetailsDictionnary = JsonConvert.DeserializeObject<IDictionary<string, string>>(log.Details);
            }
            if (log.DetailsDictionnary?.Count > 0)
            {
                // Match formatted details text. Example: {foo:DateTimeOffset:HH:mm:ss}
                foreach (Match match in FORMAT_REGEX.Matches(message))
                {
                    // syntax: {variableName[:type:format]}
                    var detailKey = match.Groups[1].Value;
                    // A placeholder with no detail of its name (e.g. a resource's {0}) is left as it is.
                    if (!log.DetailsDictionnary.ContainsKey(detailKey)) continue;
                    // Groups 2 and 3 are empty for a plain {name}, so such matches fall through
                    // the switch and take the raw value.
                    var type = match.Groups[2].Value;
                    var format = match.Groups[3].Value;

                    switch (type)
                    {
                        // Example: {start:DateTimeOffset:HHmm} with a detail that parses as 9:05
                        // gives "0905". A value that does not parse falls back to the raw text.
                        case "DateTimeOffset":
                            if (DateTimeOffset.TryParse(log.DetailsDictionnary[detailKey], out var dateValue))
                            {
                                message = message.Replace(match.Value, dateValue.ToString(format));
                                continue;
                            }
                            break;
                        // int and long are both parsed as long. Example: {n:int:D4} with "7" gives
                        // "0007".
                        case "int":
                        case "long":
                            if (long.TryParse(log.DetailsDictionnary[detailKey], out var intValue))
                            {
                                message = message.Replace(match.Value, intValue.ToString(format));
                                continue;
                            }
                            break;
                    }
                    // Reached when the type is not handled or parsing failed, so the raw detail
                    // text replaces the placeholder.
                    message = message.Replace(match.Value, log.DetailsDictionnary[detailKey]);
                }
                // Match unformatted details text. Example: {foo}
                foreach (var detail in log.DetailsDictionnary)
                {
                    // Second pass that replaces any remaining plain {key} text. Replace changes
                    // every occurrence in the message.
                    message = message.Replace("{" + detail.Key + "}", detail.Value);
                }
            }
            return message;
        }

        /// <summary>
        /// Starts empty for a new Log and becomes null after SerializeDetails.
        /// </summary>
        public IDictionary<string, string> DetailsDictionnary { get; set; } = new Dictionary<string, string>();
        
        /// <summary>
        /// Captures a name followed by an optional type and format, each made of word characters
        /// only, so a format containing colons or spaces does not match.
        /// </summary>
        static Regex FORMAT_REGEX = new Regex(@"{(\w+)(?::(\w+):(\w+))?}");
        /// <summary>
        /// Static, so it is shared by all logs. It defaults to Trace, the lowest level.
        /// </summary>
        public static Microsoft.Extensions.Logging.LogLevel MinLevelToSend { get; set; } = Microsoft.Extensions.Logging.LogLevel.Trace;
    }

    public class LogFile
    {
        public LogFile()
        {

        }

        /// <summary>
        /// Year, month and day pattern with no separators.
        /// </summary>
        public const string LOGFILE_NAME_DATE_FORMAT = "yyyyMMdd";
    }

    /// <summary>
    /// Placed on LogCode enum members, at most once per member, and read by GetLogLevel.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class LogLevelAttribute : Attribute
    {
        public LogLevelAttribute(Microsoft.Extensions.Logging.LogLevel logLevel, bool forceSend = false)
        {
            LogLevel = logLevel;
            ForceSend = forceSend;
        }

        public Microsoft.Extensions.Logging.LogLevel LogLevel { get; private set; }
        public bool ForceSend { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class LogPriorityAttribute : Attribute
    {
        /// <summary>
        /// Frequency is given in minutes and may be fractional. Example: 0.5 becomes 30 seconds,
        /// and the default 0 gives a zero TimeSpan.
        /// </summary>
        public LogPriorityAttribute(LogPriority priority, double frequencyInMinute = 0)
        {
            Priority = priority;
            Frequency = TimeSpan.FromMinutes(frequencyInMinute);
        }

        public LogPriority Priority { get; private set; }
        public TimeSpan Frequency { get; private set; }
    }
}
