/*
 * Writes messages through the Enterprise Library logging block, with a fixed event id of 100 and
 * the one category given.
 */
using System.Diagnostics;

using Microsoft.Practices.EnterpriseLibrary.Logging;


namespace GarriFen.Logging
{
    public class LoggingUtil
    {
        /// <summary>
        /// Priority and severity are passed straight to the entry before Logger.Write sends it.
        /// </summary>
        public static void Write(string message, string category, int priority, TraceEventType traceeventtype)
        {
            var logentry = new LogEntry();
            logentry.EventId = 100;
            logentry.Message = message;
            logentry.Categories.Add(category);
            logentry.Severity = traceeventtype;
            logentry.Priority = priority;
            Logger.Write(logentry);
        }
        /// <summary>
        /// Leaves Severity unset, so the LogEntry default applies.
        /// </summary>
        public static void Write(string message, string category, int priority)
        {
            var logentry = new LogEntry();
            logentry.EventId = 100;
            logentry.Message = message;
            logentry.Categories.Add(category);
            logentry.Priority = priority;
            Logger.Write(logentry);
        }
    }
}
