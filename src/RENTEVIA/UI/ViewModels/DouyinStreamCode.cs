using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Calabash.Common;
using Calabash.UI;
using Calabash.UI.Common;
using LiveTool.UI.ViewModels;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.NetworkDTO;
using RENTEVIA.Services;
using Xilium.CefGlue;

namespace RENTEVIA.UI.ViewModels
{
    /// <summary>
    /// Douyin stream code: the user signs in to Douyin in the browser; with the sign-in cookies a
    /// Douyin session creates the room (title, category, delay), which the service keeps and the
    /// room being edited receives as <see cref="DouyinRoomInfo"/>.
    /// </summary>
    [Inject(LifetimeType.InstancePerDependency, typeof(IViewModel), "vm.assistant.rentevia.douyinStreamCode")]
    class DouyinStreamCode : WebBrowserWindow, IDouyinStreamCode
    {
        private readonly IDouyinStreamCodeService douyinStreamCodeService;
        private readonly IMessageBus messageBus;
        private readonly IReportService reportService;
        private readonly DouyinRoomParameter roomParameter = new DouyinRoomParameter();
        private DouyinRoomInfo roomInfo = new DouyinRoomInfo();
        private string message;

        public DouyinStreamCode(IDouyinStreamCodeService douyinStreamCodeService, IMessageBus messageBus, IReportService reportService)
        {
            this.douyinStreamCodeService = douyinStreamCodeService;
            this.messageBus = messageBus;
            this.reportService = reportService;
            RoomTitle = roomParameter.Title;
        }

        [Obfuscation(Exclude = true)]
        public string Url { get; set; } = "https://www.douyin.com/";

        public bool IsCompletedSuccessClose { get; set; }

        [Obfuscation(Exclude = true)]
        public string RoomTitle { get; set; }

        [Obfuscation(Exclude = true)]
        public int Delay { get; set; }

        [Obfuscation(Exclude = true)]
        public string LiveUrl { get; set; }

        [Obfuscation(Exclude = true)]
        public string LiveCode { get; set; }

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

        /// <summary>
        /// Editing an existing room: its cookies, user and categories are kept.
        /// </summary>
        public void EditStreamCode(DouyinRoomInfo douyinRoomInfo)
        {
            roomInfo = douyinRoomInfo;
            RoomTitle = douyinRoomInfo.RoomTitle;
            Delay = douyinRoomInfo.Delay;
            LiveUrl = douyinRoomInfo.LiveUrl;
            LiveCode = douyinRoomInfo.LiveCode;
            TriggerPropertyChanged(null);
        }

        public void RefreshStatus()
        {
            Message = null;
        }

        [Obfuscation(Exclude = true)]
        public ICommand Confirm => new CalabashCommand(async x =>
        {
            if (roomInfo.CookieList == null || roomInfo.CookieList.Count == 0)
            {
                var cookies = await (GetRequestContext() ?? CefRequestContext.GetGlobalContext()).GetCookieManager(null).VisitAllCookiesAsync();
                roomInfo.CookieList = cookies?.Where(c => c.Domain != null && c.Domain.Contains("douyin.com")).Select(c => new Cookie(c.Name, c.Value, c.Path ?? "/", c.Domain)).ToList();
            }
            if (roomInfo.CookieList == null || roomInfo.CookieList.Count == 0)
            {
                Message = "请先登录抖音账号";
                return;
            }
            roomInfo.RoomTitle = RoomTitle;
            roomInfo.Delay = Delay;
            roomInfo.MainCategoryID ??= roomParameter.BaseCategory;
            roomInfo.SubCategoryID ??= roomParameter.Category;
            var session = new DouyinStreamCodeSession();
            roomInfo.UserID ??= session.GetUserInfo(roomInfo.CookieList)?.UID;
            var created = await Task.Run(() => session.CreateRoom(roomInfo));
            if (created == null || created.StatusCode != 0)
            {
                Message = created?.Prompts ?? "创建直播间失败";
                return;
            }
            session.RoomInfo = created;
            LiveUrl = created.LiveUrl;
            LiveCode = created.LiveCode;
            TriggerPropertyChanged(null);
            Message = null;
            douyinStreamCodeService.AddSession(session);
            reportService.SendStreamCode(StreamCodeType.Douyin);
            messageBus.Publish(created);
            if (IsCompletedSuccessClose)
            {
                window?.Close();
            }
        });
    }
}
