/*
 * Publishes RefreshAuthority and then ChargeGoodsSuccess on the message bus when a matched
 * resource finishes loading, and copies each response body into a new MemoryStream through
 * ChargeCefResponseFilter.
 */
using Calabash.Common;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.AuthorityModel.Message;
using RENTEVIA.Abstract.Messages;
using System.IO;
using System.Net.Http;
using Xilium.CefGlue;

namespace RENTEVIA.Services
{
    [Inject(Calabash.Common.LifetimeType.InstancePerDependency)]

    class ChargeResourceRequestHandler : CefResourceRequestHandler
    {
        private readonly IMessageBus eventEmitter;
        private MemoryStream memoryStream;

        public ChargeResourceRequestHandler(IMessageBus eventEmitter)
        {
            this.eventEmitter = eventEmitter;
        }

        protected override CefCookieAccessFilter GetCookieAccessFilter(CefBrowser browser, CefFrame frame, CefRequest request)
        {
            // Null means cookies pass without filtering.
            return null;
        }


        protected override void OnResourceLoadComplete(CefBrowser browser, CefFrame frame, CefRequest request, CefResponse response, CefUrlRequestStatus status, long receivedContentLength)
        {
            // Publishes for every completed resource with a URL, whatever its status or received
            // length.
            if (string.IsNullOrEmpty(request.Url)) return;
            eventEmitter.Publish(new RefreshAuthority());
            eventEmitter.Publish(new ChargeGoodsSuccess());
        }

        protected override CefResponseFilter GetResourceResponseFilter(CefBrowser browser, CefFrame frame, CefRequest request, CefResponse response)
        {
            // A new stream is created for each response and replaces the one held before.
            memoryStream = new MemoryStream();
            return new ChargeCefResponseFilter(memoryStream);
        }
    }

}
