// Stand-in for Xilium.CefGlue's browser, frame, request, response and request context (see
// CefHandlers.cs). The engine loads no page: CefBrowser.Deliver hands one response that a page
// would load to the browser's handlers and filters, as Chromium does.
using System;
using System.IO;

namespace Xilium.CefGlue
{
    public sealed class CefBrowserHost
    {
        private readonly CefBrowser browser;

        internal CefBrowserHost(CefBrowser browser)
        {
            this.browser = browser;
        }

        public CefRequestContext GetRequestContext() => browser.RequestContext;

        /// <summary>Creates a browser that asks <paramref name="client"/> for its handlers.</summary>
        public static CefBrowser CreateBrowserSync(CefClient client, string url, CefRequestContext requestContext)
        {
            var browser = new CefBrowser(client, requestContext ?? CefRequestContext.GetGlobalContext());
            browser.GetMainFrame().LoadUrl(url);
            return browser;
        }
    }

    public sealed class CefBrowser
    {
        private readonly CefClient client;
        private readonly CefFrame mainFrame = new CefFrame();

        internal CefBrowser(CefClient client, CefRequestContext requestContext)
        {
            this.client = client;
            RequestContext = requestContext;
        }

        internal CefRequestContext RequestContext { get; }

        public CefFrame GetMainFrame() => mainFrame;

        public CefBrowserHost GetHost() => new CefBrowserHost(this);

        /// <summary>
        /// Engine side: the page at <paramref name="url"/> answers <paramref name="body"/>. The
        /// request handler may give a resource handler, whose response filter gets the bytes in
        /// buffers of <paramref name="bufferSize"/>; then the load completes. Returns what the
        /// filters let through.
        /// </summary>
        internal unsafe byte[] Deliver(string url, byte[] body, bool isNavigation = false, int bufferSize = 4096, int httpStatusCode = 200)
        {
            if (isNavigation)
            {
                mainFrame.LoadUrl(url);
            }
            var request = new CefRequest { Url = url };
            var response = new CefResponse { Status = httpStatusCode };
            var resourceHandler = client?.InvokeGetRequestHandler()?.InvokeGetResourceRequestHandler(this, mainFrame, request, isNavigation);
            var filter = resourceHandler?.InvokeGetResourceResponseFilter(this, mainFrame, request, response);
            var output = body;
            if (filter != null && filter.InvokeInitFilter())
            {
                var result = new MemoryStream();
                var outBuffer = new byte[bufferSize];
                long offset = 0;
                fixed (byte* pIn = body, pOut = outBuffer)
                {
                    // The input in turn, then calls with no input until the filter is done.
                    var status = CefResponseFilterStatus.NeedMoreData;
                    while (status == CefResponseFilterStatus.NeedMoreData || offset < body.Length)
                    {
                        var remaining = body.Length - offset;
                        using var dataIn = remaining > 0 ? new UnmanagedMemoryStream(pIn + offset, remaining) : null;
                        using var dataOut = new UnmanagedMemoryStream(pOut, 0, bufferSize, FileAccess.Write);
                        status = filter.InvokeFilter(dataIn, remaining, out var read, dataOut, bufferSize, out var written);
                        if (status == CefResponseFilterStatus.Error || (remaining > 0 && read == 0 && written == 0))
                        {
                            break;
                        }
                        offset += read;
                        result.Write(outBuffer, 0, (int)written);
                        if (remaining > 0 && offset == body.Length)
                        {
                            status = CefResponseFilterStatus.NeedMoreData;
                        }
                    }
                }
                output = result.ToArray();
            }
            resourceHandler?.InvokeOnResourceLoadComplete(this, mainFrame, request, response, CefUrlRequestStatus.Success, output.Length);
            if (isNavigation)
            {
                client?.InvokeGetLoadHandler()?.InvokeOnLoadEnd(this, mainFrame, httpStatusCode);
            }
            return output;
        }

        /// <summary>Engine side: the page sends a message to the browser process.</summary>
        internal bool SendProcessMessage(CefProcessMessage message)
            => client != null && client.InvokeOnProcessMessageReceived(this, mainFrame, message);
    }

    public sealed class CefFrame
    {
        public string Url { get; private set; }

        /// <summary>Navigates; no page is fetched (see CefBrowser.Deliver).</summary>
        public void LoadUrl(string url)
        {
            Url = url;
        }

        /// <summary>No page, so no script runs.</summary>
        public void ExecuteJavaScript(string code, string url, int line)
        {
        }
    }

    public sealed class CefRequest
    {
        public string Url { get; set; }
    }

    public sealed class CefResponse
    {
        public int Status { get; set; }
    }

    public sealed class CefProcessMessage
    {
        private CefProcessMessage(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>The message's first argument (a JSON text the page publishes).</summary>
        public string Data { get; set; }

        public static CefProcessMessage Create(string name) => new CefProcessMessage(name);
    }

    public sealed class CefRequestContextSettings
    {
        public bool PersistSessionCookies { get; set; }

        public bool PersistUserPreferences { get; set; }
    }

    /// <summary>Holds the cookies of the browsers that share it.</summary>
    public sealed class CefRequestContext
    {
        private static readonly CefRequestContext global = new CefRequestContext();
        private readonly CefCookieManager cookieManager = new CefCookieManager();

        private CefRequestContext()
        {
        }

        public static CefRequestContext GetGlobalContext() => global;

        public static CefRequestContext CreateContext(CefRequestContextSettings settings, CefRequestContextHandler handler) => new CefRequestContext();

        public CefCookieManager GetCookieManager(CefCompletionCallback callback) => cookieManager;
    }
}
