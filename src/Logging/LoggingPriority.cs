/*
 * Integer logging priority levels, rising from Lowest at 0 to Highest at 4.
 */
namespace GarriFen.Logging
{
    public struct LoggingPriority
    {
        public const int Lowest = 0;
        public const int Low = 1;
        public const int Normal = 2;
        public const int High = 3;
        public const int Highest = 4;
    }
}
