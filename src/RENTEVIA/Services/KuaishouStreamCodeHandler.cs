using System;
using Calabash.Common;
using RENTEVIA.Abstract;
using RENTEVIA.Common.Extensions;
using Xilium.CefGlue;

namespace RENTEVIA.Services
{
    /// <summary>
    /// Reads the app id and access token that the Kuaishou account page receives.
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    sealed class KuaishouStreamCodeRequestHandler : CefRequestHandler, IKuaishouStreamCodeRequestHandler
    {
        public string AppId { get; private set; }

        public string AccessToken { get; private set; }

        public event EventHandler AccountRead;

        protected override CefResourceRequestHandler GetResourceRequestHandler(CefBrowser browser, CefFrame frame, CefRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            if (frame.Url == null || !frame.Url.ToLower().Contains("/kuaishou/account"))
            {
                return null;
            }
            return new CapturedResourceRequestHandler(s => new KuaishouCefResponseFilter(s), OnLoaded);
        }

        private void OnLoaded(CefFrame frame, string url, string body)
        {
            var appId = body.GetRegex("(?i)\"app_?id\"\\s*:\\s*\"?([\\w-]+)", 1);
            var token = body.GetRegex("(?i)\"access_?token\"\\s*:\\s*\"([^\"]+)\"", 1);
            if (string.IsNullOrEmpty(appId) || string.IsNullOrEmpty(token))
            {
                return;
            }
            AppId = appId;
            AccessToken = token;
            AccountRead?.Invoke(this, EventArgs.Empty);
        }
    }

    [Inject(LifetimeType.Singleton)]
    sealed class KuaishouStreamCodeLoadHandler : CefLoadHandler, IKuaishouStreamCodeLoadHandler
    {
    }
}
