/*
 * Turns tool-box command ids into actions, mostly opening windows built by UIHelper.CreateWindow
 * from the live module with a XAML path and a view-model key. Most actions first check a function
 * key with IAuthority. OBS instead checks the login flag, which a UserLoginSuccess subscription
 * sets. When the check fails, an unauthorized-tip dialog is shown instead. The danmu managers and
 * the live record manager are cached in fields, so a repeated command restores the existing window
 * rather than opening a second one. The other tools open a new modal dialog on each call. Most
 * handlers catch their exceptions: some show the message as a toast, while others end without
 * visible effect.
 */
using Autofac.Features.Indexed;
using Calabash.Common;
using Calabash.UI;
using Calabash.UI.Common;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.AuthorityModel;
using RENTEVIA.Abstract.Messages;
using LiveTool.Interface;
using LiveTool.Interface.Configure;
using Microsoft.Extensions.Configuration;
using System;
using System.ComponentModel;
using System.Net.Http;
using System.Windows;

namespace RENTEVIA.Services
{
    [Inject(LifetimeType.Singleton)]
    class ToolBoxCommandService : IToolBoxCommandService
    {
        /// <summary>
        /// Holds the ILiveModule passed to the constructor; every window this class opens is
        /// created through UIHelper.CreateWindow with it.
        /// </summary>
        private readonly ICalabashModule module;
        private readonly IOBSHelper obs;
        private readonly ICalabashToastHelper calabashToastHelper;
        /// <summary>
        /// Used only by OpenHdTaobao, whose boolean result decides whether the success toast
        /// appears.
        /// </summary>
        private readonly ITaobaoHdClientService taobaoHdClientService;
        private readonly IAuthority authority;
        private readonly IMessageBus messageBus;
        /// <summary>
        /// Set to true by the UserLoginSuccess subscription and never set back to false in this
        /// class. Only ShowOBS reads it, so OBS stays blocked until a login event has arrived after
        /// this singleton was built.
        /// </summary>
        bool isUserLogin = false;//用户是否已登录

        /// <summary>
        /// Each cached window field starts as null and is filled by its opener. A non-null value
        /// lets the opener restore a live window instead of creating another one.
        /// </summary>
        private Window win_DanmuPlatformSelect;//弹幕平台选择窗口
        private Window Win_TbDanmuManager;//弹幕管理器，Taobao

        private Window Win_DyDanmuManager;//弹幕管理器，Douyin

        private Window Win_KuaishouDanmuManager;//弹幕管理器，Kuaishou
        private Window Win_PddDanmuManager;//弹幕管理器，Pdd
        private Window Win_JdDanmuManager;//弹幕管理器，Jd

        /// <summary>
        /// Unlike the danmu fields, this field is never discarded for being hidden, because its
        /// Closing handler only hides the window. Only the catch in OnLiveRecord resets it to null.
        /// </summary>
        private Window Win_LiveRecordManager;//直播录制

        /// <summary>
        /// The live module is stored as the ICalabashModule that UIHelper.CreateWindow takes. The
        /// login subscription is made here, so it is in place before any command runs.
        /// </summary>
        public ToolBoxCommandService(ILiveModule liveModule, IOBSHelper obs, ICalabashToastHelper calabashToastHelper, ITaobaoHdClientService taobaoHdClientService, IAuthority authority, IMessageBus messageBus)
        {
            this.module = liveModule;
            this.obs = obs;
            this.calabashToastHelper = calabashToastHelper;
            this.taobaoHdClientService = taobaoHdClientService;
            this.authority = authority;
            this.messageBus = messageBus;
            // The handler ignores the event's contents and only records that a login happened;
            // 9999 is passed to Subscre as given.
            this.messageBus.Subscre<UserLoginSuccess>(e =>
            {
                this.isUserLogin = true;
            }, 9999);
        }

