using GarriFen.Logging;

namespace GarriFen.Define
{
    /// <summary>
    /// Priorities the data-access classes log with: messages at Normal, errors at High.
    /// </summary>
    public struct LogType
    {
        public const int MessageType = LoggingPriority.Normal;
        public const int ErrorType = LoggingPriority.High;
    }
}
