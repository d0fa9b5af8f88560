/*
 * Turns the room-manager UI commands into multi-push room actions: adding, editing and deleting
 * rooms, editing a code, opening a browser window for a room's platform, and starting or stopping
 * pushes. Setup binds each command name to a handler, and the handlers read the room list from the
 * room provider each time they need it. Start and stop requests go to the room service. The OBS
 * connection status comes from the provider's event, which the constructor subscribes to, and is
 * kept in a field so OnStart can decide whether to start at once or connect first. Authority
 * checks come before adding a second room and before starting pushes.
 */
using Calabash.Common;
using Calabash.UI.Common;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages;
using RENTEVIA.UI.ViewModels;
using LiveTool.Common;
using LiveTool.Interface;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Calabash.UI;

namespace RENTEVIA.UI.Commands
{
    [Inject(LifetimeType.Singleton)]
    class RoomManagerCommandConsumer : CommandConsumer
    {
        readonly ICalabashModule module;
        IMessageBoxHelper messageBoxHelper;
        /// <summary>
        /// Holds the status from the last ObsStatusChanged event. Until the first event arrives it
        /// holds the enum's default value.
        /// </summary>
        MultiPushObsStatus obsStatus;

        readonly IMultiPushRoomProvider roomProvider;
        readonly IObsServiceProvider obsServiceProvider;
        readonly IMultiPushRoomService roomService;
        readonly IMultiPushAuthorityService multiPushAuthority;
        readonly IAudioController audioController;
        readonly ICameraHelper cameraHelper;
        readonly ILogger logger;


        /// <summary>
        /// The live module is stored as the ICalabashModule that UIHelper.CreateWindow needs to
        /// build every window opened here.
        /// </summary>
        public RoomManagerCommandConsumer(ILiveModule liveModule, IMessageBoxHelper messageBoxHelper, IMultiPushRoomProvider roomProvider
            , IObsServiceProvider obsServiceProvider, ICameraHelper cameraHelper, IMultiPushRoomService roomService, IMultiPushAuthorityService multiPushAuthority 
            , IAudioController audioController)
        {
            this.module = liveModule;
            this.messageBoxHelper = messageBoxHelper;
            this.roomProvider = roomProvider;
            this.obsServiceProvider = obsServiceProvider;
            this.roomService = roomService;
            this.multiPushAuthority = multiPushAuthority;
            this.audioController = audioController;
            this.cameraHelper = cameraHelper;
            obsServiceProvider.ObsStatusChanged += ObsConnectStatusChanged;
        }

        /// <summary>
        /// The strings are the command keys that route each executed command to its handler.
        /// </summary>
        protected override void Setup()
        {
            Add("RoomManagerAdd", OnAdd);
            Add("RoomManagerDelete", OnDelete);
            Add("RoomManagerEdit", OnEdit);
            Add("RoomManagerEditCode", OnEditCode);
            Add("RoomManagerStart", OnStart);
            Add("RoomManagerCheckLiveRoom", OnCheckLiveRoom);
        }

        /// <summary>
        /// Opens a non-modal browser window owned by the main window for a room parameter, and does
        /// nothing for any other parameter. Platforms other than DouYin and TaoBao get an empty
        /// Url.
        /// </summary>
        private void OnCheckLiveRoom(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is MultiPushRoom room)
            {
                var url = room.PlatForm switch
                {
                    MultiPushPlatForm.DouYin => "https://buyin.jinritemai.com/dashboard/live/control",
                    MultiPushPlatForm.TaoBao => "https://liveplatform.taobao.com/live/addLive.htm",
                    _ => ""
                };
                var window = UIHelper.CreateWindow(module, "web_browser_window.xaml");
                var model = new MultiPushCheckLiveRoom
                {
                    Url = url,
                    Title = room.Stream.Name
                };
                window.DataContext = model;
                window.Owner = Application.Current.MainWindow;
                window.Show();
            }
        }

        void ObsConnectStatusChanged(object sender, MultiPushObsStatus e)
        {
            obsStatus = e;
        }

