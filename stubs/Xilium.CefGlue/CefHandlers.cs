// Stand-in for Xilium.CefGlue (the .NET binding of the Chromium Embedded Framework), which no
// package registry serves. Only the types and members the program calls. It loads and renders no
// page; the handler bases are called by the stand-in engine (CefBrowser.Deliver) as Chromium
// would call them.
using System.IO;

namespace Xilium.CefGlue
{
    public enum CefResponseFilterStatus
    {
        Done,
        NeedMoreData,
        Error,
    }

    public enum CefUrlRequestStatus
    {
        Unknown,
        Success,
        IOPending,
        Canceled,
        Failed,
    }

    public enum CefProcessId
    {
        Browser,
        Renderer,
    }

    /// <summary>Reads (and may change) the bytes of one response.</summary>
    public abstract class CefResponseFilter
    {
        protected abstract bool InitFilter();

        protected abstract CefResponseFilterStatus Filter(UnmanagedMemoryStream dataIn, long dataInSize, out long dataInRead, UnmanagedMemoryStream dataOut, long dataOutSize, out long dataOutWritten);

        internal bool InvokeInitFilter() => InitFilter();

        internal CefResponseFilterStatus InvokeFilter(UnmanagedMemoryStream dataIn, long dataInSize, out long dataInRead, UnmanagedMemoryStream dataOut, long dataOutSize, out long dataOutWritten)
            => Filter(dataIn, dataInSize, out dataInRead, dataOut, dataOutSize, out dataOutWritten);
    }

    public abstract class CefCookieAccessFilter
    {
    }

    public abstract class CefResourceRequestHandler
    {
        protected abstract CefCookieAccessFilter GetCookieAccessFilter(CefBrowser browser, CefFrame frame, CefRequest request);

        protected virtual CefResponseFilter GetResourceResponseFilter(CefBrowser browser, CefFrame frame, CefRequest request, CefResponse response) => null;

        protected virtual void OnResourceLoadComplete(CefBrowser browser, CefFrame frame, CefRequest request, CefResponse response, CefUrlRequestStatus status, long receivedContentLength)
        {
        }

        internal CefResponseFilter InvokeGetResourceResponseFilter(CefBrowser browser, CefFrame frame, CefRequest request, CefResponse response)
            => GetResourceResponseFilter(browser, frame, request, response);

        internal void InvokeOnResourceLoadComplete(CefBrowser browser, CefFrame frame, CefRequest request, CefResponse response, CefUrlRequestStatus status, long receivedContentLength)
            => OnResourceLoadComplete(browser, frame, request, response, status, receivedContentLength);
    }

    public abstract class CefRequestHandler
    {
        protected virtual CefResourceRequestHandler GetResourceRequestHandler(CefBrowser browser, CefFrame frame, CefRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling) => null;

        internal CefResourceRequestHandler InvokeGetResourceRequestHandler(CefBrowser browser, CefFrame frame, CefRequest request, bool isNavigation)
        {
            var disableDefaultHandling = false;
            return GetResourceRequestHandler(browser, frame, request, isNavigation, false, null, ref disableDefaultHandling);
        }
    }

    public abstract class CefLoadHandler
    {
        protected virtual void OnLoadEnd(CefBrowser browser, CefFrame frame, int httpStatusCode)
        {
        }

        internal void InvokeOnLoadEnd(CefBrowser browser, CefFrame frame, int httpStatusCode) => OnLoadEnd(browser, frame, httpStatusCode);
    }

    public abstract class CefDisplayHandler
    {
    }

    public abstract class CefRequestContextHandler
    {
    }

    public abstract class CefCompletionCallback
    {
        protected abstract void OnComplete();
    }

    /// <summary>The handlers of one browser, asked for by the engine.</summary>
    public abstract class CefClient
    {
        protected virtual CefRequestHandler GetRequestHandler() => null;

        protected virtual CefLoadHandler GetLoadHandler() => null;

        protected virtual CefDisplayHandler GetDisplayHandler() => null;

        protected virtual bool OnProcessMessageReceived(CefBrowser browser, CefFrame frame, CefProcessId sourceProcess, CefProcessMessage message) => false;

        internal CefRequestHandler InvokeGetRequestHandler() => GetRequestHandler();

        internal CefLoadHandler InvokeGetLoadHandler() => GetLoadHandler();

        internal bool InvokeOnProcessMessageReceived(CefBrowser browser, CefFrame frame, CefProcessMessage message)
            => OnProcessMessageReceived(browser, frame, CefProcessId.Renderer, message);
    }
}
