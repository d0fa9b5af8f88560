using Calabash.Common;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages.DanmuService;
using System;
using System.Collections.Generic;
using System.Web;
using Xilium.CefGlue;

namespace RENTEVIA.Services.DanmuServices
{
    /// <summary>
    /// The browser handlers of the danmu console window: it reads the Taobao cookies once the
    /// console page is signed in, and the Pinduoduo room id of the live page a share link leads to.
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    class DanmuConsoleService : IDanmuConsoleService
    {
        private readonly DanmuConsoleLoadHandler loadHandler;

        public DanmuConsoleService(IMessageBus messageBus)
        {
            loadHandler = new DanmuConsoleLoadHandler(messageBus);
        }

        /// <summary>
        /// The console handles no single request, so the engine's default handling stays.
        /// </summary>
        public IRequestHandler GetWebHandler()
        {
            return null;
        }

        public ILoadHandler GetLoadHandler()
        {
            return loadHandler;
        }
    }

    sealed class DanmuConsoleLoadHandler : CefLoadHandler, ILoadHandler
    {
        private readonly IMessageBus messageBus;

        public DanmuConsoleLoadHandler(IMessageBus messageBus)
        {
            this.messageBus = messageBus;
        }

        protected override async void OnLoadEnd(CefBrowser browser, CefFrame frame, int httpStatusCode)
        {
            var url = browser.GetMainFrame().Url;
            if (url == null)
            {
                return;
            }
            // Taobao sends a visitor that is not signed in to its sign-in page, so the console
            // page itself loads only once the account is signed in; the sign-in page carries the
            // console address in its query, so only the console's own host counts.
            if (new Uri(url).Host == "liveplatform.taobao.com")
            {
                var cookies = await browser.GetHost().GetRequestContext().GetCookieManager(null).VisitAllCookiesAsync();
                if (cookies == null || cookies.Count == 0)
                {
                    return;
                }
                var dictionary = new Dictionary<string, string>();
                cookies.ForEach(c => dictionary[c.Name] = c.Value);
                messageBus.Publish(new DanmuServiceCookie { cookies = dictionary });
            }
            // A Pinduoduo share link leads to the live page, which names its room in the address.
            else if (url.Contains("yangkeduo.com") && HttpUtility.ParseQueryString(new Uri(url).Query)["room_id"] is string roomId)
            {
                messageBus.Publish(new DanmuServiceRoomId { RoomId = roomId });
            }
        }
    }
}
