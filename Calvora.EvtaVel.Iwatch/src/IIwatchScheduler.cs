using Calvora.EvtaVel.Iwatch.Commands;
using System;

namespace Calvora.EvtaVel.Iwatch
{
    /// <summary>
    /// Implementations are disposable, so registrations may hold resources until disposal.
    /// </summary>
    public interface IIwatchScheduler : IDisposable
    {
        /// <summary>
        /// Registers a <see cref="IWatchCommand"/> to be executed later, at this time no operation
        /// will be invoked.
        /// </summary>
        /// <remarks>
        /// <see cref="IWatchCommand.StartDate"/> will be used to create the RRULE for
        /// the scheduled task.
        /// </remarks>
        string Register(IWatchCommand command);

        /// <summary>
        /// Creates an operation to run later, using RRULE as how should the event be repeated.
        /// </summary>
        /// <param name="startDate">The initial date to run the operation. This parameter
        /// might be overrides by <paramref name="recurrence"/> if it has a DTSTART parameter
        /// in it.</param>
        /// <param name="recurrence">A RRULE string.</param>
        /// <param name="eventType">Event type to be dispatched.</param>
        /// <param name="eventSubType">Event subtype to be dispatched.</param>
        string Register(DateTime startDate, string recurrence, string eventType, string eventSubType, bool doLog = true);
        /// <summary>
        /// Like the RRULE overload, but repetition is given as a fixed TimeSpan rather than a rule
        /// string.
        /// </summary>
        string Register(DateTime startDate, TimeSpan timeSpan, string eventType, string eventSubType, bool doLog = true);
        void UnRegister(string key);
    }
}
