/*
 * Joins lists of ints or DateTimes into delimiter-separated strings, with ToString2 using a comma.
 * Dates are wrapped in single quotes and formatted as yyyy-MM-dd.
 */
using System;
using System.Collections.Generic;

namespace System.Collections.Generic
{
    public static class ListNumExtension
    {
        public static string ToString2(this List<int> data)
        {
            return ToString(data, ',');
        }
        public static string ToString(this List<int> data, char delimiter)
        {
            string str = string.Empty;
            foreach (var n in data)
            {
                str += n.ToString() + delimiter;
            }
            // Each element is followed by the delimiter and the trailing one is trimmed, so
            // [1,2,3] gives "1,2,3" and an empty list gives "".
            return str.TrimEnd(delimiter);
        }

        public static string ToString2(this List<DateTime> data)
        {
            return ToString(data, ',');
        }
        public static string ToString(this List<DateTime> data, char delimiter)
        {
            string str = string.Empty;
            foreach (var n in data)
            {
                // The time of day is dropped; only the date part is written, inside quotes.
                str += "'" + n.ToString("yyyy-MM-dd") + "'" + delimiter;
            }
            return str.TrimEnd(delimiter);
        }
    }
}
