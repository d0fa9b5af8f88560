/*
 * Wraps CEF cookie enumeration in a Task: the visitor collects each cookie and completes the task
 * with the list after the last one, or with an empty list when disposed without seeing any.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xilium.CefGlue;

namespace RENTEVIA.Services
{
    public static class CefAsyncExtensions
    {

        public static Task<List<CefCookie>> VisitAllCookiesAsync(this CefCookieManager cookieManager)
        {
            var taskCookieVisitor = new TaskCookieVisitor();
            if (!cookieManager.VisitAllCookies(taskCookieVisitor))
            {
                // When the manager refuses the visit the result is null, not an empty list.
                return Task.FromResult<List<CefCookie>>(null);
            }

            return taskCookieVisitor.Task;
        }
    }

    public class TaskCookieVisitor : CefCookieVisitor, IDisposable
    {
        private readonly TaskCompletionSource<List<CefCookie>> taskCompletionSource;

        private List<CefCookie> list;

        public TaskCookieVisitor()
        {
            taskCompletionSource = new TaskCompletionSource<List<CefCookie>>();
            list = new List<CefCookie>();
        }


        protected override bool Visit(CefCookie cookie, int count, int total, out bool deleteCookie)
        {
            deleteCookie = false;
            list.Add(cookie);
            // count is zero-based, so with total 3 the task completes on count 2.
            if (count == total - 1)
            {
                taskCompletionSource.TrySetResultAsync(list);
            }
            return true;
        }


        /// <summary>
        /// When no cookie was visited, disposing completes the task with the empty list;
        /// TrySetResult ignores this if the task is already complete.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (list != null && list.Count == 0)
            {
                taskCompletionSource.TrySetResultAsync(list);
            }
            list = null;
        }


        public Task<List<CefCookie>> Task
        {
            get
            {
                return taskCompletionSource.Task;
            }
        }
    }
}
