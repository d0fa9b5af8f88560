using Calabash.Common;
using Calabash.UI.Common;
using LiveTool.UI.ViewModels;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages;
using RENTEVIA.Common;
using System.Reflection;
using Xilium.CefGlue;

namespace RENTEVIA.UI.ViewModels
{
    /// <summary>
    /// 快手登录窗口 for recording: the browser runs the login's handlers and the window closes once
    /// the login reports success.
    /// </summary>
    [Inject(LifetimeType.InstancePerDependency, typeof(IViewModel), ViewModelKeys.KuaishouRecordLogin)]
    class KuaishouRecordLoginWindow : WebBrowserWindow
    {
        private readonly IRecordLogin login;
        private readonly IMessageBus messageBus;

        public KuaishouRecordLoginWindow(IRecordLogin login, IMessageBus messageBus)
        {
            this.login = login;
            this.messageBus = messageBus;
            messageBus.Subscre<RecordLoginMessage>(OnLogin, 9999);
        }

        [Obfuscation(Exclude = true)]
        public string Url => login.Url;

        protected override CefRequestHandler GetRequestHandler() => login.RequestHandler as CefRequestHandler;

        protected override CefLoadHandler GetLoadHandler() => login.LoadHandler as CefLoadHandler;

        private void OnLogin(RecordLoginMessage message)
        {
            if (message.IsLogin)
            {
                window?.Dispatcher.BeginInvoke(new System.Action(() => window.Close()));
            }
        }

        protected override void Dispose()
        {
            messageBus.Desubscre<RecordLoginMessage>(OnLogin);
        }
    }
}
