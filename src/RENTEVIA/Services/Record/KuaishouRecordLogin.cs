using Calabash.Common;
using Calabash.UI;
using LiveTool.Interface;
using Newtonsoft.Json.Linq;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages;
using RENTEVIA.Common;
using System;
using System.Windows;

namespace RENTEVIA.Services.Record
{
    /// <summary>
    /// The Kuaishou sign-in the room pages need: the login window's browser keeps the cookies,
    /// and the passport's answer tells whether the sign-in succeeded.
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    class KuaishouRecordLogin : IRecordLogin
    {
        private readonly ILiveModule module;
        private readonly IMessageBus messageBus;

        public KuaishouRecordLogin(ILiveModule module, IMessageBus messageBus, IRecordCefRequestHandler requestHandler, IRecordCefLoadHandler loadHandler, IRecordCefResourceRequestHandler resourceRequestHandler)
        {
            this.module = module;
            this.messageBus = messageBus;
            RequestHandler = requestHandler;
            RequestHandler.RecordAuth = this;
            LoadHandler = loadHandler;
            LoadHandler.RecordAuth = this;
            ResourceRequestHandler = resourceRequestHandler;
            ResourceRequestHandler.RecordAuth = this;
        }

        public string Url => "https://live.kuaishou.com/";

        public bool IsLogin { get; private set; }

        public IRecordPlatform Platform { get; set; }

        public IRecordCefRequestHandler RequestHandler { get; }

        public IRecordCefLoadHandler LoadHandler { get; }

        public IRecordCefResourceRequestHandler ResourceRequestHandler { get; }

        public bool FilterUrl(string requestUrl)
        {
            return requestUrl != null && requestUrl.Contains("id.kuaishou.com/pass/kuaishou/login/");
        }

        /// <summary>
        /// The passport answers result 1 and the user id once signed in.
        /// </summary>
        public bool Completed(string content, string requestUrl)
        {
            try
            {
                var json = JObject.Parse(content);
                if ((int?)json["result"] != 1 || json["userId"] == null)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            IsLogin = true;
            messageBus.Publish(new RecordLoginMessage { Platform = Platform, IsLogin = true, Message = $"{Platform?.Name}已登录" });
            return true;
        }

        public void OpenWindow(Window owner)
        {
            var window = UIHelper.CreateWindow(module, "record/KuaishouLogin.xaml", ViewModelKeys.KuaishouRecordLogin);
            window.Owner = owner;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowDialog();
        }
    }
}
