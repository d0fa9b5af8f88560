/*
 * Manages the danmu rooms of one platform type the same way as the other managers, and adds login
 * state for that platform's account. Login is judged at construction from roomService.cookies, and
 * later from DanmuServiceCookie messages that switch the visibility properties and button text to
 * the logged-in state. Those messages also recompute RoomNotFull through the LoginInfo setter.
 * TaobaoLogin publishes a message asking for the console window to open. AddRoom checks
 * entitlement and creates a room, and the mouse-enter and mouse-leave commands show and hide a
 * popup placed under the hovered panel.
 */
using Calabash.Common;
using Calabash.UI;
using Calabash.UI.Common;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using LiveTool.Interface;
using Calabash.UI.Dialog;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.AuthorityModel;
using RENTEVIA.Abstract.AuthorityModel.Message;
using RENTEVIA.Abstract.Messages;
using RENTEVIA.Abstract.Messages.DanmuService;

namespace RENTEVIA.UI.ViewModels
{
    [Inject(LifetimeType.InstancePerDependency, typeof(IViewModel), "vm.assistant.rentevia.taobabodanmu")]
    class TaobaoDanmuManager : ViewModel, ITaobaoDanmu
    {
        private readonly IRoomService roomService;
        private readonly IAuthority authority;
        private readonly IMessageBus messageBus;
        private readonly IReportService reportService;
        private readonly ICalabashModule main_module;
        private readonly IDanmuRoomManagerService danmuRoomManagerService;
        private bool isVipValid;

