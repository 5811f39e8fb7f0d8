using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System;

using AppSession = Calvora.Common.Logging.ApplicationSession;

namespace Calvora.Common.Logging
{
    /// <summary> Base implementation of a logger. </summary>
    public abstract class BaseLogger : ICalvoraLogger
    {

        /// <summary> Defined the method to use to get the session not defined. </summary>
        /// <returns>The session to use by default.</returns>
        protected abstract AppSession GetDefaultSession();


        /// <summary>
        /// Plain-message logging with an optional exception; every other Log overload ends here,
        /// and derived classes decide where it goes.
        /// </summary>
        public abstract void Log(LogLevel logLevel, System.Exception exception, string message, params object[] parameters);

        /// <summary> Send the log to the place it needs. </summary>
        /// <param name="session">The session to use for this log.</param>
        /// <param name="logCode">The log code identifying the message to log.</param>
        /// <param name="subjectType">The type of the entity subject to the log, if defined.</param>
        /// <param name="subjectId">The id of the entity subject to the log, if defined.</param>
        /// <param name="subjectDetail">Detail related to the subject.</param>
        /// <param name="exception">The exception to add to the log.</param>
        /// <param name="detailsDictionnary">Optional details to add to the log message.</param>
        protected abstract void _LogCode(AppSession session, LogCode logCode, Type subjectType, long subjectId, string subjectDetail, System.Exception exception, IDictionary<string, string> detailsDictionnary);

        /// <summary> Send the log to the place it needs. </summary>
        /// <param name="session">The session to use for this log.</param>
        /// <param name="logCode">The log code identifying the message to log.</param>
        /// <param name="subjectType">The type of the entity subject to the log, if defined.</param>
        /// <param name="subjectId">The id of the entity subject to the log, if defined.</param>
        /// <param name="subjectDetail">Detail related to the subject.</param>
        /// <param name="exception">The exception to add to the log.</param>
        /// <param name="details">Optional details to add to the log message.</param>
        protected void _LogCode(AppSession session, LogCode logCode, Type subjectType, long subjectId, string subjectDetail, System.Exception exception, params (string Key, string Value)[] details)
        {
            // Tuple details become a new dictionary, so keys added later, such as the exception
            // keys, never touch the caller's array. A repeated key throws here.
            var detailsDictionnary = ParseDetails(details);
            _LogCode(session, logCode, subjectType, subjectId, subjectDetail, exception, detailsDictionnary);
        }


        /// <inheritdoc />
        public virtual void Log(LogLevel logLevel, string message, params object[] parameters)
        {
            // The named exception argument selects the abstract overload, so this does not call
            // itself.
            Log(logLevel, exception: null, message, parameters);
        }

        /// <inheritdoc />
        public virtual void LogCode(LogCode logCode) => LogCode(session: null, logCode: logCode, subjectType: null, subjectId: 0, subjectDetail: null, exception: null, details: null);

        /// <inheritdoc />
        public virtual void LogCode(LogCode logCode, string subjectDetail) => LogCode(session: null, logCode: logCode, subjectType: null, subjectId: 0, subjectDetail, exception: null, details: null);

        /// <inheritdoc />
        public virtual void LogCode(LogCode logCode, System.Exception exception) => LogCode(session: null, logCode: logCode, subjectType: null, subjectId: 0, subjectDetail: null, exception, details: null);

        /// <inheritdoc />
        public virtual void LogCode(LogCode logCode, params (string Key, string Value)[] details) => LogCode(session: null, logCode: logCode, subjectType: null, subjectId: 0, subjectDetail: null, exception: null, details);


        /// <inheritdoc />
        public virtual void LogCode(LogCode logCode, string subjectDetail, System.Exception exception) => LogCode(session: null, logCode: logCode, subjectType: null, subjectId: 0, subjectDetail, exception, details: null);

        /// <inheritdoc />
        public virtual void LogCode(LogCode logCode, string subjectDetail, params(string Key, string Value)[] details) => LogCode(session: null, logCode: logCode, subjectType: null, subjectId: 0, subjectDetail, exception: null, details);

