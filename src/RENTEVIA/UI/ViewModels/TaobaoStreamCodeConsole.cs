/*
 * Hosts the Taobao stream code console: an embedded browser whose request, load and display
 * handlers come from the stream code service, plus a second browser for the live room. The live
 * room browser listens on the message bus for room URLs, loading each usable one. It also listens
 * for room info, which it reports using the latest stored URL when the message carries none.
 */
using Calabash.Common;
using Calabash.UI.Common;
using RENTEVIA.Abstract;
using LiveTool.UI.ViewModels;
using System.Reflection;
using Xilium.CefGlue;

namespace RENTEVIA.UI.ViewModels
{
    [Inject(LifetimeType.InstancePerDependency, typeof(IViewModel), "vm.assistant.rentevia.taobaoStreamCodeConsole")]
    public class TaobaoStreamCodeConsole : WebBrowserWindow, ITaobaoStreamCodeConsole
    {
        private readonly ITaobaoStreamCodeService taobaoStreamCodeService;

        public TaobaoStreamCodeConsole(ITaobaoStreamCodeService taobaoStreamCodeService,
            ITaobaoStreamCodeLiveRoomInfoWeb taobaoStreamCodeLiveRoomInfoWeb)
        {
            this.taobaoStreamCodeService = taobaoStreamCodeService;
            LiveRoom = taobaoStreamCodeLiveRoomInfoWeb;
        }

        protected override CefRequestHandler GetRequestHandler()
        {
            // The as cast yields null when the service returns an object that is not a
            // CefRequestHandler; the same holds for the load and display handlers below.
            return taobaoStreamCodeService.GetRequestHandler() as CefRequestHandler;
        }
        protected override CefLoadHandler GetLoadHandler()
        {
            return taobaoStreamCodeService.GetLoadHandler() as CefLoadHandler;
        }

        protected override CefDisplayHandler GetDisplayHandler()
        {
            return taobaoStreamCodeService.GetDisplayHandler() as CefDisplayHandler;
        }
        /// <summary>
        /// Set from the injected live room browser, exposing it alongside this console.
        /// </summary>
        public ITaobaoStreamCodeLiveRoomInfoWeb LiveRoom { get; set; }

        private string _url = "";
        [Obfuscation(Exclude = true)]
        public string Url {
            get {
                return _url;
            }
            set {
                _url = value;
                TriggerPropertyChanged("Url");
            }
        }
    }
    [Inject(LifetimeType.InstancePerDependency)]
    internal class TaobaoStreamCodeLiveRoomInfoWeb : WebBrowser, ITaobaoStreamCodeLiveRoomInfoWeb
    {
        private readonly ITaobaoStreamCodeService taobaoStreamCodeService;
        private readonly IReportService reportService;
        private readonly IMessageBus messageBus;

        public TaobaoStreamCodeLiveRoomInfoWeb(ITaobaoStreamCodeService taobaoStreamCodeService,
            IReportService reportService, IMessageBus messageBus)
        {
            this.taobaoStreamCodeService = taobaoStreamCodeService;
            this.reportService = reportService;
            this.messageBus = messageBus;
            messageBus.Subscre<RENTEVIA.Abstract.Messages.TaobaoLiveRoomUrl>(OnLiveRoomUrl, 9999);
            messageBus.Subscre<RENTEVIA.Abstract.Messages.TaobaoLiveRoomInfo>(OnLiveRoomInfo, 9999);
        }

        protected override CefRequestHandler GetRequestHandler()
        {
            // Uses the service's separate live room request handler rather than the console's.
            return taobaoStreamCodeService.GetLiveRoomRequestHandler() as CefRequestHandler;
        }

        private string _url;

        private void OnLiveRoomUrl(RENTEVIA.Abstract.Messages.TaobaoLiveRoomUrl msg)
        {
            // An empty URL is ignored and does not replace the stored one.
            if (string.IsNullOrEmpty(msg.LiveUrl))
            {
                return;
            }

            // Stored before the filter, so a URL that is not loaded still becomes the fallback for
            // OnLiveRoomInfo.
            liveRoomUrl = msg.LiveUrl;
            // URLs carrying the "amp;type=" or "amp;vrType=" fragments are kept but not loaded
            // into the browser.
            if (liveRoomUrl.Contains("amp;type=") || liveRoomUrl.Contains("amp;vrType="))
            {
                return;
            }
            browser.GetMainFrame().LoadUrl(liveRoomUrl);
        }
        [Obfuscation(Exclude = true)]
        public string Url {
            get {
                return _url;
            }
            set {
                _url = value;
                TriggerPropertyChanged("Url");
            }
        }

        private string liveRoomUrl;

        private void OnLiveRoomInfo(RENTEVIA.Abstract.Messages.TaobaoLiveRoomInfo msg)
        {
            // The message's URL wins; if it is empty, the last one from OnLiveRoomUrl is used,
            // which is still null before any URL arrives.
            var liveUrl = string.IsNullOrEmpty(msg.LiveUrl) ? liveRoomUrl : msg.LiveUrl;
            // Reports twice: the live info, then an account record whose type joins channel and
            // column with an underscore, e.g. channel "1" and column "5" give "1_5".
            reportService.SendLiveInfo(liveUrl, msg.TypeCode_Channel, msg.TypeCode_Column);

            reportService.SendReportLiveInfoForSH_Taobao(new RENTEVIA.Abstract.NetworkDTO.LiveInfoForSH_Taobao
            {
                accountid = msg.accountId,
                type = msg.TypeCode_Channel + "_" + msg.TypeCode_Column
            });
        }
    }
}
