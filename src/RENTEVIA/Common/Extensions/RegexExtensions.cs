/*
 * Small regex helpers that build a new Regex from the pattern on every call.
 */
using System;
using System.Text.RegularExpressions;

namespace RENTEVIA.Common.Extensions
{
    public static class RegexExtensions
    {
        public static string GetRegex(this string source, string pattern, int group = -1)
        {
            try
            {
                var regex = new Regex(pattern);
                var match = regex.Match(source);

                // The whole match is returned when group is 0 or less, otherwise that group's
                // value. For example, "id=42".GetRegex(@"id=(\d+)", 1) gives "42". No match, a bad
                // pattern or a null argument gives null, because the exception is swallowed.
                if (match.Success)
                    if (group <= 0)
                        return match.Value;
                    else
                        return match.Groups[group].Value;
            }
            catch (Exception)
            {
                 
            }
            return null;
        }

        public static bool IsRegex(this string source, string pattern)
        {
            // Null, empty or whitespace-only input returns false before the pattern is parsed. A
            // bad pattern still throws here, because there is no catch.
            if (source != null && source.Trim() != "")
            {
                var regex = new Regex(pattern);
                return regex.IsMatch(source);
            }
            else
                return false;
        }
    }
}
