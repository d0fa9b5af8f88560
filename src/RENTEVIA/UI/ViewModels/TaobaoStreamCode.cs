/*
 * Shows the Taobao stream code page: the user's profile and VIP status, plus the latest live code
 * and URL received over the message bus. Each new code updates the view on the UI thread, is
 * reported, and is republished as a one-key stream code. A code that lacks "auth_key" or contains
 * a specific marker also triggers a prompt offering a toolbox command. VIP updates of the "taobao"
 * type reload the profile. Both subscriptions are made in the constructor and removed in Dispose,
 * so each instance must be disposed to stop receiving messages.
 */
using Calabash.Common;
using Calabash.UI;
using Calabash.UI.Common;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages;
using RENTEVIA.Abstract.NetworkDTO;
using RENTEVIA.Services;
using LiveTool.UI.ViewModels;
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace RENTEVIA.UI.ViewModels
{
    [Inject(LifetimeType.InstancePerDependency, typeof(IViewModel), "vm.assistant.rentevia.taobaoStreamCode")]
    public class TaobaoStreamCode : WebBrowserWindow, ITaobaoStreamCode
    {
        [Obfuscation(Exclude = true)]
        public string Url { get; set; } = "https://zs.liveassist.example/ec/guide/tb.html";

        private readonly IVipService vipService;
        private readonly IReportService reportService;
        private readonly IMessageBus messageBus;
        private readonly IMessageBoxHelper messageBoxHelper;
        private readonly IImageConvertService imageConvertService;
        private readonly ICommonWindowManager commonWindowManager;
        private readonly IToolBoxCommandService toolBoxCommandService;
        private readonly ICalabashToastHelper calabashToastHelper;


        private ImageSource _faceUrl;
        private string _nickName;
        private string _remainDays;
        private string _expireTime;
        /// <summary>
        /// No initializer, so it starts at the enum default Visible, showing the guide before any
        /// code arrives.
        /// </summary>
        private Visibility _guideVisibility;
        private string _liveCode;
        private string _liveUrl;
        /// <summary>
        /// The VIP badge and the final panel both start hidden.
        /// </summary>
        private Visibility _isVipValid = Visibility.Collapsed;
        private Visibility _finalVisibility = Visibility.Collapsed;
        private TaobaoStreamLiveCode latestStreamCode = new TaobaoStreamLiveCode();

        public TaobaoStreamCode(IVipService vipService, IReportService reportService, IMessageBus messageBus,
            IMessageBoxHelper messageBoxHelper, IImageConvertService imageConvertService,
            ICommonWindowManager commonWindowManager, IToolBoxCommandService toolBoxCommandService,
            ICalabashToastHelper calabashToastHelper)
        {
            this.vipService = vipService;
            this.reportService = reportService;
            this.messageBus = messageBus;
            this.messageBoxHelper = messageBoxHelper;
            this.imageConvertService = imageConvertService;
            this.commonWindowManager = commonWindowManager;
            this.toolBoxCommandService = toolBoxCommandService;
            this.calabashToastHelper = calabashToastHelper;
            messageBus.Subscre<TaobaoStreamLiveCode>(OnStreamCode, 9999);
            messageBus.Subscre<VipUpdate>(OnVipUpdate, 9999);

            // The charge and console commands come from the window manager, so opening those
            // windows is handled there rather than here.
            Charge = commonWindowManager.CreateChargeWindow();
            OpenConsoleWindow = commonWindowManager.CreateTaobaoStreamCodeConsoleWindow();

            // Fills the profile once on the constructing thread; later refreshes come from
            // OnVipUpdate through the dispatcher.
            UserInfoPageUpdate();
        }


        public void RefreshStatus()
        {
            // Hides only the success panel; the guide panel and the shown code are left unchanged.
            FinalVisibility = Visibility.Collapsed;
        }

        private void OnStreamCode(TaobaoStreamLiveCode streamCode)
        {
            latestStreamCode = streamCode;
            // A code and URL equal to those already shown end here, before any UI update, report,
            // republish or prompt, so a repeated message is acted on once.
            if (streamCode.LiveCode == LiveCode && streamCode.LiveUrl == LiveUrl)
            {
                return;
            }

            // Invoke is synchronous, so LiveCode and LiveUrl already hold the new values when they
            // are republished below. Success shows the final panel and hides the guide; failure
            // does the reverse.
            Application.Current.Dispatcher.Invoke(delegate
            {
                GuideVisibility = streamCode.IsSuccess ? Visibility.Collapsed : Visibility.Visible;
                FinalVisibility = streamCode.IsSuccess ? Visibility.Visible : Visibility.Collapsed;
                LiveCode = streamCode.LiveCode;
                LiveUrl = streamCode.LiveUrl;
            });

            reportService.SendStreamCode(StreamCodeType.Taobao);
            messageBus.Publish(new OneKeyStreamCode
            {
                LiveCode = LiveCode,
                LiveUrl = LiveUrl
            });

            // The prompt is queued on a worker that then waits on the dispatcher, so this handler
            // returns without waiting for the user's answer.
            if (!streamCode.LiveCode.Contains("auth_key") || streamCode.LiveCode.Contains("alibaba88888"))
            {
                Task.Run(() =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (messageBoxHelper.Show(Application.Current.MainWindow, "检测到您当前直播码获取失败," +
                                "点击确认为您打开淘宝开播工具并解锁1080P清晰度",
                                "提示",
                                MessageBoxButton.OKCancel,
                                true) == MessageBoxResult.OK)
                        {
                            // OK runs the toolbox command named "HdTaobao"; Cancel does nothing.
                            toolBoxCommandService.ExecuteCommand("HdTaobao");
                        }
                    });
                });

            }
            // When the opener set IsCompletedSuccessClose, any new code, successful or not, closes
            // this window; the null check skips the close when no window is attached.
            if (IsCompletedSuccessClose)
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    window?.Close();
                });
            }
        }

        private void OnVipUpdate(VipUpdate e)
        {
            // Only updates of the "taobao" VIP type refresh the page; other types are ignored.
            if (e.VipInfo.VipType != "taobao")
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                UserInfoPageUpdate();
            });
        }

        private void UserInfoPageUpdate()
        {
            var userInfo = vipService.GetUserInfo();
            // Without a user the method returns early and leaves every shown value as it was.
            if (userInfo == null)
            {
                return;
            }

            NickName = userInfo.NickName;
            var vipInfo = vipService.GetVipInfo("taobao");
            // Expiry is shown as a date only, e.g. 2024-03-05; a user without a "taobao" entry
            // (e.g. multi-push only) shows none.
            ExpireTime = vipInfo?.ExpireTime.ToString("yyyy-MM-dd");
            RemainDays = vipInfo?.RemainDays.ToString();
            // Only ever sets Visible here; an expired or missing entry leaves the current value,
            // which starts Collapsed.
            if (vipInfo != null && vipInfo.ExpireTime > DateTime.Now)
            {
                IsVipValid = Visibility.Visible;
            }

            // The try covers only starting the image load; failures inside the task are handled by
            // the continuation.
            try
            {
                if (!string.IsNullOrEmpty(userInfo.FaceUrl))
                {
                    imageConvertService.GetImageSourceFromUri(userInfo.FaceUrl).ContinueWith(t =>
                    {
                        // A faulted load keeps the previous picture; a canceled task also skips
                        // the update, since only successful completion sets FaceUrl.
                        if (t.IsFaulted)
                        {
                            return;
                        }

                        if (t.IsCompletedSuccessfully)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                FaceUrl = t.Result;
                            });
                        }
                    });
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Set by the opener to close this window once a new stream code arrives.
        /// </summary>
        public bool IsCompletedSuccessClose { get; set; }



        /// <summary>
        /// Runs when the window closes, so a closed page handles no more codes or VIP updates.
        /// </summary>
        protected override void Dispose()
        {
            messageBus.Desubscre<TaobaoStreamLiveCode>(OnStreamCode);
            messageBus.Desubscre<VipUpdate>(OnVipUpdate);
        }

        [Obfuscation(Exclude = true)]
        public ICommand LiveUrlCopy =>
            new CalabashCommand(delegate (object x)
            {
                // Nothing to copy, so no toast is shown.
                if (string.IsNullOrEmpty(_liveUrl))
                {
                    return;
                }

                try
                {
                    // SetText is tried first and SetDataObject second; the failure toast appears
                    // only if both throw, otherwise success is shown.
                    Clipboard.SetText(_liveUrl);
                }
                catch
                {
                    try
                    {
                        Clipboard.SetDataObject(_liveUrl);
                    }
                    catch
                    {
                        calabashToastHelper.ShowToast(window, "复制失败，请手动复制");
                        return;
                    }
                }

                calabashToastHelper.ShowToast(window, "复制成功");
            });

        [Obfuscation(Exclude = true)]
        public ICommand LiveCodeCopy =>
            new CalabashCommand(delegate (object x)
            {
                // Same copy sequence as LiveUrlCopy, applied to the stream code.
                if (string.IsNullOrEmpty(_liveCode))
                {
                    return;
                }

                try
                {
                    Clipboard.SetText(_liveCode);
                }
                catch
                {
                    try
                    {
                        Clipboard.SetDataObject(_liveCode);
                    }
                    catch
                    {
                        calabashToastHelper.ShowToast(window, "复制失败，请手动复制");
                        return;
                    }
                }

                calabashToastHelper.ShowToast(window, "复制成功");
            });

        [Obfuscation(Exclude = true)]
        public string LiveCode {
            get => _liveCode;
            // The setter is internal and raises the change notification so bound text updates.
            internal set {
                _liveCode = value;
                TriggerPropertyChanged(nameof(LiveCode));
            }
        }

        [Obfuscation(Exclude = true)]
        public string LiveUrl {
            get => _liveUrl;
            internal set {
                _liveUrl = value;
                TriggerPropertyChanged(nameof(LiveUrl));
            }
        }

        [Obfuscation(Exclude = true)]
        public ImageSource FaceUrl {
            get => _faceUrl;
            set {
                _faceUrl = value;
                TriggerPropertyChanged(nameof(FaceUrl));
            }
        }

        [Obfuscation(Exclude = true)]
        public string NickName {
            get => _nickName;
            set {
                _nickName = value;
                TriggerPropertyChanged(nameof(NickName));
            }
        }

        [Obfuscation(Exclude = true)]
        public string RemainDays {
            get => _remainDays;
            set {
                _remainDays = value;
                TriggerPropertyChanged(nameof(RemainDays));
            }
        }

        [Obfuscation(Exclude = true)]
        public string ExpireTime {
            get => _expireTime;
            set {
                _expireTime = value;
                TriggerPropertyChanged(nameof(ExpireTime));
            }
        }

        [Obfuscation(Exclude = true)]
        public Visibility GuideVisibility {
            get => _guideVisibility;
            set {
                _guideVisibility = value;
                TriggerPropertyChanged(nameof(GuideVisibility));
            }
        }

        [Obfuscation(Exclude = true)]
        public Visibility FinalVisibility {
            get => _finalVisibility;
            set {
                _finalVisibility = value;
                TriggerPropertyChanged(nameof(FinalVisibility));
            }
        }

        [Obfuscation(Exclude = true)]
        public Visibility IsVipValid {
            get => _isVipValid;
            set {
                _isVipValid = value;
                TriggerPropertyChanged(nameof(IsVipValid));
            }
        }

        /// <summary>
        /// Assigned in the constructor from the window manager.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ICommand Charge { get; set; }

        [Obfuscation(Exclude = true)]
        public ICommand OpenConsoleWindow { get; set; }

    }

}
