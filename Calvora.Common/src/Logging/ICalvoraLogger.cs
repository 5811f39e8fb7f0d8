/*
 * Declares the application's logging contract, with severity taken from the
 * Microsoft.Extensions.Logging LogLevel. The Log calls take a level, a message with parameters,
 * and an optional exception. The LogCode calls take a LogCode member instead, which carries its
 * own level and priority attributes. Their overloads accept combinations of subject detail text,
 * an exception, key/value details, a subject Type with a numeric id, and an ApplicationSession.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;

namespace Calvora.Common.Logging
{
    public interface ICalvoraLogger
    {
        #region Standard Logging

        /// <summary>
        /// Parameters arrive as an object array, so value-type arguments are boxed at the call
        /// site.
        /// </summary>
        void Log(LogLevel logLevel, string message, params object[] parameters);

        void Log(LogLevel logLevel, Exception exception, string message, params object[] parameters);

        #endregion Standard Logging

        #region Log Code Logging

        void LogCode(LogCode logCode);

        void LogCode(LogCode logCode, string subjectDetail);

        void LogCode(LogCode logCode, Exception exception);

        /// <summary>
        /// Details are named (Key, Value) tuples; because of params, callers may pass any number of
        /// pairs, or none.
        /// </summary>
        void LogCode(LogCode logCode, params (string Key, string Value)[] details);

        void LogCode(LogCode logCode, string subjectDetail, Exception exception);

        void LogCode(LogCode logCode, string subjectDetail, params (string Key, string Value)[] details);

        void LogCode(LogCode logCode, Exception exception, params (string Key, string Value)[] details);

        void LogCode(LogCode logCode, string subjectDetail, Exception exception, params (string Key, string Value)[] details);

        /// <summary>
        /// From here on the subject is identified by a Type plus a long id, so the kind of entity
        /// and its key are passed together.
        /// </summary>
        void LogCode(LogCode logCode, Type subjectType, long subjectId);

        void LogCode(LogCode logCode, Type subjectType, long subjectId, string subjectDetail);

        void LogCode(LogCode logCode, Type subjectType, long subjectId, Exception exception);

        void LogCode(LogCode logCode, Type subjectType, long subjectId, params (string Key, string Value)[] details);

        void LogCode(LogCode logCode, Type subjectType, long subjectId, string subjectDetail, Exception exception);

        void LogCode(LogCode logCode, Type subjectType, long subjectId, string subjectDetail, params (string Key, string Value)[] details);

        /// <summary>
        /// Details come as an IDictionary instead of params tuples, so a caller can pass an
        /// existing map; unlike the tuple array, a dictionary cannot hold the same key twice.
        /// </summary>
        void LogCode(LogCode logCode, Type subjectType, long subjectId, string subjectDetail, IDictionary<string, string> detailsDictionary);

        void LogCode(LogCode logCode, Type subjectType, long subjectId, Exception exception, params (string Key, string Value)[] details);

        void LogCode(LogCode logCode, Type subjectType, long subjectId, string subjectDetail, Exception exception, params (string Key, string Value)[] details);

        void LogCode(LogCode logCode, Type subjectType, long subjectId, string subjectDetail, Exception exception, IDictionary<string, string> detailsDictionary);

        /// <summary>
        /// The session overloads add an ApplicationSession in front of the subject-typed ones;
        /// every one of them requires a subject type and id.
        /// </summary>
        void LogCode(ApplicationSession session, LogCode logCode, Type subjectType, long subjectId);

        void LogCode(ApplicationSession session, LogCode logCode, Type subjectType, long subjectId, string subjectDetail);

        void LogCode(ApplicationSession session, LogCode logCode, Type subjectType, long subjectId, Exception exception);

        void LogCode(ApplicationSession session, LogCode logCode, Type subjectType, long subjectId, params (string Key, string Value)[] details);

        void LogCode(ApplicationSession session, LogCode logCode, Type subjectType, long subjectId, string subjectDetail, Exception exception);

        void LogCode(ApplicationSession session, LogCode logCode, Type subjectType, long subjectId, string subjectDetail, params (string Key, string Value)[] details);

        void LogCode(ApplicationSession session, LogCode logCode, Type subjectType, long subjectId, Exception exception, params (string Key, string Value)[] details);

        void LogCode(ApplicationSession session, LogCode logCode, Type subjectType, long subjectId, string subjectDetail, Exception exception, params (string Key, string Value)[] details);

        /// <summary>
        /// Only three overloads take a dictionary, and each also requires subject type, id and
        /// detail text.
        /// </summary>
        void LogCode(ApplicationSession session, LogCode logCode, Type subjectType, long subjectId, string subjectDetail, Exception exception, IDictionary<string, string> detailsDictionary);

        #endregion Log Code Logging
    }
}