        public TaobaoDanmuManager(ICalabashServiceProvider serviceProvider, IRoomService roomService, IAuthority authority, IMessageBus messageBus, IReportService reportService, IDanmuRoomManagerService danmuRoomManagerService)
        {
            this.main_module = serviceProvider.GetService<ILiveModule>();
            this.roomService = roomService;
            this.authority = authority;
            this.messageBus = messageBus;
            this.reportService = reportService;

            this.danmuRoomManagerService = danmuRoomManagerService;
            this.roomList = danmuRoomManagerService.GetDanmuRommList(DanmuRoomListType.TaoBao);

                // True only when no room exists yet; if no cookie is stored, the logged-out branch
                // at the end of the constructor overrides this with false.
                RoomNotFull = roomList.Count >= 1 ? false : true;
            roomList.CollectionChanged += OnRoomListCollectionChanged;

            this.messageBus.Subscre<AuthorityUpdate>((_) => OnAutUpdate(_), 9999);
            this.AddRoom = new CalabashCommand(OnAddRoom);

            this.isVipValid = this.authority.GetTheAuthorityByKey(AuthorityKeys.TaobaoDanmu);

            //登录成功后，直接把房间设置为可用
            this.messageBus.Subscre<DanmuServiceCookie>((i) =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Assigning LoginInfo runs its setter, which recomputes RoomNotFull from the
                    // room count; without this, the flag would stay false after a logged-out
                    // start.
                    LoginInfo = "";//刷新这个值，但是不要设置值
                    LoginSucessVisible = Visibility.Visible;
                    NoLoginVisible = Visibility.Hidden;
                    ButtonContent = "切换淘宝账号";
                });
            }, 9999);

            TaokoulingMouseEnter = new CalabashCommand(OnTaokoulingMouseEnterHandler);
            TaokoulingMouseLeave = new CalabashCommand(OnTaokoulingMouseLeaveHandler);



            //初始化显示隐藏状态
            if (roomService.cookies.Count > 0)
            {
                LoginSucessVisible = Visibility.Visible;
                NoLoginVisible = Visibility.Hidden;
                ButtonContent = "切换淘宝账号";
            }
            else
            {
                LoginSucessVisible = Visibility.Hidden;
                NoLoginVisible = Visibility.Visible;
                ButtonContent = "登录淘宝账号";
                this.RoomNotFull = false;
                //未登录，则直接禁用添加房间按钮
            }
        }

        //房间数量发生变化时，禁用/启用添加房间按钮
        private void OnRoomListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (roomList.Count >= 1)
            {
                RoomNotFull = false;
            }
            else
            {
                RoomNotFull = true;
            }
            TriggerPropertyChanged(nameof(RoomNotFull));
        }
        private void OnAutUpdate(AuthorityUpdate a)
        {
            if (a.Key == AuthorityKeys.TaobaoDanmu)
            {
                this.isVipValid = a.Value;
            }
        }
        [Obfuscation(Exclude = true)]
        public ICommand TaobaoLogin
        {
            get
            {
                // A new command is created on every read of this property; it only publishes
                // OpenDanmuConsoleWindow with a fixed address.
                return new CalabashCommand(_ =>
                {
                    messageBus.Publish(new OpenDanmuConsoleWindow(
                        "https://liveplatform.taobao.com/live/home/cargo-Analysis"));
                });
            }
        }

        private void OnAddRoom(object obj)
        {
            if (!isVipValid)
            {
                this.messageBus.Publish(new GoToCharge());
                return;
            }

            // Same flow as the other managers: a session from the room service and a DanmuRoom
            // wrapping it, with OnClosed hooked so that closing removes the room.
            var room_session = roomService.CreateRoom("Taobao", "");
            var room = new DanmuRoom("直播间" + room_session.RoomIndex, room_session, main_module, roomService, reportService, messageBus);
            room.OnClosed += Room_OnClosed;
            this.roomList.Add(room);
            TriggerPropertyChanged(nameof(RoomList));
        }

        [Obfuscation(Exclude = true)]

        public ICommand TaokoulingMouseEnter { get; }
        [Obfuscation(Exclude = true)]
        public ICommand TaokoulingMouseLeave { get; }


        /// <summary>
        /// Backs the logged-in and logged-out parts of the view; the two values are always set as a
        /// pair, one Visible and the other Hidden.
        /// </summary>
        private Visibility _loginSucessVisible;
        [Obfuscation(Exclude = true)]

        public Visibility LoginSucessVisible
        {
            get { return _loginSucessVisible; }
            set { _loginSucessVisible = value; TriggerPropertyChanged(nameof(LoginSucessVisible)); }
        }
        private Visibility _noLoginVisible;
        [Obfuscation(Exclude = true)]

        public Visibility NoLoginVisible
        {
            get { return _noLoginVisible; }
            set { _noLoginVisible = value; TriggerPropertyChanged(nameof(NoLoginVisible)); }
        }
        private string _buttonContent;
        [Obfuscation(Exclude = true)]
        public string ButtonContent
        {
            get { return _buttonContent; }
            set { _buttonContent = value; TriggerPropertyChanged(nameof(ButtonContent)); }
        }

        private void Room_OnClosed(DanmuRoom room)
        {
            // Removal is skipped only on an empty list; the session is released through RemoveRoom
            // in every case.
            if (roomList.Count > 0)
            {
                roomList.Remove(room);
            }
            roomService.RemoveRoom(room.RoomSession);
        }

        private string loginInfo;
        [Obfuscation(Exclude = true)]
        public string LoginInfo
        {
            get
            {
                return loginInfo;
            }
            set
            {

                // The setter ignores the value when computing RoomNotFull: 0 rooms gives true, and
                // 1 or more gives false.
                if (roomList.Count >= 1)
                {
                    RoomNotFull = false;
                }
                else
                {
                    RoomNotFull = true;
                }
                // A null value is stored as an empty string.
                loginInfo = value ?? "";

                TriggerPropertyChanged(nameof(LoginInfo));
            }
        }


        /// <summary>
        /// Created on the first hover and reused afterwards; leaving the panel only hides it.
        /// </summary>
        private Window popup;
        private void OnTaokoulingMouseEnterHandler(object parameter)
        {
            // Expects a MouseEventArgs whose Source is a StackPanel hosted in a Window; the cast
            // results are used directly.
            var panel = (parameter as MouseEventArgs).Source as System.Windows.Controls.StackPanel;

            var parentWindow = Window.GetWindow(panel);

            // Places the popup 20 units left of the panel's left edge and 5 below its bottom,
            // measured from the window's Left and Top: a window Left of 100 and a panel X of 30
            // give posX 110.
            var relPos = panel.TransformToAncestor(parentWindow).Transform(new Point(0, 0));
            var posX = parentWindow.Left + relPos.X - 20;
            var posY = parentWindow.Top + relPos.Y + panel.ActualHeight + 5;

            if (popup == null)
            {
                // If creation returns null, nothing is shown and the next hover tries again.
                popup = UIHelper.CreateWindow(main_module, "popup/TaokoulingPopup.xaml");
            }
            if (popup != null)
            {
                // The popup uses this view model as its DataContext, is owned by the main window,
                // and is moved on each hover before Show.
                popup.DataContext = this;
                popup.Owner = Application.Current.MainWindow;
                popup.Left = posX;
                popup.Top = posY;
                popup.Show();
            }
        }
        private void OnTaokoulingMouseLeaveHandler(object parameter)
        {
            if (popup != null)
            {
                popup.Hide();
            }
        }

        private readonly ObservableCollection<IDanmuRoom> roomList;
        [Obfuscation(Exclude = true)]
        public IEnumerable<IDanmuRoom> RoomList => roomList;
        [Obfuscation(Exclude = true)]

        public ICommand AddRoom { get; }
        private bool roomNotFull = true;
        [Obfuscation(Exclude = true)]

        public bool RoomNotFull
        {
            get => roomNotFull;
            set
            {
                roomNotFull = value;
                TriggerPropertyChanged(nameof(RoomNotFull));
            }
        }
    }
}