        /// <inheritdoc />
        public virtual void LogCode(LogCode logCode, System.Exception exception, params(string Key, string Value)[] details) => LogCode(session: null, logCode: logCode, subjectType: null, subjectId: 0, subjectDetail: null, exception, details);

        /// <inheritdoc />
        public virtual void LogCode(LogCode logCode, string subjectDetail, System.Exception exception, params (string Key, string Value)[] details) => LogCode(session: null, logCode: logCode, subjectType: null, subjectId: 0, subjectDetail, exception, details);


        /// <inheritdoc />
        public virtual void LogCode(LogCode logCode, Type subjectType, long subjectId) => LogCode(session: null, logCode: logCode, subjectType, subjectId, subjectDetail: null, exception: null, details: null);

        /// <inheritdoc />
        public virtual void LogCode(LogCode logCode, Type subjectType, long subjectId, string subjectDetail) => LogCode(session: null, logCode: logCode, subjectType, subjectId, subjectDetail, exception: null, details: null);

        /// <inheritdoc />
        public virtual void LogCode(LogCode logCode, Type subjectType, long subjectId, System.Exception exception) => LogCode(session: null, logCode: logCode, subjectType, subjectId, subjectDetail: null, exception, details: null);

        /// <inheritdoc />
        public virtual void LogCode(LogCode logCode, Type subjectType, long subjectId, params (string Key, string Value)[] details) => LogCode(session: null, logCode: logCode, subjectType, subjectId, subjectDetail: null, exception: null, details);


        /// <inheritdoc />
        public virtual void LogCode(LogCode logCode, Type subjectType, long subjectId, string subjectDetail, System.Exception exception) => LogCode(session: null, logCode: logCode, subjectType, subjectId, subjectDetail, exception, details: null);

        /// <inheritdoc />
        public virtual void LogCode(LogCode logCode, Type subjectType, long subjectId, string subjectDetail, params (string Key, string Value)[] details) => LogCode(session: null, logCode: logCode, subjectType, subjectId, subjectDetail, exception: null, details);

        /// <inheritdoc />
        public virtual void LogCode(LogCode logCode, Type subjectType, long subjectId, System.Exception exception, params (string Key, string Value)[] details) => LogCode(session: null, logCode: logCode, subjectType, subjectId, subjectDetail: null, exception, details);


        /// <inheritdoc />
        public virtual void LogCode(LogCode logCode, Type subjectType, long subjectId, string subjectDetail, System.Exception exception, params (string Key, string Value)[] details) => LogCode(session: null, logCode: logCode, subjectType, subjectId, subjectDetail, exception, details);


        /// <inheritdoc />
        public virtual void LogCode(AppSession session, LogCode logCode, Type subjectType, long subjectId)
            => LogCode(session, logCode, subjectType, subjectId, subjectDetail: null, exception: null, details: null);

        /// <inheritdoc />
        public virtual void LogCode(AppSession session, LogCode logCode, Type subjectType, long subjectId, string subjectDetail)
            => LogCode(session, logCode, subjectType, subjectId, subjectDetail, exception: null, details: null);

        /// <inheritdoc />
        public virtual void LogCode(AppSession session, LogCode logCode, Type subjectType, long subjectId, System.Exception exception)
            => LogCode(session, logCode, subjectType, subjectId, subjectDetail: null, exception, details: null);

        /// <inheritdoc />
        public virtual void LogCode(AppSession session, LogCode logCode, Type subjectType, long subjectId, params (string Key, string Value)[] details)
            => LogCode(session, logCode, subjectType, subjectId, subjectDetail: null, exception: null, details);


        /// <inheritdoc />
        public virtual void LogCode(AppSession session, LogCode logCode, Type subjectType, long subjectId, string subjectDetail, System.Exception exception)
            => LogCode(session, logCode, subjectType, subjectId, subjectDetail, exception, details: null);

        /// <inheritdoc />
        public virtual void LogCode(AppSession session, LogCode logCode, Type subjectType, long subjectId, string subjectDetail, params (string Key, string Value)[] details)
            => LogCode(session, logCode, subjectType, subjectId, subjectDetail, exception: null, details);

