// Stand-in for Xilium.CefGlue's cookie store (see CefHandlers.cs): cookies are kept in memory per
// request context; SetCookie is how the engine (or a test in its place) stores what a page set.
using System;
using System.Collections.Generic;

namespace Xilium.CefGlue
{
    public sealed class CefCookie
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public string Domain { get; set; }

        public string Path { get; set; }
    }

    public abstract class CefCookieVisitor
    {
        protected abstract bool Visit(CefCookie cookie, int count, int total, out bool delete);

        internal bool InvokeVisit(CefCookie cookie, int count, int total, out bool delete) => Visit(cookie, count, total, out delete);
    }

    public sealed class CefCookieManager
    {
        private readonly List<CefCookie> cookies = new List<CefCookie>();

        internal CefCookieManager()
        {
        }

        public static CefCookieManager GetGlobal(CefCompletionCallback callback) => CefRequestContext.GetGlobalContext().GetCookieManager(callback);

        /// <summary>
        /// Visits every cookie in turn; the visitor is released afterwards (disposed if it is
        /// disposable), also when there is none to visit.
        /// </summary>
        public bool VisitAllCookies(CefCookieVisitor visitor)
        {
            CefCookie[] all;
            lock (cookies)
            {
                all = cookies.ToArray();
            }
            for (var i = 0; i < all.Length; i++)
            {
                var goOn = visitor.InvokeVisit(all[i], i, all.Length, out var delete);
                if (delete)
                {
                    lock (cookies)
                    {
                        cookies.Remove(all[i]);
                    }
                }
                if (!goOn)
                {
                    break;
                }
            }
            (visitor as IDisposable)?.Dispose();
            return true;
        }

        /// <summary>Engine side: a page at <paramref name="url"/> set this cookie.</summary>
        internal void SetCookie(string url, CefCookie cookie)
        {
            cookie.Domain ??= new Uri(url).Host;
            lock (cookies)
            {
                cookies.RemoveAll(x => x.Name == cookie.Name && x.Domain == cookie.Domain);
                cookies.Add(cookie);
            }
        }
    }
}
