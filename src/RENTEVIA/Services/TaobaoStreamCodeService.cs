/*
 * Exposes the Taobao stream-code handlers injected through the constructor and opens the Taobao
 * stream-code window. Every getter returns its constructor argument unchanged. Access to the
 * window is decided on each call by asking the authority for the TaobaoStreamCode function right.
 */
using System.Windows;
using Calabash.Common;
using Calabash.UI;
using Calabash.UI.Common;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.AuthorityModel;
using LiveTool.Interface;

namespace RENTEVIA.Services
{
    [Inject(LifetimeType.Singleton)]
    internal class TaobaoStreamCodeService : ITaobaoStreamCodeService
    {
        private readonly IAuthority authority;
        private readonly ILiveModule liveModule;
        private readonly ITaobaoStreamCodeDialogHandler dialogHandler;
        private readonly ITaobaoStreamCodeDisplayHandler displayHandler;
        private readonly ITaobaoStreamCodeRequestHandler requestHandler;
        private readonly ITaobaoStreamCodeLoadHandler loadHandler;
        private readonly ITaobaoStreamCodeLiveRoomInfoRequestHandler liveRoomRequestHandler;

        public TaobaoStreamCodeService(IAuthority authority, ILiveModule liveModule, ITaobaoStreamCodeDialogHandler dialogHandler, ITaobaoStreamCodeDisplayHandler displayHandler, ITaobaoStreamCodeRequestHandler requestHandler, ITaobaoStreamCodeLoadHandler loadHandler, ITaobaoStreamCodeLiveRoomInfoRequestHandler liveRoomRequestHandler)
        {
            this.authority = authority;
            this.liveModule = liveModule;
            this.dialogHandler = dialogHandler;
            this.displayHandler = displayHandler;
            this.requestHandler = requestHandler;
            this.loadHandler = loadHandler;
            this.liveRoomRequestHandler = liveRoomRequestHandler;
        }

        public MultiPushPlatForm PlatForm => MultiPushPlatForm.TaoBao;
        public IDialogHandler GetDialogHandler()
        {
            return dialogHandler;
        }

        public IDisplayHandler GetDisplayHandler()
        {
            return displayHandler;
        }

        /// <summary>
        /// Returns the live-room info handler as a plain IRequestHandler; it is a separate object
        /// from the stream-code handler returned by GetRequestHandler.
        /// </summary>
        public IRequestHandler GetLiveRoomRequestHandler()
        {
            return liveRoomRequestHandler;
        }

        public ILoadHandler GetLoadHandler()
        {
            return loadHandler;
        }

        public IRequestHandler GetRequestHandler()
        {
            return requestHandler;
        }

        /// <summary>
        /// The function right is queried on each call, not cached. Without it, a modal tip naming
        /// the required version is shown and the method returns. With it, AutoClose is copied when
        /// the data context is an ITaobaoStreamCode, and the owner falls back to the main window.
        /// Only IsModal set to true gives a modal dialog.
        /// </summary>
        public void OpenStreamCodeWindow(WindowStartConfig windowStartConfig)
        {
            try
            {
                if (!this.authority.GetFunctionAuthorityByKey(AuthorityKeys.TaobaoStreamCode))
                {
                    var tipWindow = UIHelper.CreateWindow(this.liveModule, "charge/UnauthorizedTipWindow.xaml", "vm.assistant.rentevia.unauthorizedTip");
                    var unauthorizedTipContext = tipWindow.DataContext;
                    (unauthorizedTipContext as IUnauthorizedTip).Title = "通知";
                    (unauthorizedTipContext as IUnauthorizedTip).AuthVersion = "淘宝版";
                    tipWindow.Owner = Application.Current?.MainWindow;
                    tipWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

                    tipWindow.ShowDialog();
                    return;
                }

                var win = UIHelper.CreateWindow(this.liveModule, "streamcode/taobaoStreamCode.xaml", "vm.assistant.rentevia.taobaoStreamCode");

                var viewModel = win.DataContext as ITaobaoStreamCode;
                if (viewModel != null)
                {
                    viewModel.IsCompletedSuccessClose = windowStartConfig?.AutoClose ?? false;
                }

                win.Owner = windowStartConfig?.OwnerWindow ?? Application.Current.MainWindow;
                win.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                if (windowStartConfig?.IsModal == true)
                {
                    win.ShowDialog();
                }
                else
                {
                    win.Show();
                }
            }
            catch { }
        }
    }
}
