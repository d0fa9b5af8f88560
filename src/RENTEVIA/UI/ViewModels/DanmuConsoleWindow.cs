/*
 * Browser-window view model for a danmu console page. It takes its CEF request and load handlers
 * from IDanmuConsoleService. It also gives the browser its own request context, which does not
 * persist session cookies or user preferences.
 */
using Calabash.Common;
using Calabash.UI.Common;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages.DanmuService;
using LiveTool.UI.ViewModels;
using System.Reflection;
using System.Windows;
using Xilium.CefGlue;

namespace RENTEVIA.UI.ViewModels
{
    [Inject(LifetimeType.InstancePerDependency, typeof(IViewModel), "vm.assistant.rentevia.taobaoDanmuConsoleWindow")]
    class DanmuConsoleWindow : WebBrowserWindow, IDanmuConsoleWindow
    {
        private string _url = "";
        private IDanmuConsoleService taobaoDanmuConsoleService;
        private IMessageBus messageBus;
        private readonly IReportService reportService;
        private CefRequestContext requestContext;

        /// <summary>
        /// Page address bound by the view; each set raises a change notification under the name
        /// "Urll".
        /// </summary>
        [Obfuscation(Exclude = true)]
        public string Urll
        {
            get => this._url;
            set
            {
                this._url = value;
                this.TriggerPropertyChanged("Urll");
            }
        }

        public DanmuConsoleWindow(IReportService reportService, IDanmuConsoleService taobaoDanmuConsoleService, IMessageBus messageBus)
        {
            this.reportService = reportService;
            this.taobaoDanmuConsoleService = taobaoDanmuConsoleService;
            this.messageBus = messageBus;
            // Each instance builds its own context here, and null is passed for the context
            // handler.
            CefRequestContextSettings cefRequestContextSettings = new CefRequestContextSettings();
            cefRequestContextSettings.PersistSessionCookies = false;
            cefRequestContextSettings.PersistUserPreferences = false;
            this.requestContext = CefRequestContext.CreateContext(cefRequestContextSettings, null);
            this.messageBus.Subscre((TaobaoDanmuConsoleRefresh e) =>
            {
            }, 9999);
        }

        protected override CefRequestHandler GetRequestHandler()
        {
            return this.taobaoDanmuConsoleService.GetWebHandler() as CefRequestHandler;
        }

        protected override CefLoadHandler GetLoadHandler()
        {
            return this.taobaoDanmuConsoleService.GetLoadHandler() as CefLoadHandler;
        }

        /// <summary>
        /// Supplies the per-instance context from the constructor instead of the base class's
        /// choice.
        /// </summary>
        protected override CefRequestContext GetRequestContext()
        {
            return this.requestContext;
        }
    }
}
