/*
 * Hands resource requests to the injected ChargeResourceRequestHandler only when they come from a
 * store callback or success page.
 */
using Calabash.Common;
using Calabash.Util.Logger;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.AuthorityModel.Message;
using RENTEVIA.Abstract.Messages;
using System;
using System.Linq;
using System.Net.Http;
using Xilium.CefGlue;

namespace RENTEVIA.Services
{
    [Inject(Calabash.Common.LifetimeType.InstancePerDependency)]
    sealed class ChargeRequestHandler : CefRequestHandler, Abstract.IChargeRequestHandler
    {
        private readonly IMessageBus messageBus;
        private readonly ChargeResourceRequestHandler handler;

        public ChargeRequestHandler(IMessageBus messageBus, ChargeResourceRequestHandler handler)
        {
            this.handler = handler;
            this.messageBus = messageBus;
        }

        protected override CefResourceRequestHandler GetResourceRequestHandler(CefBrowser browser, CefFrame frame, CefRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            // Tests the frame URL, not the request URL, so every resource loaded by such a frame
            // gets the handler; URLs containing "redirect" are excluded.
            if (frame.Url != null && !frame.Url.ToLower().Contains("redirect") && (frame.Url.ToLower().Contains("/api/StoreCallback".ToLower()) || frame.Url.ToLower().Contains("/store/success")))
            {
                return handler;
            }

            // Null leaves the request to CEF's default handling.
            return null;
        }
    }
}
