/*
 * One row in a danmu room list. It holds a display name and an IRoomSession, and its Connect
 * command toggles a floating browser window for the room. Connecting opens a DanmuWindow beside
 * the main window, asks IRoomService to connect the session and reports it. Disconnecting closes
 * that window, whose Closed handler then calls IRoomService.Disconnect. Delete raises OnClosed so
 * the owning list removes the room, then closes any open window, and a NeedLogin message also
 * closes it.
 */
using Calabash.Common;
using Calabash.UI;
using Calabash.UI.Common;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace RENTEVIA.UI.ViewModels
{
    class DanmuRoom : ViewModel, IDanmuRoom
    {
        public delegate void Handler();
        public delegate void Handler<T>(T args);
        /// <summary>
        /// Raised by Delete with this room as argument. DouyinDanmuManager subscribes to remove the
        /// room from its list and from the room service.
        /// </summary>
        public event Handler<DanmuRoom> OnClosed;

        private string name;
        private bool status;
        private IRoomSession roomsession;

        private readonly ICalabashModule calabashModule;
        private readonly IRoomService roomService;
        private readonly IReportService reportService;
        private readonly IMessageBus messageBus;

        /// <summary>
        /// The window from the latest connect, or null before the first one.
        /// </summary>
        private Window win;

        [Obfuscation(Exclude = true)]
        public string Name
        {
            get => this.name;
            set
            {
                this.name = value;
                this.TriggerPropertyChanged(nameof(this.Name));
            }
        }

        [Obfuscation(Exclude = true)]
        public IRoomSession RoomSession
        {
            get => this.roomsession;
            set
            {
                this.roomsession = value;
                this.TriggerPropertyChanged(nameof(this.RoomSession));
            }
        }

        [Obfuscation(Exclude = true)]
        public bool Status
        {
            get => this.status;
            set
            {
                this.status = value;
                this.TriggerPropertyChanged(nameof(this.Status));
            }
        }

        [Obfuscation(Exclude = true)]
        public ICommand Connect { get; }

        [Obfuscation(Exclude = true)]
        public ICommand Delete { get; }

        internal DanmuRoom(string name, IRoomSession roomSession, ICalabashModule calabashModule, IRoomService roomService, IReportService reportService,
            IMessageBus messageBus)
        {
            this.name = name;
            this.roomsession = roomSession;
            this.calabashModule = calabashModule;
            this.roomService = roomService;
            this.reportService = reportService;
            this.messageBus = messageBus;
            // Closing through this.win fires Win_Closed, so a login prompt also disconnects the
            // session.
            this.messageBus.Subscre<NeedLogin>(i =>
            {
                if (this.win != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        this.win.Close();
                    });
                }
            }, 9999);
            this.Connect = new CalabashCommand(OnConnect);
            this.Delete = new CalabashCommand(OnDelete);
        }

        private void OnDelete(object obj)
        {
            // The event is invoked without a null check, so a handler must be attached before
            // Delete runs, as DouyinDanmuManager does when it creates a room.
            this.OnClosed(this);
            if (this.win == null)
            {
                return;
            }
            this.win.Close();
        }

        private void OnConnect(object obj)
        {
            // Maps the session's platform id to the reporting enum. An unrecognised id is reported
            // as the Taobao type.
            var platform = this.roomsession.PlatformId switch
            {
                "Taobao" => Abstract.NetworkDTO.DanmuType.Taobao,
                "DouYin" => Abstract.NetworkDTO.DanmuType.Douyin,
                "Kuaishouapp" => Abstract.NetworkDTO.DanmuType.Kuaishou,
                "Pinduoduo" => Abstract.NetworkDTO.DanmuType.Pdd,
                "Jingdong" => Abstract.NetworkDTO.DanmuType.Jd,
                _ => Abstract.NetworkDTO.DanmuType.Taobao,
            };
            // Without a room id nothing opens: the session is marked disconnected and the binding
            // refreshed so the UI shows that.
            if (string.IsNullOrEmpty(this.roomsession.RoomId))
            {
                this.roomsession.RoomConnected = false;
                this.TriggerPropertyChanged("RoomSession");
                return;
            }
            // RoomConnected is the toggle. False opens the window and connects; true closes the
            // window, and its Closed handler disconnects.
            if (!this.roomsession.RoomConnected)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {

                    // The view is created through the module's loader with a view-model key, and
                    // its DataContext is cast with as to reach the DanmuWindow properties.
                    this.win = UIHelper.CreateWindow(this.calabashModule, "danmu/DanmuWindow.xaml", "vm.assistant.rentevia.danmuwindow");
                    var danmuWindow = this.win.DataContext as DanmuWindow;
                    var baseUrl = "http://update.live-assistant.example:19845/taobaozhushou/desktopdanmu";
                    // Title and page address come from the platform id plus the session id, and
                    // several platforms share the same two page paths. An unknown id gives null
                    // and leaves the DanmuWindow defaults in place.
                    var titleAndUrl = this.roomsession.PlatformId switch
                    {
                        "Taobao" => new { Title = "淘宝弹幕", Url = baseUrl + "/taobao/index.html?id=" + this.roomsession.SessionId },
                        "DouYin" => new { Title = "抖音弹幕", Url = baseUrl + "/douyin/index.html?id=" + this.roomsession.SessionId },
                        "Pinduoduo" => new { Title = "拼多多弹幕", Url = baseUrl + "/douyin/index.html?id=" + this.roomsession.SessionId },
                        "Kuaishouapp" => new { Title = "快手弹幕", Url = baseUrl + "/douyin/index.html?id=" + this.roomsession.SessionId },
                        "Jingdong" => new { Title = "京东弹幕", Url = baseUrl + "/taobao/index.html?id=" + this.roomsession.SessionId },
                        _ => null
                    };
                    if (titleAndUrl != null)
                    {
                        danmuWindow.Title = titleAndUrl.Title;
                        danmuWindow.Url = titleAndUrl.Url;
                    }
                    this.win.Closed += this.Win_Closed;
                    // The window is owned by the main window and placed flush against its right
                    // edge at the same top. For example, an owner at Left 100 and Width 800 puts
                    // it at Left 900.
                    this.win.Owner = Application.Current.MainWindow;
                    this.win.Top = this.win.Owner.Top;
                    this.win.Left = this.win.Owner.Left + this.win.Owner.Width;
                    this.win.Topmost = true;
                    this.win.Show();
                    // Connect runs after Show, and the report reads RoomConnected after that call,
                    // so it records whatever state Connect left.
                    this.roomService.Connect(this.roomsession);
                    reportService.SendTaobaoDanmu(platform, this.roomsession.RoomId, this.roomsession.RoomConnected);
                });

            }
            else
            {
                if (this.win == null)
                {
                    return;
                }
                this.win.Close();
            }
            // Reached on both branches unless an early return fires, refreshing bindings that read
            // the session.
            this.TriggerPropertyChanged("RoomSession");
        }

        /// <summary>
        /// Attached to each window Connect creates, so a close from Delete, NeedLogin, the
        /// disconnect toggle or the user disconnects the session.
        /// </summary>
        private void Win_Closed(object sender, EventArgs e)
        {
            RoomDisconnect();
        }

        private void RoomDisconnect()
        {
            this.roomService.Disconnect(this.roomsession);
            this.TriggerPropertyChanged("RoomSession");
        }
    }
}
