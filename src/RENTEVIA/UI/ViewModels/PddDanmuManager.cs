/*
 * Handles the danmu rooms of one platform type. The room collection is fetched from
 * IDanmuRoomManagerService in the constructor and observed, so RoomNotFull is true only while the
 * list is empty. The entitlement for this platform is read once and then kept current from
 * AuthorityUpdate messages on the bus. Invoking AddRoom without the entitlement publishes
 * GoToCharge; with it, AddRoom creates a session through the room service, wraps it in a DanmuRoom
 * and adds it. A room's OnClosed handler takes it out of the list and hands its session back to
 * RemoveRoom.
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

namespace RENTEVIA.UI.ViewModels
{
    [Inject(LifetimeType.InstancePerDependency, typeof(IViewModel), "vm.assistant.rentevia.pindduoduoddanmu")]
    class PddDanmuManager : ViewModel, IPinduoduoDanmu
    {
        private readonly IRoomService roomService;
        private readonly IAuthority authority;
        private readonly IMessageBus messageBus;
        private readonly IReportService reportService;
        private readonly ICalabashModule main_module;
        private readonly IDanmuRoomManagerService danmuRoomManagerService;
        /// <summary>
        /// Whether this platform's feature is granted; AddRoom refuses to create a room while it is
        /// false.
        /// </summary>
        private bool isVipValid;

        public PddDanmuManager(ICalabashServiceProvider serviceProvider, IRoomService roomService, IAuthority authority, IMessageBus messageBus, IReportService reportService, IDanmuRoomManagerService danmuRoomManagerService)
        {
            this.main_module = serviceProvider.GetService<ILiveModule>();
            this.roomService = roomService;
            this.authority = authority;
            this.messageBus = messageBus;
            this.reportService = reportService;
            this.danmuRoomManagerService = danmuRoomManagerService;
            // Existing entries in this collection are taken into account by the RoomNotFull line
            // below.
            this.roomList = danmuRoomManagerService.GetDanmuRommList(DanmuRoomListType.PinDuoDuo);

            // For example, an empty collection gives true and a collection with one room gives
            // false.
            RoomNotFull = roomList.Count >= 1 ? false : true;
            roomList.CollectionChanged += OnRoomListCollectionChanged;

            this.messageBus.Subscre<AuthorityUpdate>((_) => OnAutUpdate(_), 9999);
            this.AddRoom = new CalabashCommand(OnAddRoom);

            // Queried after the bus subscription, so the flag is set even if no AuthorityUpdate
            // message is ever received.
            this.isVipValid = this.authority.GetTheAuthorityByKey(AuthorityKeys.PingduoduoDanmu);
        }

        private void OnAddRoom(object obj)
        {
            if (!isVipValid)
            {
                this.messageBus.Publish(new GoToCharge());
                return;
            }

            var room_session = roomService.CreateRoom("Pinduoduo", "");
            // Named from a fixed prefix and the session's RoomIndex; index 3 gives the prefix plus
            // "3".
            var room = new DanmuRoom("直播间" + room_session.RoomIndex, room_session, main_module, roomService, reportService, messageBus);
            room.OnClosed += Room_OnClosed;
            // This Add triggers CollectionChanged, and the handler sets RoomNotFull to false
            // because the count is now at least 1.
            this.roomList.Add(room);
            TriggerPropertyChanged(nameof(RoomList));
        }

        //房间数量发生变化时，禁用/启用添加房间按钮
        private void OnRoomListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The flag depends only on the count, so it returns to true once the last room is
            // closed.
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

        private void Room_OnClosed(DanmuRoom room)
        {
            // Remove runs only on a non-empty list; RemoveRoom runs regardless.
            if (roomList.Count > 0)
            {
                roomList.Remove(room);
            }
            roomService.RemoveRoom(room.RoomSession);
        }
        private void OnAutUpdate(AuthorityUpdate a)
        {
            if (a.Key == AuthorityKeys.PingduoduoDanmu)
            {
                this.isVipValid = a.Value;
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
