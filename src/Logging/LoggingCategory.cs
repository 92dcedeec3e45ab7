/*
 * String constants naming the General and Trace logging categories.
 */
namespace GarriFen.Logging
{
    public struct LoggingCategory
    {
        public const string General = "General";
        public const string Trace = "Trace";
    }
}