        /// <summary>
        /// The parameter is a room, false (stop all) or anything else (start all). The order of
        /// steps is: a general authority check when there are several rooms, then a per-platform
        /// check, then a prompt to add a room if there are none, then stop or start.
        /// </summary>
        void OnStart(object sender, ExecutedRoutedEventArgs e)
        {
            // Having more than one room needs the general (None-platform) authority, and a refusal
            // ends the command.
            if (RoomList.Count > 1 && !multiPushAuthority.Authority(new WindowStartConfig(true, Application.Current.MainWindow, false), MultiPushPlatForm.None))
            {
                return;
            }            
            var obj = e.Parameter;
            // Returns true when the start must be blocked. For example, if Douyin is unauthorised
            // and the parameter is a stopped Douyin room, the authority dialog runs, and a refusal
            // returns true. If the parameter is a Taobao room, the platforms differ and the result
            // is false.
            bool Authority(MultiPushPlatForm platform)
            {
                var checkRoom = false;

                // A false bool parameter means "stop all", so no room is checked; a room parameter
                // wins; otherwise ("start all") the first room on the given platform is checked.
                var room = obj is bool b && !b ? null : obj is MultiPushRoom l ? l : RoomList.FirstOrDefault(p => p.PlatForm == platform);
                // A room that is already started skips the check, because this command will stop
                // it.
                if (room != null && room.PlatForm == platform && !roomService.IsStart(room.Status))
                {
                    checkRoom = !multiPushAuthority.Authority(new WindowStartConfig(true, Application.Current.MainWindow, false), platform);
                }
                return checkRoom;
            }
            
            // Only the first unauthorised platform is checked, with Douyin taking priority over
            // Taobao; with both authorised, no per-platform check runs.
            var checkPlatform = multiPushAuthority switch
            {
                _ when !multiPushAuthority.IsDouyinAuthority => MultiPushPlatForm.DouYin,
                _ when !multiPushAuthority.IsTaobaoAuthority => MultiPushPlatForm.TaoBao,
                _ => MultiPushPlatForm.None
            };
            if (checkPlatform != MultiPushPlatForm.None && Authority(checkPlatform))
            {
                return;
            }

            // If there are no rooms, the platform check above found nothing. OnAdd is passed nulls
            // because it ignores its arguments, and with zero rooms it skips its own authority
            // check.
            if (RoomList.Count == 0)
            {
                if (messageBoxHelper.Show(Application.Current.MainWindow, "房间未添加，点击确定来添加直播间", "提示", MessageBoxButton.OK) == MessageBoxResult.OK)
                {
                    OnAdd(null, null);
                }
                return;
            } 

            // Each missing device asks for confirmation, and any answer except Yes cancels. A room
            // parameter starts only that room; true or any other value starts all rooms.
            void StartRooms()
            {
                if (cameraHelper.Actived ==  false)
                {
                    if (messageBoxHelper.Show(Application.Current.MainWindow, "未检测到摄像头，是否要无摄像头直播？", "提示",
                        MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                    {
                        return;
                    }
                }

                if (audioController.AuxAudioDevice.Disabled)
                {
                    if (messageBoxHelper.Show(Application.Current.MainWindow, "未检测到麦克风，是否要静音开播？", "提示",
                        MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                    {
                        return;
                    }
                }
                 
                if (obj is MultiPushRoom room)
                {
                    roomService.Send(MultiPushCommand.Start, room);
                }
                else
                {
                    roomService.Send(MultiPushCommand.Start);
                }
            };

            // Stopping is refused when no room is started. A single room is also refused while it
            // is Stopping or Connecting, and the user gets a message instead.
            void StopRooms()
            {
                if (RoomList.Any(item => roomService.IsStart(item.Status)) == false)
                {
                    messageBoxHelper.Show(Application.Current.MainWindow, "没有房间在开播", "提示", MessageBoxButton.OK);
                    return;
                }
                
                if (obj is MultiPushRoom room)
                {
                    if (room.Status == MultiPushStreamPushStatus.Stopping)
                    {
                        messageBoxHelper.Show(Application.Current.MainWindow, "房间正在关播，请等待", "提示", MessageBoxButton.OK);
                        return;
                    }

                    if (room.Status == MultiPushStreamPushStatus.Connecting)
                    {
                        messageBoxHelper.Show(Application.Current.MainWindow, "请等待连接结束", "提示", MessageBoxButton.OK);
                        return;
                    }

                    roomService.Send(MultiPushCommand.Stop, room);
                }
                else
                {
                    roomService.Send(MultiPushCommand.Stop);
                }
            }

            // A started room makes this command a stop, while a room that is not started falls
            // through to be started.
            if (obj is MultiPushRoom o && roomService.IsStart(o.Status) )
            {
                StopRooms(); 
                return;
            }

            if (obj is bool start && start == false)
            {
                StopRooms();
                return;
            }

            // If OBS is already connected, the rooms start at once. Otherwise a connection is
            // tried first.
            if (obsStatus == MultiPushObsStatus.Connected)
            {
                StartRooms();
                return;
            }

            // A refused connection drops the start silently; a failed attempt shows its error.
            obsServiceProvider.TryConnectedObs().ContinueWith(p =>
            {
                if (p.IsFaulted)
                {
                    // GetBaseException unwraps the AggregateException on the faulted task. The
                    // message box must run on the dispatcher because this continuation is off the
                    // UI thread.
                    Application.Current.Dispatcher.Invoke(() => messageBoxHelper.Show(Application.Current.MainWindow, p.Exception.GetBaseException().Message, "提示", MessageBoxButton.OK));
                    return;
                }
                if (p.Result)
                {
                    // This runs on a pool thread, so the wait does not block the UI;
                    // StartRooms shows dialogs and must be marshalled back to the dispatcher.
                    Thread.Sleep(1500);
                    Application.Current.Dispatcher.Invoke(() => StartRooms());
                }
            });
        }

        /// <summary>
        /// Opens the code editor as a modal dialog centred on the main window. Its view model is
        /// chosen by the third argument.
        /// </summary>
        void OnEditCode(object sender, ExecutedRoutedEventArgs e)
        {
            var window = UIHelper.CreateWindow(module, "multipush/codeEdit.xaml", "vm.assistant.rentevia.multiPushCodeEdit");
            window.Owner = Application.Current.MainWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowDialog();
        }

        /// <summary>
        /// Editing a room that is pushing is refused. Unlike OnAdd, the editor gets the configured
        /// rooms and the existing room, with the flag set to true.
        /// </summary>
        void OnEdit(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is MultiPushRoom room)
            {
                if (roomService.IsStart(room.Status))
                {
                    messageBoxHelper.Show(Application.Current.MainWindow, "正在推流，请停止后再操作", "提示", MessageBoxButton.OKCancel);
                    return;
                }                
                var window = UIHelper.CreateWindow(module, "multipush/platformEdit.xaml", "vm.assistant.rentevia.multiPushPlatformEdit");
                var model = window.DataContext as MultiPushPlatformEdit;
                model.SetPlatform(roomProvider.Config.RoomsConfig, room,true);
                window.Owner = Application.Current?.MainWindow;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // Disposing the model on Closing ties its lifetime to the window, and ShowDialog
                // blocks until that happens.
                window.Closing += (s, a) => ((System.IDisposable)model).Dispose();
                window.ShowDialog();
            }
        }

        /// <summary>
        /// A room that is pushing can't be deleted, and the user must confirm with OK before
        /// anything is removed.
        /// </summary>
        void OnDelete(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is MultiPushRoom room)
            {
                if (roomService.IsStart(room.Status))
                {
                    messageBoxHelper.Show(Application.Current.MainWindow, "正在推流，请停止后再操作", "提示", MessageBoxButton.OKCancel);
                    return;
                }
                
                 if (messageBoxHelper.Show(Application.Current.MainWindow, "您确认删除选中的房间吗？", "提示", MessageBoxButton.OKCancel) ==
                     MessageBoxResult.OK)
                 {
                     // The match is by stream name, not by reference, so the listed instance is
                     // the one removed. If several rooms share a name, only the first is removed.
                     var listedRoom = RoomList.FirstOrDefault(item => item.Stream.Name == room.Stream.Name);
                     if (listedRoom != null)
                     {
                         roomProvider.Remove(listedRoom);
                     }
                 }
            }
        }

        /// <summary>
        /// The first room can be added freely. Once there is at least one room, the general
        /// authority must allow it, for example 0 rooms means no check and 1 room means a check.
        /// </summary>
        void OnAdd(object sender, ExecutedRoutedEventArgs e)
        {
            if (RoomList.Count >= 1)
            {
                if (!multiPushAuthority.Authority(new WindowStartConfig(true, Application.Current?.MainWindow, false), MultiPushPlatForm.None))
                {
                    return;
                }
            }
            var window = UIHelper.CreateWindow(module, "multipush/platformEdit.xaml", "vm.assistant.rentevia.multiPushPlatformEdit");
            var model = window.DataContext as MultiPushPlatformEdit;
            // A fresh MultiPushRoom and the flag false put the shared editor in add mode, with the
            // current room list as context.
            model.SetPlatform(RoomList, new MultiPushRoom(), false);
            window.Owner = Application.Current?.MainWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.Closing += (s, a) => ((System.IDisposable)model).Dispose();
            window.ShowDialog();
        }

        /// <summary>
        /// Each access makes a new list copy of the provider's view. OnStart reads it several
        /// times, and every read sees the rooms as they are at that moment.
        /// </summary>
        public List<IMultiPushRoom> RoomList => roomProvider.RoomListView.ToList();
    }
}
