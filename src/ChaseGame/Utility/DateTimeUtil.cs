using System;

namespace ChaseGame.Utility
{
    /// <summary>
    /// Timestamps stored with possessions: milliseconds since the Unix epoch.
    /// </summary>
    public static class DateTimeUtil
    {
        public static ulong GetTimestamp()
        {
            return GetTimestamp(DateTimeOffset.Now);
        }

        public static ulong GetTimestamp(DateTimeOffset time)
        {
            return (ulong)time.ToUnixTimeMilliseconds();
        }
    }
}
