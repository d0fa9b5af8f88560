/*
 * Keeps a UI-bound list of multi-push live rooms in step with three sources: room configuration
 * events, messages relayed by the dispatcher from the OBS side, and OBS connection status. Config
 * add, change and delete events are applied to the list on the UI dispatcher and forwarded to
 * roomService as "Add", "UpdateOutputSetting" or "Delete". Room edits coming from the OBS side are
 * undone or overwritten from the list and answered with a warning message box, while "Started" and
 * "Stopped" only set a room's status. IsAllStart is recomputed after every dispatcher stream
 * message and when OBS closes. The list is filled once from config in the constructor and shared
 * with roomProvider as its view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Calabash.Common;
using Calabash.UI;
using Calabash.UI.Common;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages;
using InjectAttribute = Calabash.Common.InjectAttribute;
using Application = System.Windows.Application;

namespace RENTEVIA.UI.ViewModels
{
    /// <summary>
    /// Resolved as an IViewModel under this key, with a new instance per dependency; each instance
    /// attaches its own handlers to the injected services in the constructor.
    /// </summary>
    [Inject(LifetimeType.InstancePerDependency, typeof(IViewModel), "vm.assistant.rentevia.multiPushPro", null)]
    internal class MultiPushPro : ViewModel, IMultiPushPro
    {
        private readonly IMultiPushRoomProvider roomProvider;
        private readonly IMultiPushDispactcher multiPushDispactcher;
        private readonly IObsServiceProvider obsServiceProvider;
        private readonly IMultiPushRoomService roomService;
        /// <summary>
        /// Backing store for RoomList and the same instance given to roomProvider.RoomListView;
        /// some reads and writes lock on this collection itself.
        /// </summary>
        private ObservableCollection<MultiPushRoom> roomList = new ObservableCollection<MultiPushRoom>();
        /// <summary>
        /// Cached for the IsAllStart binding; set true when any room counts as started, not only
        /// when all of them do.
        /// </summary>
        private bool isAllStart;

        public MultiPushPro(ILoggerProvider loggerProvider, IMultiPushRoomProvider roomProvider,
            IMultiPushDispactcher multiPushDispactcher, IObsServiceProvider obsServiceProvider,
            IMultiPushRoomService roomService)
        {
            this.roomProvider = roomProvider;
            this.multiPushDispactcher = multiPushDispactcher;
            this.obsServiceProvider = obsServiceProvider;
            this.roomService = roomService;
            
            this.multiPushDispactcher.OnStreamMessage += OnStreamMessageHandler;
            this.multiPushDispactcher.OnStreamStatusMessage += OnStreamStatusMessageHandler;
            this.multiPushDispactcher.OnConnectStatusMessage += OnConnectStatusMessage;
            // Hooked before InitRoomList, so the first room added from config already raises the
            // PlatFormCount notification.
            roomList.CollectionChanged += OnRoomListChanged;
            
            this.obsServiceProvider.ObsStatusChanged += ObsConnectStatusChanged;
            
            roomProvider.Config.RoomAdd += OnRoomAdd;
            roomProvider.Config.RoomChanged += OnRoomChanged;
            roomProvider.Config.RoomDelete += OnRoomDelete;
            
            // Runs after every handler is attached, so config events raised while loading are not
            // missed.
            InitRoomList();
        }

        /// <summary>
        /// 删除直播间事件。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRoomDelete(object sender, IMultiPushRoom e)
        {
            // Collection changes are made on the UI thread because bound views listen to them; if
            // there is no current application or dispatcher, nothing runs.
            Application.Current?.Dispatcher?.Invoke(() =>
            {
                if (e == null) return;

                // Rooms are matched by Stream.Id only; the first match is removed, and that list
                // instance is what gets forwarded.
                var item = roomList.FirstOrDefault(p => p.Stream.Id == e.Stream.Id);
                if (item != null)
                {
                    lock (roomList)
                        roomList.Remove(item);
                    TriggerPropertyChanged(nameof(RoomList));
                    
                    // Sent only when the Id was found, so deleting an unknown room sends nothing.
                    roomService.Send("Delete", item);
                }
            });
        }

        /// <summary>
        /// 房间变化事件。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRoomChanged(object sender, IMultiPushRoom e)
        {
            Application.Current?.Dispatcher?.Invoke(() =>
            {
                // A change for an Id not in the list is dropped without forwarding.
                var room = roomList.FirstOrDefault(p => p.Stream.Id == e.Stream.Id);
                if (room == null) return;
                
                room.Remark = e.Remark;
                room.PlatForm = e.PlatForm;

                var stream = e.Stream;
                // Id is not copied, since it is the match key; every other stream field is
                // overwritten from the event.
                room.Stream.Key = stream.Key;
                room.Stream.Name = stream.Name;
                room.Stream.Path = stream.Path;
                room.Stream.Delay = stream.Delay;

                // After any edit the room shows as Ready with zeroed figures before the new output
                // setting is forwarded.
                InitPushStatus(room);
                    
                roomService.Send("UpdateOutputSetting", room);
            });
        }

        /// <summary>
        /// 添加新的直播间事件。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRoomAdd(object sender, IMultiPushRoom e)
        {
            Application.Current?.Dispatcher?.Invoke(() =>
            {
                if (e == null) return;
                
                // Fields are copied into a new room rather than keeping the event object.
                var room = new MultiPushRoom();
                room.Remark = e.Remark;
                room.PlatForm = e.PlatForm;
                
                var stream = e.Stream;
                room.Stream.Id = e.Stream.Id;
                room.Stream.Key = stream.Key;
                room.Stream.Name = stream.Name;
                room.Stream.Path = stream.Path;
                room.Stream.Delay = stream.Delay;
                
                lock (roomList)
                {
                    // Guards against a duplicate Id, but the property change and the "Add" send
                    // below still run for a duplicate.
                    if (!roomList.Any(p => p.Stream.Id == room.Stream.Id))
                    {
                        roomList.Add(room);
                    }
                }
                
                TriggerPropertyChanged(nameof(RoomList));
                roomService.Send("Add", room);
            });
        }
        
        /// <summary>
        /// Obs连接状态事件处理。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ObsConnectStatusChanged(object sender, MultiPushObsStatus e)
        {
            Application.Current?.Dispatcher.Invoke(() =>
            {
                // Only Closed is acted on; every other OBS status is ignored.
                if (e == MultiPushObsStatus.Closed)
                {
                    // Iterates a snapshot copy; rooms already Ready are skipped, and the rest are
                    // reset to Ready with zeroed figures.
                    roomList.ToList().ForEach(item =>
                    {
                        if (item.Status != MultiPushStreamPushStatus.Ready)
                        {
                            InitPushStatus(item);
                        }
                    });
                    
                    UpdateIsAllStart();
                }
            });
        }

        /// <summary>
        /// 连接状态更改事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnConnectStatusMessage(object sender, MultiPushConnectStatusMessage e)
        {
            // The lookup runs on the raising thread without the lock; only the status write is
            // marshalled to the UI dispatcher.
            var item = roomList.FirstOrDefault(a => a.Stream.Id == e.StreamId);
            if (item != null)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    item.Status = MultiPushConverter.ConvertToStreamStatusCode(e.Code);
                    
                    TriggerPropertyChanged(nameof(RoomList));
                });
            }
        }
        
        /// <summary>
        /// 直播间数据有变化事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRoomListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {  
            // 重新检测数据。
            if (roomList.Count == 0 || roomList.Count == 1)
            {
                // PlatFormCount is announced only when the list becomes empty or holds one room;
                // going from 2 to 3 rooms raises nothing here.
                Application.Current.Dispatcher.Invoke(() => TriggerPropertyChanged(nameof(PlatFormCount)));
            }
        }
        
        /// <summary>
        /// 重置直播间状态。
        /// </summary>
        /// <param name="item"></param>
        private void InitPushStatus(MultiPushRoom item)
        {
            // The reset figures are display strings, not numbers.
            item.Status = MultiPushStreamPushStatus.Ready;
            item.StreamStatus.LiveTime = "00:00:00";
            item.StreamStatus.LostFrameRate = "0 (0%)";
            item.StreamStatus.RealtimeBitrate = "0 kb/s";
        }

        /// <summary>
        /// 初始化直播间列表。
        /// </summary>
        private void InitRoomList()
        {
            var roomConfigs = roomProvider.Config.RoomsConfig;
            if (roomConfigs != null)
            {
                lock (roomList)
                {
                    // Each config entry is converted by MultiPushConverter and added under the
                    // list lock.
                    roomConfigs.ToList().ForEach(item => roomList.Add(MultiPushConverter.Convert(item)));
                }
                
                // Set only when config exists; because the same collection is shared, later adds
                // and removes are visible through roomProvider.
                roomProvider.RoomListView = roomList;
            }
        }
        
        /// <summary>
        /// 处理直播流的消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnStreamStatusMessageHandler(object sender, MultiPushStreamStatusMessage e)
        {
            // Figures for a stream Id not in the list are dropped. Only the StreamStatus
            // sub-object is updated, and Status is left as it is. The list is read under its lock.
            MultiPushRoom room;
            lock (roomList)
                room = roomList.FirstOrDefault(room => room.Stream.Id == e.StreamId);
            if (room != null)
            {
                // These writes run on the thread that raised the event, not through the
                // dispatcher.
                room.StreamStatus.LiveTime = e.LiveTime;
                room.StreamStatus.LostFrameRate = e.LostFrameRate;
                room.StreamStatus.RealtimeBitrate = e.RealtimeBitrate;
                room.StreamStatus.StreamId = e.StreamId;
                room.StreamStatus.StreamName = e.StreamName;
            }
        }
        
        /// <summary>
        /// 处理工具箱抛出来的直播间消息。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnStreamMessageHandler(object sender, MultiPushStreamMessage e)
        {
            // Looked up once before the switch; the command actions capture and may reassign this
            // variable.
            var item = roomList.FirstOrDefault(a => a.Stream.Id == e.StreamId);

            // Unknown commands map to a null action, so nothing runs for them except the
            // IsAllStart refresh below.
            Action handler = e.Cmd switch
            {
                "Add" => () =>
                {
                    // An Add for an Id already in the list does nothing and shows no message box.
                    if (item != null) return;

                    item = MultiPushConverter.Convert(e);
                    // An Add from the OBS side for an unknown Id is undone by sending "Delete" for
                    // a room built from the message.
                    roomService.Send("Delete", item);
                    
                    SendMessageBox();
                },
                "UpdateOutputSetting" => () =>
                {
                    if (item == null) return;

                    // The list's own settings are re-sent, replacing whatever was changed on the
                    // OBS side.
                    roomService.Send("UpdateOutputSetting", item);

                    SendMessageBox();
                },
                "Delete" => () =>
                {
                    if (item == null) return;

                    // delitem carries only the old Id, so roomProvider.Remove targets that entry;
                    // the room then gets a fresh 32-hex-digit Guid ("N" format) and is written
                    // back with Update, keeping it under a new Id.
                    var delitem = new MultiPushRoom();
                    delitem.Stream.Id = item.Stream.Id;
                    
                    item.Stream.Id = Guid.NewGuid().ToString("N");
                    roomProvider.Remove(delitem);
                    roomProvider.Update(item);
                    
                    SendMessageBox();
                },
                "Started" => () =>
                {
                    if (item == null) return;
                    // Started and Stopped only change status and refresh bindings; no message box
                    // is sent.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        item.Status = MultiPushStreamPushStatus.Start;
                        TriggerPropertyChanged(nameof(RoomList));
                    });
                
                },
                "Stopped" => () =>
                {
                    if (item == null) return;
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        item.Status = MultiPushStreamPushStatus.Ready;
                        InitPushStatus(item);
                        TriggerPropertyChanged(nameof(RoomList));
                    });
                },
                _ => (Action)null
            };

            handler?.Invoke();
            // Runs for every message, including unknown commands and actions that returned early.
            UpdateIsAllStart();
        }

        private void UpdateIsAllStart()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // True when any room's status passes roomService.IsStart with both flags true; an
                // empty list gives false.
                isAllStart = roomList.Any(p => roomService.IsStart(p.Status, true, true));
                TriggerPropertyChanged(nameof(IsAllStart));
            });
        }
        
        /// <summary>
        /// 发送MessageBox
        /// </summary>
        private void SendMessageBox()
        {
            // Fixed warning text shown when rooms are edited from the OBS side.
            var message = "您是蓝鲸电商助手专业VIP，请在电商助手中设置房间信息，操作更简洁。为防止出错，VIP用户暂停通过OBS操作房间。";
            var data = new Dictionary<string, object>()
            {
                { "cmd", "MessageBox" },
                { "title", "警告" },
                { "message", message }
            };

            // Serialized with Json.NET into an object with cmd, title and message keys, e.g.
            // {"cmd":"MessageBox","title":…,"message":…}, and sent back through the dispatcher.
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(data);
            
            multiPushDispactcher.Send(json);
        }

        #region 绑定属性。
        
        /// <summary>
        /// Returns the live collection itself, so bindings can follow its CollectionChanged events
        /// rather than a copy.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public IEnumerable<IMultiPushRoom> RoomList => roomList;
        
        /// <summary>
        /// 一键检查直播间命令。
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ICommand CheckLiveRoom { get; }

        /// <summary>
        /// 直播间数量。
        /// </summary>
        [Obfuscation(Exclude = true)]
        public int PlatFormCount => roomList.Count;

        /// <summary>
        /// 是否有一个直播间在进行中
        /// </summary>
        [Obfuscation(Exclude = true)]
        public bool IsAllStart => isAllStart;

        #endregion 
    }
}
