using Calabash.Common;
using RENTEVIA.Abstract;
using System.IO;
using System.Text;
using Xilium.CefGlue;

namespace RENTEVIA.Services.Record
{
    /// <summary>
    /// Hands the requests the login watches (IRecordLogin.FilterUrl) to its resource handler.
    /// </summary>
    [Inject(LifetimeType.InstancePerDependency)]
    class RecordCefRequestHandler : CefRequestHandler, IRecordCefRequestHandler
    {
        public IRecordLogin RecordAuth { get; set; }

        protected override CefResourceRequestHandler GetResourceRequestHandler(CefBrowser browser, CefFrame frame, CefRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            return RecordAuth != null && RecordAuth.FilterUrl(request.Url) ? RecordAuth.ResourceRequestHandler as CefResourceRequestHandler : null;
        }
    }

    /// <summary>
    /// Captures a watched response and gives its content to the login.
    /// </summary>
    [Inject(LifetimeType.InstancePerDependency)]
    class RecordCefResourceRequestHandler : CefResourceRequestHandler, IRecordCefResourceRequestHandler
    {
        private IRecordCefResponseFilter filter;

        public IRecordLogin RecordAuth { get; set; }

        protected override CefCookieAccessFilter GetCookieAccessFilter(CefBrowser browser, CefFrame frame, CefRequest request)
        {
            return null;
        }

        protected override CefResponseFilter GetResourceResponseFilter(CefBrowser browser, CefFrame frame, CefRequest request, CefResponse response)
        {
            var responseFilter = new KuaishouCefResponseFilter(new MemoryStream());
            filter = responseFilter;
            return responseFilter;
        }

        protected override void OnResourceLoadComplete(CefBrowser browser, CefFrame frame, CefRequest request, CefResponse response, CefUrlRequestStatus status, long receivedContentLength)
        {
            if (filter != null && status == CefUrlRequestStatus.Success)
            {
                RecordAuth?.Completed(Encoding.UTF8.GetString(filter.ResponseStream.ToArray()), request.Url);
            }
        }
    }

    /// <summary>
    /// The login window's load handler; the page needs no change after loading.
    /// </summary>
    [Inject(LifetimeType.InstancePerDependency)]
    class RecordCefLoadHandler : CefLoadHandler, IRecordCefLoadHandler
    {
        public IRecordLogin RecordAuth { get; set; }
    }
}
