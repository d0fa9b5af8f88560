/*
 * String helpers for stripping characters, blank tests, splitting and formatting sizes. Blank
 * means null, empty, or empty after Trim.
 */
using System.Text.RegularExpressions;

namespace RENTEVIA.Common.Extensions
{
    public static class StringExtensions
    {
        public static string RemoveUnChar(this string value)
        {
            if (IsNullOrEmpty(value)) return string.Empty;
             // Keeps only ASCII letters, digits and ideographs in U+4E00..U+9FA5, so "a-b 中!"
             // becomes "ab中".
             return  Regex.Replace(value, "[^0-9a-zA-Z\u4e00-\u9fa5]", "");
        }
        public static string FileString(this string value)
        {
            if (IsNullOrEmpty(value)) return string.Empty;
            // Removes newlines, '*', ':', '\', '/', '|', '?' and U+0001, one Replace at a time.
            return value.Replace("\n", "").Replace("*", "").Replace(":", "").Replace("\\", "").Replace("/", "").Replace("|", "").Replace("?", "").Replace("\u0001", "");
        }
        public static bool IsUrlFormat(this string value)
        {

            return value.IsRegex(@"^([hH][tT]{2}[pP]:\/\/|[hH][tT]{2}[pP][sS]:\/\/)(([A-Za-z0-9-~]+)\.)+([A-Za-z0-9-~\/])+([\s\S]*)+$");
        }
        public static bool IsNotNullOrEmpty(this string value)
        {
            if (string.IsNullOrEmpty(value))
                return false;
            if (value.Trim() == string.Empty)
                return false;
            return true;
        }

        public static bool IsNullOrEmpty(this string value)
        {
            if (string.IsNullOrEmpty(value))
                return true;
            if (value.Trim() == string.Empty)
                return true;
            return false;
        }
        public static string[] Split(this string value, string key)
        {

            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(key))
                return null;
            if (value.Trim() == string.Empty)
                return null;
            // Empty pieces are dropped, so "a,,b" split by "," gives ["a","b"]. A blank value or
            // an empty key gives null rather than an empty array.
            return value.Split(new string[] { key }, System.StringSplitOptions.RemoveEmptyEntries);
        }
        public static string Split(this string value, string key, int index)
        {

            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(key))
                return null;
            if (value.Trim() == string.Empty)
                return null;
            // The index counts only non-empty pieces, and an index past the end throws
            // IndexOutOfRangeException.
            return value.Split(new string[] { key }, System.StringSplitOptions.RemoveEmptyEntries)[index];
        }
        public static string ReadableFileSize( this double value)
        {
            var order = 0;
            string[] sizes = { "B", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };
            // Divides by 1024 until the value is below 1024, counting steps to pick the unit. For
            // example, 1536 prints as "1.5 KB" and 500 as "500 B".
            while (value >= 1024 )
            {
                value = value / 1024;
            order++;
            }
            return  string.Format("{0:0.#} {1}", value, sizes[order]);
        }
    }
}
