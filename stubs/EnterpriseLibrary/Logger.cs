// Stand-in for Enterprise Library's Logging block (LogEntry, Logger): only the members GarriFen
// calls. Each entry becomes one line written through System.Diagnostics.Trace, so the program's
// config (its trace listeners) decides where the log goes.
using System.Collections.Generic;
using System.Diagnostics;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public class LogEntry
    {
        public int EventId { get; set; }
        public string Message { get; set; }
        public ICollection<string> Categories { get; set; } = new List<string>();
        public TraceEventType Severity { get; set; } = TraceEventType.Information;
        public int Priority { get; set; }
    }

    public static class Logger
    {
        public static void Write(LogEntry log)
        {
            Trace.WriteLine(string.Format("[{0}] {1} priority={2} event={3}: {4}",
                string.Join(",", log.Categories), log.Severity, log.Priority, log.EventId, log.Message));
        }
    }
}
