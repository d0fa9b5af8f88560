using Calabash.Common;
using Newtonsoft.Json;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Browser.Handler;
using RENTEVIA.Abstract.Messages;
using System.Collections.Generic;
using System.Net;
using Xilium.CefGlue;

namespace RENTEVIA.Services
{
    /// <summary>
    /// Sign-in through the page at Host + RenteviaLogin: the answers of that address are captured
    /// by LoginCefResponseFilter. An answer carrying a user id signs the user in (the page's
    /// cookies go to INetworkService, then UserLoginSuccess); an answer without one asks for a new
    /// sign-in (NeedLogin). Anything that is not such an answer (the page itself) is passed by.
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    class LoginService : ILoginService
    {
        private readonly IMessageBus messageBus;
        private readonly INetworkService networkService;
        private readonly ILogger logger;
        private readonly LoginRequestHandler requestHandler;

        public LoginService(IMessageBus messageBus, INetworkService networkService, NetWorkConfigure netWorkConfigure, ILoggerProvider loggerProvider)
        {
            this.messageBus = messageBus;
            this.networkService = networkService;
            logger = loggerProvider.GetLogger(nameof(LoginService));
            requestHandler = new LoginRequestHandler(this, netWorkConfigure.Host + netWorkConfigure.RenteviaLogin);
        }

        public IRequestHandler GetWebHandler() => requestHandler;

        public ILoadHandler GetLoadHandler() => null;

        internal void OnLoginResponse(string body)
        {
            UserInfo info;
            try
            {
                info = JsonConvert.DeserializeObject<UserInfo>(body);
            }
            catch (JsonException)
            {
                return;
            }
            if (info == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(info.Id))
            {
                messageBus.Publish(new NeedLogin());
                return;
            }
            logger.Info($"user {info.Id} signed in");
            messageBus.Publish(new UserLoginSuccessBeforeSetCookies());
            CefCookieManager.GetGlobal(null).VisitAllCookiesAsync().ContinueWith(t =>
            {
                var cookies = new CookieContainer();
                foreach (var cookie in t.Result ?? new List<CefCookie>())
                {
                    cookies.Add(new Cookie(cookie.Name, cookie.Value, cookie.Path, cookie.Domain));
                }
                networkService.SetCookies(cookies);
                messageBus.Publish(new UserLoginSuccess(info));
            });
        }

        sealed class LoginRequestHandler : CefRequestHandler, IRequestHandler
        {
            private readonly LoginService loginService;
            private readonly string loginUrl;

            public LoginRequestHandler(LoginService loginService, string loginUrl)
            {
                this.loginService = loginService;
                this.loginUrl = loginUrl;
            }

            protected override CefResourceRequestHandler GetResourceRequestHandler(CefBrowser browser, CefFrame frame, CefRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
            {
                if (request.Url != null && request.Url.StartsWith(loginUrl))
                {
                    return new CapturedResourceRequestHandler(s => new LoginCefResponseFilter(s), (f, url, body) => loginService.OnLoginResponse(body));
                }
                return null;
            }
        }
    }
}
