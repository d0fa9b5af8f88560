/*
 * Manages the Douyin danmu room list, which is taken from IDanmuRoomManagerService rather than
 * created here. RoomNotFull, which drives the add button, turns false as soon as the list holds
 * one entry. AddRoom first checks the cached DouyinDanmu authority; without it, it publishes
 * GoToCharge instead of adding. With it, AddRoom creates a session through IRoomService and wraps
 * it in a DanmuRoom. A room's OnClosed removes it from the list and from the room service, and
 * AuthorityUpdate messages refresh the cached flag.
 */
using Calabash.Common;
using Calabash.UI;
using Calabash.UI.Common;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages;
using LiveTool.Interface;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Input;
namespace RENTEVIA.UI.ViewModels
{
    [Inject(LifetimeType.InstancePerDependency, typeof(IViewModel), "vm.assistant.rentevia.douyindanmu")]
    class DouyinDanmuManager : ViewModel, IDouyinDanmu, IDanmu
    {
        private readonly IRoomService roomService;
        private readonly IAuthority authority;
        private readonly IMessageBus messageBus;
        private readonly IReportService reportService;
        /// <summary>
        /// Resolved as the ILiveModule service and handed to each DanmuRoom, which uses it to
        /// create its window.
        /// </summary>
        private readonly ICalabashModule main_module;
        private readonly IDanmuRoomManagerService danmuRoomManagerService;
        /// <summary>
        /// Cached result of the DouyinDanmu authority check, refreshed by OnAutUpdate.
        /// </summary>
        private bool isVipValid;
        private readonly ObservableCollection<IDanmuRoom> roomList;
        private bool roomNotFull = true;

        [Obfuscation(Exclude = true)]
        public System.Collections.Generic.IEnumerable<IDanmuRoom> RoomList => this.roomList;
        [Obfuscation(Exclude = true)]
        public ICommand AddRoom { get; }

        /// <summary>
        /// 控制添加按钮是否可用
        /// </summary>
        [Obfuscation(Exclude = true)]
        public bool RoomNotFull
        {
            get
            {
                return roomNotFull;
            }
            set
            {
                roomNotFull = value;
                this.TriggerPropertyChanged("RoomNotFull");
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <param name="roomService"></param>
        /// <param name="authority"></param>
        /// <param name="messageBus"></param>
        /// <param name="reportService"></param>
        /// <param name="danmuRoomManagerService"></param>
        public DouyinDanmuManager(ICalabashServiceProvider serviceProvider, IRoomService roomService, IAuthority authority, IMessageBus messageBus, IReportService reportService,
            IDanmuRoomManagerService danmuRoomManagerService)
        {
            this.main_module = serviceProvider.GetService<LiveTool.Interface.ILiveModule>();
            this.roomService = roomService;
            this.authority = authority;
            this.messageBus = messageBus;
            this.reportService = reportService;
            this.danmuRoomManagerService = danmuRoomManagerService;
            this.roomList = danmuRoomManagerService.GetDanmuRommList(DanmuRoomListType.DouYin);
            // Sets the initial state for a list that already holds rooms; for example, Count 1
            // gives false.
            RoomNotFull = roomList.Count >= 1 ? false : true;
            // Keeps RoomNotFull in step with later adds and removes, including removals made by
            // Room_OnClosed.
            roomList.CollectionChanged += OnRoomListCollectionChanged;
            this.messageBus.Subscre<Abstract.AuthorityModel.Message.AuthorityUpdate>(OnAutUpdate, 9999);
            this.AddRoom = new CalabashCommand(OnAddRoom);
            // Authority is read once here; later changes arrive only through OnAutUpdate.
            this.isVipValid = this.authority.GetTheAuthorityByKey(Abstract.AuthorityModel.AuthorityKeys.DouyinDanmu);
        }

        /// <summary>
        /// 添加房间时的处理
        /// </summary>
        /// <param name="obj"></param>
        private void OnAddRoom(object obj)
        {
            // Without the authority no session is created, and GoToCharge is published instead.
            if (!isVipValid)
            {
                this.messageBus.Publish<RENTEVIA.Abstract.Messages.GoToCharge>(new RENTEVIA.Abstract.Messages.GoToCharge());
                return;
            }
            IRoomSession roomSession = this.roomService.CreateRoom("DouYin", "");
            // The display name comes from the new session's RoomIndex; for example, index 1 gives
            // 直播间1.
            var room = new DanmuRoom("直播间" + roomSession.RoomIndex.ToString(),
                roomSession, this.main_module, this.roomService, this.reportService,
                this.messageBus);
            // Subscribed before the room is added, so Delete on the new room finds a handler.
            room.OnClosed += Room_OnClosed;
            roomList.Add(room);
            this.TriggerPropertyChanged("RoomList");
        }

        /// <summary>
        /// 检测房间数量变动时处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRoomListCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The threshold is one: any non-empty list disables adding.
            if (roomList.Count >= 1)
            {
                RoomNotFull = false;
            }
            else
            {
                RoomNotFull = true;
            }
            this.TriggerPropertyChanged("RoomNotFull");
        }

        /// <summary>
        /// 关闭一个房间时的处理
        /// </summary>
        /// <param name="room"></param>
        private void Room_OnClosed(DanmuRoom room)
        {
            // Removal from the list is skipped when it is empty, but the room service is still
            // told to remove the session.
            if (roomList.Count > 0)
            {
                roomList.Remove(room);
            }
            roomService.RemoveRoom(room.RoomSession);
        }

        /// <summary>
        /// 授权状态变更时处理
        /// </summary>
        /// <param name="a"></param>
        private void OnAutUpdate(Abstract.AuthorityModel.Message.AuthorityUpdate a)
        {
            // Updates for any other key are ignored.
            if (a.Key == Abstract.AuthorityModel.AuthorityKeys.DouyinDanmu)
            {
                isVipValid = a.Value;
            }
        }
    }

}
