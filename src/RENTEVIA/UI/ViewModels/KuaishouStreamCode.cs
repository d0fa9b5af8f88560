using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Calabash.Common;
using Calabash.UI;
using Calabash.UI.Common;
using LiveTool.UI.ViewModels;
using Microsoft.Win32;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages;
using RENTEVIA.Abstract.NetworkDTO;
using Xilium.CefGlue;

namespace RENTEVIA.UI.ViewModels
{
    /// <summary>
    /// Kuaishou stream code: the account page gives the app id and token; with a title, scene and
    /// cover the open API creates the push address, which goes to the room being edited.
    /// </summary>
    [Inject(LifetimeType.InstancePerDependency, typeof(IViewModel), "vm.assistant.rentevia.kuaishouStreamCode")]
    class KuaishouStreamCode : WebBrowserWindow, IKuaishouStreamCode
    {
        private readonly IKuaishouStreamCodeService kuaishouStreamCodeService;
        private readonly IKuaishouStreamCodeRequestHandler requestHandler;
        private readonly IMessageBus messageBus;
        private readonly IReportService reportService;
        private string url;
        private Dictionary<string, int> sceneTypes = new Dictionary<string, int>();
        private string liveUrl;
        private string liveCode;
        private string message;

        public KuaishouStreamCode(IKuaishouStreamCodeService kuaishouStreamCodeService, IMessageBus messageBus, IReportService reportService)
        {
            this.kuaishouStreamCodeService = kuaishouStreamCodeService;
            this.messageBus = messageBus;
            this.reportService = reportService;
            requestHandler = kuaishouStreamCodeService.GetRequestHandler() as IKuaishouStreamCodeRequestHandler;
            if (requestHandler != null)
            {
                requestHandler.AccountRead += OnAccountRead;
            }
            messageBus.Subscre<KuaishouStreamLiveCode>(OnStreamCode, 9999);
            messageBus.Subscre<KuaishouErrorInfo>(OnError, 9999);
        }

        public bool IsCompletedSuccessClose { get; set; }

        [Obfuscation(Exclude = true)]
        public string Url
        {
            get => url;
            set
            {
                url = value;
                TriggerPropertyChanged(nameof(Url));
            }
        }

        [Obfuscation(Exclude = true)]
        public Dictionary<string, int> SceneTypes
        {
            get => sceneTypes;
            set
            {
                sceneTypes = value;
                TriggerPropertyChanged(nameof(SceneTypes));
            }
        }

        [Obfuscation(Exclude = true)]
        public int SceneType { get; set; }

        [Obfuscation(Exclude = true)]
        public string Title { get; set; }

        [Obfuscation(Exclude = true)]
        public bool IsShopLive { get; set; } = true;

        [Obfuscation(Exclude = true)]
        public string CoverPath { get; set; }

        [Obfuscation(Exclude = true)]
        public string LiveUrl
        {
            get => liveUrl;
            set
            {
                liveUrl = value;
                TriggerPropertyChanged(nameof(LiveUrl));
            }
        }

        [Obfuscation(Exclude = true)]
        public string LiveCode
        {
            get => liveCode;
            set
            {
                liveCode = value;
                TriggerPropertyChanged(nameof(LiveCode));
            }
        }

        [Obfuscation(Exclude = true)]
        public string Message
        {
            get => message;
            set
            {
                message = value;
                TriggerPropertyChanged(nameof(Message));
            }
        }

        [Obfuscation(Exclude = true)]
        public ICommand ChooseCover => new CalabashCommand(x =>
        {
            var dialog = new OpenFileDialog { Filter = "图片|*.jpg;*.jpeg;*.png" };
            if (dialog.ShowDialog() == true)
            {
                CoverPath = dialog.FileName;
                TriggerPropertyChanged(nameof(CoverPath));
            }
        });

        [Obfuscation(Exclude = true)]
        public ICommand Submit => new CalabashCommand(x =>
        {
            if (string.IsNullOrEmpty(requestHandler?.AccessToken) || string.IsNullOrEmpty(CoverPath))
            {
                Message = "请先登录快手账号并选择封面";
                return;
            }
            Message = null;
            Task.Run(() => kuaishouStreamCodeService.Upload(requestHandler.AppId, requestHandler.AccessToken, Title ?? "", IsShopLive ? "1" : "0", SceneType, CoverPath));
        });

        public void RefreshStatus()
        {
            Message = null;
        }

        protected override CefRequestHandler GetRequestHandler()
        {
            return kuaishouStreamCodeService.GetRequestHandler() as CefRequestHandler;
        }

        protected override CefLoadHandler GetLoadHandler()
        {
            return kuaishouStreamCodeService.GetLoadHandler() as CefLoadHandler;
        }

        private void OnAccountRead(object sender, System.EventArgs e)
        {
            var handler = (IKuaishouStreamCodeRequestHandler)sender;
            Task.Run(() => SceneTypes = kuaishouStreamCodeService.GetSceneTypes(handler.AppId, handler.AccessToken));
        }

        private void OnStreamCode(KuaishouStreamLiveCode e)
        {
            LiveUrl = e.Server;
            LiveCode = e.Code;
            reportService.SendStreamCode(StreamCodeType.Kuaishou);
            messageBus.Publish(new OneKeyStreamCode { LiveUrl = e.Server, LiveCode = e.Code });
            if (IsCompletedSuccessClose)
            {
                Application.Current.Dispatcher.Invoke(() => window?.Close());
            }
        }

        private void OnError(KuaishouErrorInfo e)
        {
            Message = e.Message;
        }

        protected override void Dispose()
        {
            if (requestHandler != null)
            {
                requestHandler.AccountRead -= OnAccountRead;
            }
            messageBus.Desubscre<KuaishouStreamLiveCode>(OnStreamCode);
            messageBus.Desubscre<KuaishouErrorInfo>(OnError);
        }
    }
}
