/*
 * Parses the "seconds:nanoseconds" timestamps of Query API paging headers into NmosTimestamp
 * values.
 */
using NmosTypes;

namespace Discovery.NmosQueryClient
{
    internal static class Utils
    {
        /// <summary>
        /// Reads a paging header timestamp, written as "&lt;seconds&gt;:&lt;nanoseconds&gt;".
        /// </summary>
        internal static NmosTimestamp ParsePagingTimestamp(string timestamp)
        {
            // "12:500" gives Seconds 12, Nanoseconds 500; text without a colon throws
            // IndexOutOfRangeException, and non-numeric parts throw FormatException.
            var parts = timestamp.Trim().Split(':');

            return new NmosTimestamp
            {
                Seconds = int.Parse(parts[0]),
                Nanoseconds = int.Parse(parts[1])
            };
        }
    }
}