        #region 打开相应模块操作
        /// <summary>
        /// Matches the id exactly and case-sensitively. An unknown id, or null, reaches the default
        /// branch and does nothing. Exceptions from the handlers that have no try block, ShowOBS,
        /// ShowLiveRoomBeauty and ShowVideodownload, pass through to the caller.
        /// </summary>
        public void ExecuteCommand(string sourceId)
        {
            switch (sourceId)
            {
                case "LiveCode": // 星云推流码
                    OpenStreamCodePlatformSelector();
                    break;
                case "Danmu": //直播弹幕
                    OpenDanmuPlatformSelect();
                    break;
                case "OpenDyDanmuManager": // 抖音直播弹幕
                    OpenDyDanmuManager();
                    break;
                case "OpenTbDanmuManager": // 淘宝直播弹幕
                    OpenTbDanmuManager();
                    break;
                case "OpenKuaishouDanmuManager": // 快手直播弹幕
                    OpenKuaishouDanmuManager();
                    break;
                case "OpenPddDanmuManager": // 拼多多直播弹幕
                    OpenPddDanmuManager();
                    break;
                case "OpenJdDanmuManager": // 京东直播弹幕
                    OpenJdDanmuManager();
                    break;
                case "OpenObs":         // obs
                    ShowOBS();
                    break;
                case "LiveRoomBeauty":  // 直播间美化
                    ShowLiveRoomBeauty();
                    break;
                case "Videodownload":   // 录播下载
                    ShowVideodownload();
                    break;
                case "LiveRecord":      // 直播录制
                    OnLiveRecord();
                    break;
                case "HdTaobao":       // 淘宝开播工具
                    OpenHdTaobao();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Paid check first; the record manager is created once and afterwards only hidden and
        /// restored, recreated only when it failed to open.
        /// </summary>
        private void OnLiveRecord()
        {
            try
            {
                // Gated by the DouyinRecord key; a user without it gets the tip dialog and the
                // record manager is never created.
                if (!authority.GetFunctionAuthorityByKey(AuthorityKeys.DouyinRecord))
                {
                    // The tip window is built fresh each time and shown with ShowDialog, so this
                    // call blocks until the user closes it, then returns without opening the
                    // feature.
                    var window = UIHelper.CreateWindow(module, "charge/UnauthorizedTipWindow.xaml", "vm.assistant.rentevia.unauthorizedTip");
                    var vm = window.DataContext;
                    (vm as IUnauthorizedTip).Title = "通知";
                    (vm as IUnauthorizedTip).AuthVersion = "VIP";
                    window.Owner = Application.Current?.MainWindow;
                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    window.ShowDialog();
                    return;
                }

                // A cached window is only restored, never rebuilt. ShowInTaskbar being false is
                // the mark the Closing handler leaves on a hidden window. A window that is merely
                // minimized only has its state set back to Normal.
                if (Win_LiveRecordManager != null)
                {
                    if (Win_LiveRecordManager.WindowState == WindowState.Minimized)
                    {
                        Win_LiveRecordManager.WindowState = WindowState.Normal;
                    }
                    if (!Win_LiveRecordManager.ShowInTaskbar)
                    {
                        Win_LiveRecordManager.ShowInTaskbar = true;
                        Win_LiveRecordManager.Visibility = Visibility.Visible;
                    }
                    return;
                }
                // Reached only on the first successful call, or after the catch cleared the field.
                Win_LiveRecordManager = UIHelper.CreateWindow(module, "record/RecordManager.xaml", "vm.assistant.rentevia.recordmanager");
                // Closing is cancelled so the window object and its view model survive; this keeps
                // the same instance alive, which is why the cached field is kept once it is shown.
                Win_LiveRecordManager.Closing += new CancelEventHandler((_, e) =>
                {
                    e.Cancel = true;
                    // Minimizing, hiding and removing the window from the taskbar together produce
                    // exactly the state that the restore branch above checks for and undoes.
                    Win_LiveRecordManager.WindowState = WindowState.Minimized;
                    Win_LiveRecordManager.Visibility = Visibility.Hidden;
                    Win_LiveRecordManager.ShowInTaskbar = false;
                });
                // Unlike the unauthorized tip, this uses MainWindow without a null check; if it is
                // null the catch below drops the window and shows the error.
                Win_LiveRecordManager.Owner = Application.Current.MainWindow;

                (Win_LiveRecordManager.DataContext as IRecordInit)?.Initialization();
                // Show is non-modal, so the command returns at once and the record manager stays
                // open alongside the main window.
                Win_LiveRecordManager.Show();
            }
            catch (Exception ex)
            {
                // A window that was never shown is not kept, so the next call builds it again.
                Win_LiveRecordManager = null;
                // The exception text goes straight to the user as a toast on the main window.
                calabashToastHelper.ShowToast(Application.Current?.MainWindow, ex.Message, null);
            }
        }

        /// <summary>
        /// OBS直播
        /// </summary>
        private void ShowOBS()
        {
            // This tool is gated on the login flag rather than on an authority key. Before any
            // UserLoginSuccess event, every call shows the tip.
            if (!isUserLogin)
            {
                // Same tip window as the paid checks, but the required version reads as a
                // logged-in user and the charge button is collapsed.
                var window = UIHelper.CreateWindow(module, "charge/UnauthorizedTipWindow.xaml", "vm.assistant.rentevia.unauthorizedTip");
                var vm = window.DataContext;
                (vm as IUnauthorizedTip).Title = "通知";
                (vm as IUnauthorizedTip).AuthVersion = "登录用户";
                (vm as IUnauthorizedTip).ChargeButtonVisibility = Visibility.Collapsed;
                window.Owner = Application.Current?.MainWindow;
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                window.ShowDialog();
                return;
            }
            // Logged-in users reach the OBS helper directly, and whatever ShowUI does is left to
            // it.
            obs.ShowUI();
        }
        /// <summary>
        /// 直播间美化
        /// </summary>
        private void ShowLiveRoomBeauty()
        {
            // No permission check and no try block. A new modal window is built on every call, and
            // any exception reaches ExecuteCommand's caller.
            var window = UIHelper.CreateWindow(module, "tools/liveroombeauty.xaml", "vm.assistant.rentevia.liveroomimprovement");
            window.Owner = Application.Current.MainWindow;
            window.ShowDialog();
        }
        /// <summary>
        /// 录播下载
        /// </summary>
        private void ShowVideodownload()
        {
            // Gated by the TaobaoReplay key, with 淘宝版 named as the required version in the tip.
            if (!authority.GetFunctionAuthorityByKey(AuthorityKeys.TaobaoReplay))
            {
                var window = UIHelper.CreateWindow(module, "charge/UnauthorizedTipWindow.xaml", "vm.assistant.rentevia.unauthorizedTip");
                var vm = window.DataContext;
                (vm as IUnauthorizedTip).Title = "通知";
                (vm as IUnauthorizedTip).AuthVersion = "淘宝版";
                window.Owner = Application.Current?.MainWindow;
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                window.ShowDialog();
                return;
            }

            // Not cached: each call builds a new download window and blocks in ShowDialog until it
            // closes.
            var window_download = UIHelper.CreateWindow(module, "videodownload/taobaoVideoDownload.xaml", "vm.assistant.rentevia.taobaovideodownload");
            window_download.Owner = Application.Current.MainWindow;
            window_download.ShowDialog();
        }
        /// <summary>
        /// 星云推流码
        /// </summary>
        private void OpenStreamCodePlatformSelector()
        {
            try
            {
                // Open to every user. Any exception while building or showing the selector is
                // caught and ignored, so a failure leaves no visible trace.
                var window = UIHelper.CreateWindow(module, "streamcode/streamcodePlatformSelector.xaml", "vm.assistant.rentevia.streamCodePlatformSelector");
                window.Owner = Application.Current.MainWindow;
                window.ShowDialog();
            }
            catch
            {

            }
        }
        /// <summary>
        /// 打开弹幕管理器平台选择窗口
        /// </summary>
        private void OpenDanmuPlatformSelect()
        {
            // No permission check here; the chosen platform is presumably handled by the
            // selector's own view model, and this method only guards against a second selector
            // window.
            try
            {
                //防止打开多个窗口
                if (win_DanmuPlatformSelect != null)
                {
                    // A minimized selector is set back to Normal before the visibility check
                    // decides whether to reuse it.
                    if (win_DanmuPlatformSelect.WindowState == WindowState.Minimized)
                    {
                        win_DanmuPlatformSelect.WindowState = WindowState.Normal;
                    }
                    // 表示已经显示窗口了
                    if (win_DanmuPlatformSelect.IsVisible)
                    {
                        // A visible selector is left as it is; no new window is created.
                        return;
                    }
                    else
                    {
                        // A closed WPF window cannot be shown again, so a hidden or closed one is
                        // dropped and rebuilt below.
                        win_DanmuPlatformSelect = null;
                    }
                }
                // ShowDialog below blocks this call until the window closes. After that IsVisible
                // is false, so the next call discards the reference and builds a new selector.
                win_DanmuPlatformSelect = UIHelper.CreateWindow(module, "danmu/DanmuPlatformSelectWindow.xaml", "vm.assistant.rentevia.danmuplatformselectWindow");
                win_DanmuPlatformSelect.Owner = Application.Current.MainWindow;
                win_DanmuPlatformSelect.ShowDialog();
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// 打开弹幕管理器窗口 抖音直播
        /// </summary>
        private void OpenDyDanmuManager()
        {
            // The permission check, the single-instance check and the creation all sit in one try,
            // and any exception ends the call silently. If Owner or Show throws, the field keeps
            // an unshown window, which the next call sees as not visible and replaces.
            try
            {
                //判断权限
                if (!authority.GetFunctionAuthorityByKey(AuthorityKeys.DouyinDanmu))
                {
                    // Shown when the DouyinDanmu key is missing; the tip names VIP as the required
                    // version.
                    var window = UIHelper.CreateWindow(module, "charge/UnauthorizedTipWindow.xaml", "vm.assistant.rentevia.unauthorizedTip");
                    var vm = window.DataContext;
                    (vm as IUnauthorizedTip).Title = "通知";
                    (vm as IUnauthorizedTip).AuthVersion = "VIP";
                    window.Owner = Application.Current?.MainWindow;
                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    window.ShowDialog();
                    return;
                }
                //防止打开多个窗口
                if (Win_DyDanmuManager != null)
                {
                    // A minimized manager is set back to Normal first, so a window that is still
                    // open is also brought back out of the taskbar.
                    if (Win_DyDanmuManager.WindowState == WindowState.Minimized)
                    {
                        Win_DyDanmuManager.WindowState = WindowState.Normal;
                    }
                    // 表示已经显示窗口了
                    if (Win_DyDanmuManager.IsVisible)
                    {
                        // An open manager is reused as it is; there is no Activate call, so the
                        // window does not come to the front if other windows cover it.
                        return;
                    }
                    else
                    {
                        // The reference is dropped only when the window is not visible, for
                        // example after the user closed it, because a closed WPF window cannot be
                        // shown again.
                        Win_DyDanmuManager = null;
                    }
                }

                // The new window is shown non-modally and kept in the field, so later calls find
                // it and restore it instead of opening a duplicate.
                Win_DyDanmuManager = UIHelper.CreateWindow(module, "danmu/douyinDanmuManager.xaml", "vm.assistant.rentevia.douyindanmu");
                Win_DyDanmuManager.Owner = Application.Current.MainWindow;
                Win_DyDanmuManager.Show();
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// 打开弹幕管理器窗口 淘宝直播
        /// </summary>
        private void OpenTbDanmuManager()
        {
            // Same flow as OpenDyDanmuManager, gated by the TaobaoDanmu key with VIP named in the
            // tip, and cached in Win_TbDanmuManager.
            try
            {
                //判断权限
                if (!authority.GetFunctionAuthorityByKey(AuthorityKeys.TaobaoDanmu))
                {
                    var window = UIHelper.CreateWindow(module, "charge/UnauthorizedTipWindow.xaml", "vm.assistant.rentevia.unauthorizedTip");
                    var vm = window.DataContext;
                    (vm as IUnauthorizedTip).Title = "通知";
                    (vm as IUnauthorizedTip).AuthVersion = "VIP";
                    window.Owner = Application.Current?.MainWindow;
                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    window.ShowDialog();
                    return;
                }
                //防止打开多个窗口
                if (Win_TbDanmuManager != null)
                {
                    if (Win_TbDanmuManager.WindowState == WindowState.Minimized)
                    {
                        Win_TbDanmuManager.WindowState = WindowState.Normal;
                    }
                    // 表示已经显示窗口了
                    if (Win_TbDanmuManager.IsVisible)
                    {
                        return;
                    }
                    else
                    {
                        Win_TbDanmuManager = null;
                    }
                }

                // Creates the Taobao manager from its own XAML and view-model key, shown
                // non-modally like the other danmu managers.
                Win_TbDanmuManager = UIHelper.CreateWindow(module, "danmu/taobaoDanmuManager.xaml", "vm.assistant.rentevia.taobabodanmu");
                Win_TbDanmuManager.Owner = Application.Current.MainWindow;
                Win_TbDanmuManager.Show();
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// 打开弹幕管理器窗口 快手直播
        /// </summary>
        private void OpenKuaishouDanmuManager()
        {
            // Same flow as OpenDyDanmuManager, gated by the KuaishouDanmu key with VIP named in
            // the tip, and cached in Win_KuaishouDanmuManager.
            try
            {
                //判断权限
                if (!authority.GetFunctionAuthorityByKey(AuthorityKeys.KuaishouDanmu))
                {
                    var window = UIHelper.CreateWindow(module, "charge/UnauthorizedTipWindow.xaml", "vm.assistant.rentevia.unauthorizedTip");
                    var vm = window.DataContext;
                    (vm as IUnauthorizedTip).Title = "通知";
                    (vm as IUnauthorizedTip).AuthVersion = "VIP";
                    window.Owner = Application.Current?.MainWindow;
                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    window.ShowDialog();
                    return;
                }
                //防止打开多个窗口
                if (Win_KuaishouDanmuManager != null)
                {
                    if (Win_KuaishouDanmuManager.WindowState == WindowState.Minimized)
                    {
                        Win_KuaishouDanmuManager.WindowState = WindowState.Normal;
                    }
                    // 表示已经显示窗口了
                    if (Win_KuaishouDanmuManager.IsVisible)
                    {
                        return;
                    }
                    else
                    {
                        Win_KuaishouDanmuManager = null;
                    }
                }

                // The Kuaishou manager stays open alongside the main window; a repeated command
                // finds it in the field while it is visible.
                Win_KuaishouDanmuManager = UIHelper.CreateWindow(module, "danmu/KuaishouDanmuManager.xaml", "vm.assistant.rentevia.kuaishoudanmu");
                Win_KuaishouDanmuManager.Owner = Application.Current.MainWindow;
                Win_KuaishouDanmuManager.Show();
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// 打开弹幕管理器窗口 拼多多直播
        /// </summary>
        private void OpenPddDanmuManager()
        {
            // Same flow as OpenDyDanmuManager, but gated by the PingduoduoDanmu key, and the tip
            // names 专业版 rather than VIP as the required version.
            try
            {
                //判断权限
                if (!authority.GetFunctionAuthorityByKey(AuthorityKeys.PingduoduoDanmu))
                {
                    var window = UIHelper.CreateWindow(module, "charge/UnauthorizedTipWindow.xaml", "vm.assistant.rentevia.unauthorizedTip");
                    var vm = window.DataContext;
                    (vm as IUnauthorizedTip).Title = "通知";
                    (vm as IUnauthorizedTip).AuthVersion = "专业版";
                    window.Owner = Application.Current?.MainWindow;
                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    window.ShowDialog();
                    return;
                }
                //防止打开多个窗口
                if (Win_PddDanmuManager != null)
                {
                    if (Win_PddDanmuManager.WindowState == WindowState.Minimized)
                    {
                        Win_PddDanmuManager.WindowState = WindowState.Normal;
                    }
                    // 表示已经显示窗口了
                    if (Win_PddDanmuManager.IsVisible)
                    {
                        return;
                    }
                    else
                    {
                        Win_PddDanmuManager = null;
                    }
                }

                // Kept in Win_PddDanmuManager until the window is no longer visible and a later
                // call replaces it.
                Win_PddDanmuManager = UIHelper.CreateWindow(module, "danmu/pinduoduoDanmuManager.xaml", "vm.assistant.rentevia.pindduoduoddanmu");
                Win_PddDanmuManager.Owner = Application.Current.MainWindow;
                Win_PddDanmuManager.Show();
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// 打开弹幕管理器窗口 京东直播
        /// </summary>
        private void OpenJdDanmuManager()
        {
            // Same flow as OpenPddDanmuManager, gated by the JingdongDanmu key, with 专业版 named in
            // the tip.
            try
            {
                //判断权限
                if (!authority.GetFunctionAuthorityByKey(AuthorityKeys.JingdongDanmu))
                {
                    var window = UIHelper.CreateWindow(module, "charge/UnauthorizedTipWindow.xaml", "vm.assistant.rentevia.unauthorizedTip");
                    var vm = window.DataContext;
                    (vm as IUnauthorizedTip).Title = "通知";
                    (vm as IUnauthorizedTip).AuthVersion = "专业版";
                    window.Owner = Application.Current?.MainWindow;
                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    window.ShowDialog();
                    return;
                }
                //防止打开多个窗口
                if (Win_JdDanmuManager != null)
                {
                    if (Win_JdDanmuManager.WindowState == WindowState.Minimized)
                    {
                        Win_JdDanmuManager.WindowState = WindowState.Normal;
                    }
                    // 表示已经显示窗口了
                    if (Win_JdDanmuManager.IsVisible)
                    {
                        return;
                    }
                    else
                    {
                        Win_JdDanmuManager = null;
                    }
                }

                // Kept in Win_JdDanmuManager; the visibility check above decides on each call
                // whether to reuse it or rebuild it.
                Win_JdDanmuManager = UIHelper.CreateWindow(module, "danmu/jingdongDanmuManager.xaml", "vm.assistant.rentevia.jingdongdanmu");
                Win_JdDanmuManager.Owner = Application.Current.MainWindow;
                Win_JdDanmuManager.Show();
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// 淘宝开播工具
        /// </summary>
        private void OpenHdTaobao()
        {
            // Gated by the TaobaoHdClient key, with 淘宝版 named in the tip. The launch itself is
            // delegated to ITaobaoHdClientService.
            try
            {
                if (!authority.GetFunctionAuthorityByKey(AuthorityKeys.TaobaoHdClient))
                {
                    var window = UIHelper.CreateWindow(module, "charge/UnauthorizedTipWindow.xaml", "vm.assistant.rentevia.unauthorizedTip");
                    var vm = window.DataContext;
                    (vm as IUnauthorizedTip).Title = "通知";
                    (vm as IUnauthorizedTip).AuthVersion = "淘宝版";
                    window.Owner = Application.Current?.MainWindow;
                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    window.ShowDialog();
                    return;
                }

                // The toast appears only when OpenHdClient returns true. A false result ends the
                // command with no message from this method.
                if (taobaoHdClientService.OpenHdClient())
                {
                    calabashToastHelper.ShowToast(Application.Current.MainWindow, "即将为您打开淘宝开播工具并解锁1080P清晰度", null);
                }
            }
            catch (Exception ex)
            {
                // Any failure, from the permission check, the tip window or the launch, is
                // reported by showing its message as a toast.
                calabashToastHelper.ShowToast(Application.Current?.MainWindow, ex.Message, null);
            }
        }
        #endregion
    }
}
