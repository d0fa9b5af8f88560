using System;
using System.IO;
using System.Text;
using Xilium.CefGlue;

namespace RENTEVIA.Services
{
    /// <summary>
    /// Keeps the body of one response through a response filter and hands it on, with the
    /// request's URL, once the response has loaded. One instance per request.
    /// </summary>
    sealed class CapturedResourceRequestHandler : CefResourceRequestHandler
    {
        private readonly MemoryStream memoryStream = new MemoryStream();
        private readonly Func<Stream, CefResponseFilter> createFilter;
        private readonly Action<CefFrame, string, string> loaded;

        public CapturedResourceRequestHandler(Func<Stream, CefResponseFilter> createFilter, Action<CefFrame, string, string> loaded)
        {
            this.createFilter = createFilter;
            this.loaded = loaded;
        }

        protected override CefCookieAccessFilter GetCookieAccessFilter(CefBrowser browser, CefFrame frame, CefRequest request)
        {
            return null;
        }

        protected override CefResponseFilter GetResourceResponseFilter(CefBrowser browser, CefFrame frame, CefRequest request, CefResponse response)
        {
            return createFilter(memoryStream);
        }

        protected override void OnResourceLoadComplete(CefBrowser browser, CefFrame frame, CefRequest request, CefResponse response, CefUrlRequestStatus status, long receivedContentLength)
        {
            if (status != CefUrlRequestStatus.Success || memoryStream.Length == 0)
            {
                return;
            }
            // Pages write "/" as "\/" and "&" as "\u0026" inside JSON strings.
            var body = Encoding.UTF8.GetString(memoryStream.ToArray()).Replace("\\/", "/").Replace("\\u0026", "&");
            loaded(frame, request.Url, body);
        }
    }
}
