using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Calabash.Common;
using Calabash.UI;
using Calabash.UI.Common;
using LiveTool.UI.ViewModels;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages;
using Xilium.CefGlue;

namespace RENTEVIA.UI.ViewModels
{
    /// <summary>
    /// Taobao replay download window: a replay address or Taobao token opens the replay page in
    /// the browser, whose handler finds the video; it is saved under the chosen folder and name.
    /// </summary>
    [Inject(LifetimeType.InstancePerDependency, typeof(IViewModel), "vm.assistant.rentevia.taobaovideodownload")]
    class TaobaoVideoDownload : WebBrowserWindow
    {
        private readonly ITaobaoVideoDownloadService downloadService;
        private readonly IMessageBus messageBus;
        private string url;
        private string videoUrl;
        private string status;

        public TaobaoVideoDownload(ITaobaoVideoDownloadService downloadService, IMessageBus messageBus)
        {
            this.downloadService = downloadService;
            this.messageBus = messageBus;
            messageBus.Subscre<LiveUrl>(OnLiveUrl, 9999);
            messageBus.Subscre<ReplayUrl>(OnReplayUrl, 9999);
            messageBus.Subscre<DownloadMessage>(OnDownloadMessage, 9999);
        }

        [Obfuscation(Exclude = true)]
        public string Address { get; set; }

        [Obfuscation(Exclude = true)]
        public string SavePath { get; set; }

        [Obfuscation(Exclude = true)]
        public string FileName { get; set; }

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
        public string VideoUrl
        {
            get => videoUrl;
            set
            {
                videoUrl = value;
                TriggerPropertyChanged(nameof(VideoUrl));
            }
        }

        [Obfuscation(Exclude = true)]
        public string Status
        {
            get => status;
            set
            {
                status = value;
                TriggerPropertyChanged(nameof(Status));
            }
        }

        [Obfuscation(Exclude = true)]
        public ICommand Analyse => new CalabashCommand(x =>
        {
            var address = downloadService.AnalyseAddressAsTkl(Address);
            if (string.IsNullOrEmpty(address))
            {
                Status = "请输入回放地址或淘口令";
                return;
            }
            VideoUrl = null;
            downloadService.NavigateUrl(address);
        });

        [Obfuscation(Exclude = true)]
        public ICommand ChoosePath => new CalabashCommand(x =>
        {
            using var dialog = new System.Windows.Forms.FolderBrowserDialog();
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SavePath = dialog.SelectedPath;
                TriggerPropertyChanged(nameof(SavePath));
            }
        });

        [Obfuscation(Exclude = true)]
        public ICommand Start => new CalabashCommand(x =>
        {
            downloadService.SetSavedFilePath(SavePath);
            downloadService.SetSavedFileName(FileName);
            downloadService.DownloadStart();
        });

        [Obfuscation(Exclude = true)]
        public ICommand Cancel => new CalabashCommand(x => downloadService.DownloadCancel());

        [Obfuscation(Exclude = true)]
        public ICommand OpenPath => new CalabashCommand(x => downloadService.OpenSavedFilePath());

        protected override CefRequestHandler GetRequestHandler()
        {
            return downloadService.GetLiveManager().GetWebHandler() as CefRequestHandler;
        }

        private void OnLiveUrl(LiveUrl e)
        {
            Application.Current.Dispatcher.Invoke(() => Url = e.Url);
        }

        private void OnReplayUrl(ReplayUrl e)
        {
            VideoUrl = e.Url;
            Status = "已找到回放视频";
        }

        private void OnDownloadMessage(DownloadMessage e)
        {
            Status = e.Type switch
            {
                DownloadMessageType.Progress => $"下载中 {((e.ProgressInfo?.Size ?? 0) / 1048576):F1} MB",
                DownloadMessageType.Complete => "下载完成",
                _ => e.ErrorInfo,
            };
        }

        protected override void Dispose()
        {
            messageBus.Desubscre<LiveUrl>(OnLiveUrl);
            messageBus.Desubscre<ReplayUrl>(OnReplayUrl);
            messageBus.Desubscre<DownloadMessage>(OnDownloadMessage);
        }
    }
}
