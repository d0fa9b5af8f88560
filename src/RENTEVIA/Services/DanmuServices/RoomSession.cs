/*
 * Holds one room's settings and its danmu component, and can open a desktop window that shows the
 * room's danmu. The constructor gives the session a new GUID as its session id and builds a
 * LiveRoomProvider over the shared cookie dictionary, wrapped in a DanmuComponent. UpdateRoomInfo
 * passes the current platform and room id to that provider. The session id goes into the window's
 * page address and is the same id RoomService.FindRoom matches. Closing the window clears
 * DanmuWindow and marks the room disconnected.
 */
using Calabash.Common;
using Calabash.UI;
using Calabash.UI.Common;
using RENTEVIA.Abstract;
using LiveTool.Interface.Services;
using System;
using System.Collections.Generic;
using System.Windows;
using RENTEVIA.Abstract.NetworkDTO;
using LiveTool.Common.DanmuDevKit;

namespace RENTEVIA.Services.DanmuServices
{
    class RoomSession : IRoomSession
    {
        /// <summary>
        /// Stays null if building the component throws, since CreateDanmuComponent swallows the
        /// error.
        /// </summary>
        public IDanmuComponent danmuComponent { get; set; }
        private LiveRoomProvider liveRoomProvider;
        private IDanmuSessionFactory danmuSessionFactory;
        public string SessionId { get; set; }
        public int RoomIndex { get; set; }
        public string PlatformId { get; set; }
        public string RoomId { get; set; }
        public string KeyWords { get; set; }
        public string BlackWords { get; set; }
        public string DingVoice { get; set; }
        public bool RoomConnected { get; set; }
        public bool DingValid { get; set; }
        public bool DingKeyFilter { get; set; }
        public bool DingAllFilter { get; set; } = true;
        public Window DanmuWindow { get; set; }

        private IMessageBus bus;
        private readonly ICalabashModule calabashModule;
        private readonly IReportService reportService;

        /// <summary>
        /// The same dictionary instance that RoomService clears and refills in place when cookies
        /// arrive.
        /// </summary>
        private Dictionary<string, object> cookies;

        public RoomSession(int roomIndex, Dictionary<string, object> cookies, IDanmuSessionFactory danmuSessionFactory,IMessageBus messageBus,ICalabashModule calabashModule,IReportService reportService)
        {
            SessionId = Guid.NewGuid().ToString();
            RoomIndex = roomIndex;
            this.cookies = cookies;
            KeyWords = "";
            BlackWords = "";
            RoomConnected = false;
            DingVoice = "";
            this.reportService = reportService;
            this.danmuSessionFactory = danmuSessionFactory;
            bus = messageBus;
            this.calabashModule = calabashModule;
            // A login-required event closes this room's window on the UI thread. The window's
            // Closed handler then resets the connected flag and DanmuWindow.
            bus.Subscre<RENTEVIA.Abstract.Messages.NeedLogin>((i) => {
                if (DanmuWindow != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        DanmuWindow.Close();
                    });
                    return;
                }

            }, 9999);
            // Runs last, after the cookies and factory fields are set, because it uses both.
            CreateDanmuComponent();
        }

        private void CreateDanmuComponent()
        {
            try
            {
                liveRoomProvider = new LiveRoomProvider(cookies);
                danmuComponent = new DanmuComponent(danmuSessionFactory, liveRoomProvider);
            }
            catch (System.Exception) { }
        }

        public void UpdateRoomInfo()
        {
            // Only the provider is told; the component itself is not rebuilt.
            liveRoomProvider.ValueChange(PlatformId, RoomId);
        }
        public void OpenDanmuWindow(Window FatherWindow,string windowTitle)
        {
            string url = "http://update.danmu.example:19845/taobaozhushou/desktopdanmu";
            // An unknown platform id is reported as the default type, while the switch below gives
            // it no title or address.
            var type = PlatformId switch
            {
                "Taobao" => DanmuType.Taobao,
                "DouYin" => DanmuType.Douyin,
                "Kuaishouapp" => DanmuType.Kuaishou,
                "Pinduoduo" => DanmuType.Pdd,
                "Jingdong" => DanmuType.Jd,
                _ => DanmuType.Taobao,
            };
            Application.Current.Dispatcher.Invoke(() =>
            {
                DanmuWindow = UIHelper.CreateWindow(calabashModule,"danmu/DanmuWindow.xaml", "vm.assistant.rentevia.danmuwindow");
                var model = DanmuWindow.DataContext as IDanmuWindow;
                // Several platforms share a page path; the session id in the query is what tells
                // pages apart.
                var param = PlatformId switch
                {
                    "Taobao" => new Tuple<string, string>("淘宝弹幕", $"{url}/taobao/index.html?id=" + SessionId),
                    "DouYin" => new Tuple<string, string>("抖音弹幕", $"{url}/douyin/index.html?id=" + SessionId),
                    "Pinduoduo" => new Tuple<string, string>("拼多多弹幕", $"{url}/douyin/index.html?id=" + SessionId),
                    "Kuaishouapp" => new Tuple<string, string>("快手弹幕", $"{url}/douyin/index.html?id=" + SessionId),
                    "Jingdong" => new Tuple<string, string>("京东弹幕", $"{url}/taobao/index.html?id=" + SessionId),
                    _ => null,
                };
                if (param != null)
                {
                    // Title is the platform label, a dash, then the caller's title, which may be
                    // empty.
                    model.Title = param.Item1 + "-" + windowTitle;
                    model.Url = param.Item2;
                }
                DanmuWindow.Closed += Win_Closed;
                // Without a parent danmu window, the new window opens beside the main window, with
                // its left edge at the main window's right edge. Otherwise it sits 20 units down
                // and right of the parent; for example, a parent at left 100, top 50 gives 120,
                // 70.
                DanmuWindow.Owner = FatherWindow == null ? Application.Current.MainWindow : FatherWindow;
                DanmuWindow.Top = (DanmuWindow.Owner == Application.Current.MainWindow) ? DanmuWindow.Owner.Top : DanmuWindow.Owner.Top + 20;
                DanmuWindow.Left = (DanmuWindow.Owner == Application.Current.MainWindow) ? DanmuWindow.Owner.Left + DanmuWindow.Owner.Width : DanmuWindow.Owner.Left + 20;
                DanmuWindow.Topmost = true;
                DanmuWindow.Show();
                // Reported after the window is shown, with the connected flag as it stands at that
                // moment.
                reportService.SendTaobaoDanmu(type, RoomId, RoomConnected);
            });
        }

        /// <summary>
        /// Clearing DanmuWindow keeps GetDanmuFatherWindow from choosing a closed window as a
        /// parent.
        /// </summary>
        private void Win_Closed(object sender, EventArgs e)
        {
            RoomConnected = false;
            DanmuWindow = null;
        }
    }
}
