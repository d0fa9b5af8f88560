using Calabash.UI;
using Calabash.UI.Controls;
using Xilium.CefGlue;

namespace LiveTool.UI.ViewModels
{
    /// <summary>
    /// Base of the view models that show a page in the embedded browser. The view's
    /// <see cref="LiveTool.UI.Controls.ChromiumWebBrowser"/> creates the engine's browser with this
    /// view model's handlers and hands it back through <see cref="IChromiumWebBrowser"/>.
    /// </summary>
    public class WebBrowser : ViewModel, IChromiumWebBrowser
    {
        /// <summary>
        /// The engine's browser; null until the view has created it.
        /// </summary>
        protected CefBrowser browser;

        protected virtual CefRequestHandler GetRequestHandler()
        {
            return null;
        }

        protected virtual CefLoadHandler GetLoadHandler()
        {
            return null;
        }

        protected virtual CefDisplayHandler GetDisplayHandler()
        {
            return null;
        }

        /// <summary>
        /// Null shares the global context (and its cookies) with the other browsers.
        /// </summary>
        protected virtual CefRequestContext GetRequestContext()
        {
            return null;
        }

        /// <summary>
        /// A message the page publishes (window._LiveClient.publish(name, data)).
        /// </summary>
        protected virtual void OnProcessMessage(ProcessMessage msg)
        {
        }

        /// <summary>
        /// Creates the engine's browser at <paramref name="url"/> with this view model's handlers.
        /// </summary>
        public CefBrowser CreateBrowser(string url)
        {
            var created = CefBrowserHost.CreateBrowserSync(new Client(this), url, GetRequestContext());
            HandleAfterCreated(created);
            return created;
        }

        public void HandleAfterCreated(CefBrowser browser)
        {
            this.browser = browser;
        }

        public void HandleBrowserClose(CefBrowser browser)
        {
            if (this.browser == browser)
            {
                this.browser = null;
            }
        }

        private sealed class Client : CefClient
        {
            private readonly WebBrowser owner;

            public Client(WebBrowser owner)
            {
                this.owner = owner;
            }

            protected override CefRequestHandler GetRequestHandler() => owner.GetRequestHandler();

            protected override CefLoadHandler GetLoadHandler() => owner.GetLoadHandler();

            protected override CefDisplayHandler GetDisplayHandler() => owner.GetDisplayHandler();

            protected override bool OnProcessMessageReceived(CefBrowser browser, CefFrame frame, CefProcessId sourceProcess, CefProcessMessage message)
            {
                owner.OnProcessMessage(new ProcessMessage(message.Name, message.Data));
                return true;
            }
        }
    }
}
