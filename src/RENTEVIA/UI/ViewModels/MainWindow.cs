/*
 * Drives the main window. It gathers app info and the version into a resource for binding, and it
 * switches between the login browser and the user info panel as login, logout and need-login
 * messages arrive. It shows toasts when the camera is reported inactive or when the aux audio
 * device is disabled at load. OwnerWindow must be set for closing and load handling; closing is
 * cancelled and handed to the exit service. Dispose removes the handlers that the constructor and
 * OwnerWindow added.
 */
using Calabash.Common;
using Calabash.UI;
using Calabash.UI.Common;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages;
using RENTEVIA.Services;
using Microsoft.Win32;
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace RENTEVIA.UI.ViewModels
{
    [Inject(LifetimeType.InstancePerDependency, typeof(IViewModel), "vm.assistant.rentevia.mainwindow")]
    class MainWindow : ViewModel, IWindowViewModel
    {
        private Window window;
        private readonly IExitService exitService;
        private readonly IMoreTool moreTool;
        private readonly IUserInfo userInfo;
        private readonly ICommonWindowManager commonWindowManager;
        private readonly IMessageBus messageBus;
        private readonly IMultiPushPro multiPushPro;
        private readonly IAppInfoConfigure infoConfig;
        private readonly ICalabashToastHelper calabashToastHelper;
        private readonly IAudioController audioController;
        private readonly NetWorkConfigure netWorkConfigure;
        private readonly ICameraHelper cameraHelper;

        /// <summary>
        /// Backs AppInfo. It holds Version, the QQ text and the other app info entries, keyed by
        /// the config property names.
        /// </summary>
        private readonly Resource resource = new Resource();
        /// <summary>
        /// Defaults to Visible, the zero value of Visibility, until a login success hides it.
        /// </summary>
        private Visibility loginBrowserVisibility;
        /// <summary>
        /// Stays hidden until login succeeds.
        /// </summary>
        private Visibility userInfoVisibility = Visibility.Collapsed;

        public MainWindow(IExitService exitService, IMoreTool moreTool, ILoginWeb loginWeb, IVersionProvider versionProvider, IMessageBus messageBus, IMultiPushPro multiPushPro, IAppInfoConfigure appInfoConfigure, ILiveControllerPanel liveControllerPanel, NetWorkConfigure netWorkConfigure, IUserInfo userInfo, ICommonWindowManager commonWindowManager, ICameraHelper cameraHelper, IAudioController audioController, ICalabashToastHelper calabashToastHelper)
        {
            this.exitService = exitService;
            this.moreTool = moreTool;
            this.LoginWeb = loginWeb;
            this.messageBus = messageBus;
            this.multiPushPro = multiPushPro;
            this.netWorkConfigure = netWorkConfigure;
            this.userInfo = userInfo;
            this.commonWindowManager = commonWindowManager;
            this.infoConfig = appInfoConfigure;
            this.calabashToastHelper = calabashToastHelper;
            this.audioController = audioController;
            this.LiveControllerPanel = liveControllerPanel;
            this.cameraHelper = cameraHelper;

            // Subscribes to later readiness before handling configuration that is already loaded,
            // so app info is filled in either order.
            infoConfig.Ready += OnInfoConfigReady;

            if (infoConfig.IsReady)
            {
                InfoConfigReady();
            }

            this.cameraHelper.ActivedChanged += OnCameraActivedChanged;

            // The version is stored once here and is not refreshed later.
            TryAddOrUpdateValue(resource, "Version", versionProvider.CoreFileVersion);

            // Login success hides the login browser and shows user info; NeedLogin and UserLogout
            // hide user info and open the login window.
            this.messageBus.Subscre<UserLoginSuccessBeforeSetCookies>(UserLoginSuccessBeforeSetCookiesHandler, 9999);

            this.messageBus.Subscre<NeedLogin>(ShowLoginBrowser, 9999);

            this.messageBus.Subscre<Calabash.Common.Messages.UserLogout>(OnUserLogout, 9999);
        }

        private void OnCameraActivedChanged(object sender, EventArgs e)
        {
            // The check runs off the calling thread. Only when the camera is not active is a 5000
            // ms toast marshalled to the UI dispatcher.
            Task.Run(() =>
            {
                if (!cameraHelper.Actived)
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var option = new CalabashToastOptions()
                        {
                            Time = 5000
                        };
                        calabashToastHelper.ShowToast(Application.Current.MainWindow, "未检测摄像头,请检查", option);
                    });
            });
        }

        private void OnInfoConfigReady(object sender, EventArgs e)
        {
            InfoConfigReady();
        }

        /// <summary>
        /// Can run more than once, at construction and on each Ready, so entries are overwritten.
        /// QQ is stored as prefixed display text and the others as raw values.
        /// </summary>
        private void InfoConfigReady()
        {
            TryAddOrUpdateValue(resource, "QQ", "点击加入电商直播QQ沟通群：" + infoConfig.QQ);
            TryAddOrUpdateValue(resource, nameof(infoConfig.AboutUsUrl), infoConfig.AboutUsUrl);
            TryAddOrUpdateValue(resource, nameof(infoConfig.DouyinDownloadUrl), infoConfig.DouyinDownloadUrl);
            TryAddOrUpdateValue(resource, nameof(infoConfig.HelpUrl), infoConfig.HelpUrl);
            TryAddOrUpdateValue(resource, nameof(infoConfig.QQLink), infoConfig.QQLink);
            TryAddOrUpdateValue(resource, nameof(infoConfig.TaobaoLiveDownloadUrl), infoConfig.TaobaoLiveDownloadUrl);

            // window is null before OwnerWindow is set, so no change notification is raised then.
            window?.Dispatcher?.Invoke(() => { TriggerPropertyChanged("AppInfo"); });
        }

        /// <summary>
        /// Checks the key first, so a repeated call replaces the value instead of adding a second
        /// entry.
        /// </summary>
        private void TryAddOrUpdateValue(Resource resource, string key, object value)
        {
            if (resource.ContainsKey(key))
            {
                resource[key] = value;
            }
            else
                resource.Add(key, value);
        }

        private void UserLoginSuccessBeforeSetCookiesHandler(UserLoginSuccessBeforeSetCookies obj)
        {
            // The visibility changes are marshalled to the application dispatcher.
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.LoginBrowserVisibility = Visibility.Collapsed;
                this.UserInfoVisibility = Visibility.Visible;
            });
        }

        /// <summary>
        /// Unlike OnUserLogout, this sets visibility on the calling thread.
        /// </summary>
        private void ShowLoginBrowser(NeedLogin e)
        {
            this.UserInfoVisibility = Visibility.Collapsed;
            // ShowLoginWindow returns a command, which is executed at once with a null parameter.
            this.commonWindowManager.ShowLoginWindow().Execute(null);
        }

        private void OnUserLogout(Calabash.Common.Messages.UserLogout e)
        {
            Application.Current.Dispatcher.Invoke(()=>
            {
                this.UserInfoVisibility = Visibility.Collapsed;
                this.commonWindowManager.ShowLoginWindow().Execute(null);
            });
        }

        /// <summary>
        /// This handler always cancels the close and leaves what follows to the exit service.
        /// </summary>
        protected void OnWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            exitService.Exit(sender);
            e.Cancel = true;
        }

        [Obfuscation(Exclude =true)]
        public IMoreTool MoreTool => moreTool;

        [Obfuscation(Exclude = true)]
        public Visibility LoginBrowserVisibility { get => loginBrowserVisibility; internal set { loginBrowserVisibility = value; TriggerPropertyChanged(nameof(LoginBrowserVisibility)); } }

        [Obfuscation(Exclude = true)]
        public IMultiPushPro MultiPushPro => multiPushPro;

        [Obfuscation(Exclude = true)]
        public IUserInfo UserInfo => userInfo;

        [Obfuscation(Exclude = true)]
        public Visibility UserInfoVisibility { get => userInfoVisibility; internal set { userInfoVisibility = value; TriggerPropertyChanged(nameof(UserInfoVisibility)); } }

        [Obfuscation(Exclude = true)]
        public ILoginWeb LoginWeb { get; set; }

        [Obfuscation(Exclude = true)]
        public IResource AppInfo => resource;

        [Obfuscation(Exclude = true)]
        public ILiveControllerPanel LiveControllerPanel { get; }

        /// <summary>
        /// Set-only. Each assignment hooks Closing and Loaded on the new window, and Dispose
        /// unhooks the window held at that time.
        /// </summary>
        public Window OwnerWindow
        {
            set
            {
                this.window = value;
                window.Closing += OnWindowClosing;

                window.Loaded += OnLoad;

            }

        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            // Disabled waits for OBS initialization, so it is read on the thread pool. A disabled
            // aux device shows a 5000 ms toast on the UI thread.
            Task.Run(() =>
            {
                if (this.audioController.AuxAudioDevice.Disabled)
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var option = new CalabashToastOptions()
                        {
                            Time = 5000
                        };
                        calabashToastHelper.ShowToast(Application.Current.MainWindow, "未检测到音频设备,请检查", option);
                    });
            });
        }

        /// <summary>
        /// Unhooks the window, the camera, the app info and the message bus handlers.
        /// </summary>
        protected override void Dispose()
        {
            // window is null when OwnerWindow was never set.
            if (window != null)
            {
                window.Closing -= OnWindowClosing;
                window.Loaded -= OnLoad;
            }
            cameraHelper.ActivedChanged -= OnCameraActivedChanged;
            infoConfig.Ready -= OnInfoConfigReady;
            messageBus.Desubscre<UserLoginSuccessBeforeSetCookies>(UserLoginSuccessBeforeSetCookiesHandler);
            messageBus.Desubscre<NeedLogin>(ShowLoginBrowser);
            messageBus.Desubscre<Calabash.Common.Messages.UserLogout>(OnUserLogout);
        }
    }
}