        /// <inheritdoc />
        public virtual void LogCode(AppSession session, LogCode logCode, Type subjectType, long subjectId, System.Exception exception, params (string Key, string Value)[] details)
            => LogCode(session, logCode, subjectType, subjectId, subjectDetail: null, exception, details);

        /// <inheritdoc />
        public void LogCode(AppSession session, LogCode logCode, Type subjectType, long subjectId, string subjectDetail, System.Exception exception, params (string Key, string Value)[] details)
        {
            // Every LogCode overload without a session funnels here with session null and
            // subjectId 0, so the default session fills in for all of them.
            if (session == null)
            {
                session = GetDefaultSession();
            }
            // The session's source entity is used only when no subjectType was given; if
            // GetDefaultSession also returns null, the subject stays as passed.
            if (session != null && subjectType == null)
            {
                if (session.SourceEntityId.HasValue)
                {
                    // If SourceEntityType is not loaded, subjectType stays null while subjectId
                    // still comes from the session.
                    subjectType = session.SourceEntityType != null ? ReflectionUtils.GetTypeFromString(session.SourceEntityType.ClassName, true) : null;
                    // This replaces any subjectId the caller passed, e.g. LogCode(code, null, 42)
                    // with a session whose SourceEntityId is 7 logs subject 7.
                    subjectId = session.SourceEntityId.Value;
                }
            }
            // Details are still tuples here; the protected overload turns them into a dictionary
            // before the abstract one runs.
            _LogCode(session, logCode, subjectType, subjectId, subjectDetail, exception, details);
        }

        /// <summary> Transform the list of tuples into a dictionnary. </summary>
        /// <param name="details">The array of tuples.</param>
        /// <returns>A dictonary representing the key and values of the details.</returns>
        public static Dictionary<string, string> ParseDetails((string Key, string Value)[] details)
        {
            // Null details give an empty dictionary rather than null, so callers can always add to
            // the result.
            if (details == null)
            {
                return new Dictionary<string, string>();
            }
            // A repeated key throws ArgumentException and a null key ArgumentNullException from
            // ToDictionary.
            return details.ToDictionary(d => d.Key, d => d.Value);
        }

        /// <summary> Add the exception to the detail dictionnary, using the keys 'Exception' and 'StackTrace'. </summary>
        /// <param name="detailsDictionnary">The dictionnary to add the exception to.</param>
        /// <param name="exception">The exception to add.</param>
        public static void AddExceptionToDetails(IDictionary<string, string> detailsDictionnary, Exception exception)
        {
            // Existing Exception and StackTrace entries are overwritten. exception must not be
            // null; StackTrace is null for an exception that was never thrown.
            detailsDictionnary["Exception"] = exception.Message;
            detailsDictionnary["StackTrace"] = exception.StackTrace;
        }


        /// <inheritdoc />
        public void LogCode(LogCode logCode, Type subjectType, long subjectId, string subjectDetail, IDictionary<string, string> detailsDictionary)
            => LogCode(session: null, logCode, subjectType, subjectId, subjectDetail, exception: null, detailsDictionary);


        /// <inheritdoc />
        public void LogCode(LogCode logCode, Type subjectType, long subjectId, string subjectDetail, Exception exception, IDictionary<string, string> detailsDictionary)
            => LogCode(session: null, logCode, subjectType, subjectId, subjectDetail, exception, detailsDictionary);

        /// <inheritdoc />
        public void LogCode(AppSession session, LogCode logCode, Type subjectType, long subjectId, string subjectDetail, Exception exception, IDictionary<string, string> detailsDictionary)
        {
            // Same default-session and subject rules as the tuple overload, but the caller's
            // dictionary is passed on as is, not copied, so anything the implementation adds lands
            // in it.
            if (session == null)
            {
                session = GetDefaultSession();
            }
            if (session != null && subjectType == null)
            {
                if (session.SourceEntityId.HasValue)
                {
                    subjectType = session.SourceEntityType != null ? ReflectionUtils.GetTypeFromString(session.SourceEntityType.ClassName, true) : null;
                    subjectId = session.SourceEntityId.Value;
                }
            }
            _LogCode(session, logCode, subjectType, subjectId, subjectDetail, exception, detailsDictionary);
        }

    }
}
