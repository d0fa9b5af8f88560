/*
 * Helpers that read a URI's last path segment and its query parameters. The parameter helpers work
 * on the raw string and do no URL decoding.
 */
using System;
using System.Linq;

namespace RENTEVIA.Common.Extensions
{
    public static class UriExtensions
    {
        public static string GetUriLastPath(this string value)
        {
            return new Uri(value).GetUriLastPath();
        }
        public static string GetUriLastPath(this Uri value)
        {
            return value.Segments.Last().Replace("/", "");
        }
        public static string GetUriParam(this string uri, string pName)
        {
            var i = uri.IndexOf('?');
            if (i < 0)
                return "";
            try
            {
                // Only text after the first '?' is searched. Names match case-insensitively and
                // the first match wins, so "x?A=1&a=2" with "a" gives "1". The value stops at the
                // next '=', so "t=a=b" yields "a".
                var ps = uri.Substring(i + 1).Split('&');
                if (ps.Any(p => p.StartsWith(pName + "=", StringComparison.OrdinalIgnoreCase)))
                {
                    return ps.First(p => p.StartsWith(pName + "=", StringComparison.OrdinalIgnoreCase)).Split('=')[1];
                }
            }
            catch (Exception)
            {
            }
            return "";
        }
        public static bool ExistsUriParam(this string uri, string pName)
        {
            var i = uri.IndexOf('?');
            if (i < 0)
                return false;

            var ps = uri.Substring(i + 1).Split('&');
            // A parameter written without '=', as in "?flag", does not count as present.
            if (ps.Any(p => p.StartsWith(pName + "=", StringComparison.OrdinalIgnoreCase)))
            {
                return true;
            }

            return false;
        }
    }
}
