/*
 * Carries scheduled player commands through the watch event pipeline. IWatchCommand is built from
 * a stored PlayerCommand, tracks its state, start date, recurrence and execution results, and
 * turns back into a PlayerCommand with GetPlayerCommand. IwatchCommandsTypes holds the
 * command-type names as plain strings. IwatchCommandExecutionEvent wraps a command with an
 * AboutToRun or Executed subtype so that listeners can react around its execution.
 */
using Calvora.EvtaVel.Iwatch.Events;
using Calvora.EvtaVel.Products.Player;
using System;
using System.Collections.Generic;

namespace Calvora.EvtaVel.Iwatch.Commands
{
    public static class IwatchCommandsTypes
    {
        public const string ForceUpdate = "ForceUpdate";
        public const string CleanDatabases = "CleanDatabases";
        public const string RestartPlayerSoftware = "RestartPlayerSoftware";
        public const string RestartComputer = "RestartComputer";
        public const string OpenDisplay = "OpenDisplay";
        public const string CloseDisplay = "CloseDisplay";
        public const string GetLogFile = "GetLogFile";
        public const string GetPlayerInfo = "GetPlayerInfo";
        public const string LaunchShell = "LaunchShell";
        public const string AdjustBrightness = "AdjustBrightness";
    }

    [Serializable]
    public class IWatchCommand : IWatchEvent
    {
        /// <summary>
        /// Passed to the base constructor as the event type of every command.
        /// </summary>
        public static string EventType = "IWatchCommand";

        public long Id;

        private PlayerCommandState _CommandState;

        public PlayerCommandState CommandState
        {
            get => _CommandState;
            set
            {
                // Only leaving Executing stamps the finish time; setting Executing again keeps the old
                // value.
                if (_CommandState == PlayerCommandState.Executing && value != PlayerCommandState.Executing)
                {
                    LastExecuted = DateTime.Now;
                }

                _CommandState = value;
            }
        }

        public DateTime LastExecuted { get; set; }
        public DateTime StartDate { get; set; }
        public DateTimeOffset LastUpdate { get; set; }
        public string? Parameters { get; set; }
        public string? Recurrence { get; set; }

        private List<IwatchCommandResult> _Results = new();

        /// <summary>
        /// The setter accepts null, which is why AddResult rebuilds the list before adding.
        /// </summary>
        public List<IwatchCommandResult>? Results
        {
            get
            {
                return _Results;
            }
            set
            {
                _Results = value;
            }
        }
        /// <summary>
        /// Only the local clock reading of the offset is kept, so the offset itself is lost.
        /// </summary>
        public IWatchCommand(DateTimeOffset lastExcecution) : base(EventType, null)
        {
            LastExecuted = lastExcecution.LocalDateTime;
        }

        public IWatchCommand() : base(EventType, null)
        {

        }

        public IWatchCommand(PlayerCommand playerCommand) : base(EventType, null)
        {
            Id = playerCommand.Id;
            SubType = playerCommand.CommandType;
            Recurrence = playerCommand.Recurrence;
            // The wall-clock parts are copied as they are and only the Kind changes, so 10:00
            // stays 10:00 marked either Utc or Local. Ticks below a millisecond are dropped.
            StartDate = (playerCommand.UseUtcTime
                ? new DateTime(playerCommand.StartDate.Year, playerCommand.StartDate.Month, playerCommand.StartDate.Day, playerCommand.StartDate.Hour, playerCommand.StartDate.Minute, playerCommand.StartDate.Second, playerCommand.StartDate.Millisecond, DateTimeKind.Utc)
                : new DateTime(playerCommand.StartDate.Year, playerCommand.StartDate.Month, playerCommand.StartDate.Day, playerCommand.StartDate.Hour, playerCommand.StartDate.Minute, playerCommand.StartDate.Second, playerCommand.StartDate.Millisecond, DateTimeKind.Local));
            Parameters = playerCommand.Parameters;
            LastUpdate = playerCommand.LastUpdate;
            // Goes through the property setter. LastExecuted is assigned afterwards, so a non-null
            // stored value replaces anything the setter may have stamped.
            CommandState = playerCommand.CommandState;

            if (playerCommand.LastExecuted != null)
            {
                var lastExecutedLocal = (DateTimeOffset)playerCommand.LastExecuted;

                // Converts the stored offset to the machine's local time before keeping it as a
                // DateTime.
                LastExecuted = lastExecutedLocal.ToLocalTime().LocalDateTime;
            }
        }

        public PlayerCommand GetPlayerCommand()
        {
            return new PlayerCommand
            {
                Id = Id,
                CommandType = SubType,
                Recurrence = Recurrence,
                StartDate = StartDate,
                Parameters = Parameters,
                LastUpdate = LastUpdate,
                CommandState = CommandState,
                LastExecuted = LastExecuted,
                UseUtcTime = StartDate.Kind == DateTimeKind.Utc
            };
        }

        public void AddResult(long code)
        {
            // The local time is passed where a DateTimeOffset is expected, so it carries the
            // machine's current offset.
            AddResult(new IwatchCommandResult(code, DateTime.Now));
        }

        public void AddResult(DateTime dateTime, long code)
        {
            AddResult(new IwatchCommandResult(code, dateTime));

        }

        /// <summary>
        /// Results may have been set to null, so the list is recreated on demand before the result
        /// is appended.
        /// </summary>
        public void AddResult(IwatchCommandResult commandResult)
        {
            if (_Results == null)
            {
                _Results = new List<IwatchCommandResult>();
            }
            _Results.Add(commandResult);
        }


    }

    [Serializable]
    public class IwatchCommandResult : PlayerCommandResult
    {
        public bool Synced { get; set; }

        public IwatchCommandResult() : base() { }
        public IwatchCommandResult(long code) : base(code) { }
        public IwatchCommandResult(long code, DateTimeOffset dateTime) : base(code, dateTime) { }

    }

    public class IwatchCommandExecutionEvent : IWatchEvent
    {
        public static string EventType = "IwatchCommandExecutionEvent";

        public IWatchCommand Command { get; }

        /// <summary>
        /// The subtype is the enum name, for example "AboutToRun", and the source is always
        /// Undefined.
        /// </summary>
        public IwatchCommandExecutionEvent(IWatchCommand command, EventSubType eventSubType) : base(EventType, eventSubType.ToString(), IWatchEventSource.Undefined)
        {
            Command = command;
        }

        public enum EventSubType
        {
            AboutToRun,
            Executed
        }
    }
}
