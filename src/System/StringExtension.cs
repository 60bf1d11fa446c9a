/*
 * String helpers. ToAscii round-trips text through code page 1255, so characters that code page
 * cannot encode are replaced. ToBoolean is true only for an exact match with one of four short
 * strings.
 */
using System;
using System.Linq;

namespace System
{
    public static class StringExtension
    {
        private static readonly System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();
        public static string ToAscii(this string dirty)
        {
            byte[] b = System.Text.Encoding.GetEncoding(1255).GetBytes(dirty);
            string ascii = System.Text.Encoding.GetEncoding(1255).GetString(b);
            return ascii;
        }
        public static bool ToBoolean(this string str)
        {
            // The match is exact and case-sensitive, so "yes", "true" or null all return false.
            var ret = (new string[] {"כ","y","Y","1"}).Contains(str);
            return ret;
        }
    }
}
