/*
 * Keeps the list of room sessions, gives each one a small reusable index, and connects rooms to
 * their live source. Cookies and room ids arrive as message bus events. New cookies refill the one
 * dictionary that every RoomSession holds, and then every room refreshes its info. A room id event
 * sets the id on rooms of one platform. A room whose id holds a certain link opens a console
 * window instead, and the next cookie or room id event closes it. FindRoom looks rooms up by
 * session id, and RemoveRoom frees the index for the next room.
 */
using Autofac;
using Calabash.Common;
using Calabash.LiveTool.TaobaoHistoryLive;
using Calabash.UI;
using Calabash.UI.Common;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages;
using RENTEVIA.Abstract.Messages.DanmuService;
using LiveTool.Abstract;
using LiveTool.Interface;
using LiveTool.Interface.DataModels.Common;
using LiveTool.Interface.Services;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;

namespace RENTEVIA.Services.DanmuServices
{
    [Inject(LifetimeType.Singleton)]
    class RoomService : IRoomService
    {
        private readonly IMessageBus eventEmitter;
        private readonly IDanmuSessionFactory danmuSessionFactory;
        private readonly ILiveModule liveModule;
        private readonly IReportService reportService;

        /// <summary>
        /// This one dictionary instance is handed to every RoomSession, so it is cleared and
        /// refilled in place, never replaced.
        /// </summary>
        Dictionary<string, object> IRoomService.cookies => cookies;
        private Dictionary<string, object> cookies = new Dictionary<string, object>();

        /// <summary>
        /// Slot i is true while room index i + 1 is in use; indexes start at 1.
        /// </summary>
        private List<bool> roomIndexList = new List<bool>();
        private ObservableCollection<IRoomSession> roomCollection = new ObservableCollection<IRoomSession>();
        /// <summary>
        /// True while a console window is shown, so that only one is open at a time.
        /// </summary>
        private bool DanmuConsoleWindowOpned = false;
        
        public RoomService(IMessageBus eventEmitter, IDanmuSessionFactory danmuSessionFactory, ILiveModule liveModule, IReportService reportService)
        {
            this.eventEmitter = eventEmitter;
            this.danmuSessionFactory = danmuSessionFactory;
            this.liveModule = liveModule;
            this.reportService = reportService;
            this.eventEmitter.Subscre<DanmuServiceCookie>((e) => {
                // Refilling in place keeps the instance each room already holds; each room then
                // reloads its info with the new cookies.
                cookies.Clear();
                foreach (var item in e.cookies)
                {
                    cookies.Add(item.Key, item.Value);
                }

                foreach (var item in roomCollection)
                {
                    item.UpdateRoomInfo();
                }
            }, 9999);

            this.eventEmitter.Subscre<DanmuServiceRoomId>((e) => {
                foreach (var item in roomCollection)
                {
                    // The id goes only to rooms of this one platform, and an empty id changes
                    // nothing.
                    if (!string.IsNullOrEmpty(e.RoomId) && item.PlatformId == "Pinduoduo")
                    {
                        item.RoomId = e.RoomId;
                        item.UpdateRoomInfo();
                    }
                }
            }, 9999);

            this.eventEmitter.Subscre<OpenDanmuConsoleWindow>(OnOpenDanmuConsoleWindow, 9999);

            DanmuConsoleWindowOpned = false;
        }
        public IRoomSession CreateRoom(string platformId, string roomId = "")
        {
            // Added to the collection before returning, so FindRoom and the bus handlers see the
            // room at once.
            RoomSession session = new RoomSession(GetRoomIndex(), cookies, danmuSessionFactory,eventEmitter,liveModule,reportService);
            session.PlatformId = platformId;
            session.RoomId = roomId;
            roomCollection.Add(session);
            return session;
        }



        /// <summary>
        /// Each call creates the window; one that is not shown is closed at once. The shown window
        /// adds two bus subscriptions, removed when it closes. Receiving cookies, or a non-empty
        /// room ID, closes the window that was shown.
        /// </summary>
        private void OnOpenDanmuConsoleWindow(OpenDanmuConsoleWindow obj)
        {
            try
            {
                // Window work runs on the UI thread, because this event is published from
                // Connect's background task. Exceptions raised inside come back through Invoke and
                // are swallowed by the outer catch.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var win = UIHelper.CreateWindow(liveModule, "danmu/DanmuConsoleWindow.xaml", "vm.assistant.rentevia.taobaoDanmuConsoleWindow");
                    (win.DataContext as IDanmuConsoleWindow).Urll = obj.Url;
                    win.Owner = Application.Current.MainWindow;
                    // Declared before the Closed handler so that it can unsubscribe the delegates
                    // assigned further down.
                    Action<DanmuServiceCookie> onCookie = null;
                    Action<DanmuServiceRoomId> onRoomId = null;
                    if (!DanmuConsoleWindowOpned)
                    {
                        win.Closed += (object sender, EventArgs e) =>
                        {
                            DanmuConsoleWindowOpned = false;
                            eventEmitter.Desubscre(onCookie);
                            eventEmitter.Desubscre(onRoomId);
                        };
                        win.Show();
                        DanmuConsoleWindowOpned = true;
                    }
                    else
                    {
                        win.Close();
                        return;
                    }
                    // Assigning inside the call keeps the exact delegate instance that Desubscre
                    // removes when the window closes.
                    eventEmitter.Subscre<DanmuServiceCookie>(onCookie = (e) =>
                    {
                        if (win != null)
                        {
                            // Closing goes back through the dispatcher because this bus event may
                            // arrive on a non-UI thread.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                win.Close();
                            });
                        }
                    }, 9999);

                    eventEmitter.Subscre<DanmuServiceRoomId>(onRoomId = (e) =>
                    {
                        if (win != null && !string.IsNullOrEmpty(e.RoomId))
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                win.Close();
                            });
                        }
                    }, 9999);
                });
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns the lowest free index, reusing a freed slot before growing. Example: slots
        /// [true, false, true] give 2 and mark slot 1 used; if all three are used, a fourth slot is
        /// added and 4 is returned.
        /// </summary>
        private int GetRoomIndex()
        {
            if (roomIndexList.Count != 0)
            {
                for (int i = 0; i < roomIndexList.Count; i++)
                {
                    if (roomIndexList[i] == false)
                    {
                        roomIndexList[i] = true;
                        return i + 1;
                    }
                }
            }
            roomIndexList.Add(true);
            return roomIndexList.Count;
        }

        public void RemoveRoom(IRoomSession roomSession)
        {
            // Indexes are 1-based, so slot index - 1 is freed. A room whose slot lies past the
            // list end is left in the collection, still connected.
            int index = roomSession.RoomIndex - 1;
            if (roomIndexList.Count > index)
            {
                roomIndexList[index] = false;
                this.Disconnect(roomSession);
                roomCollection.Remove(roomSession);
            }
        }


        public void Connect(IRoomSession roomSession)
        {
            // The flag is set at once, before the background lookup finishes, and even when the
            // room id is empty.
            roomSession.RoomConnected = true;
            // The lookup runs off the caller's thread because link resolution makes a blocking
            // HTTP request.
            Task.Run(() =>
            {
                if (!string.IsNullOrEmpty(roomSession.RoomId))
                {
                    if (roomSession.PlatformId == "DouYin")
                    {
                        // The stored id is replaced by the resolved one, which is empty when
                        // resolution fails.
                        roomSession.RoomId = DouyinUrlProcess(roomSession.RoomId);
                        roomSession.UpdateRoomInfo();
                    }
                    else if (roomSession.PlatformId == "Pinduoduo")
                    {
                        // An id holding this link opens the console window instead of loading room
                        // info. The next room id event from the bus then sets the id on rooms of
                        // this platform.
                        if (roomSession.RoomId.Contains("mobile.yangkeduo.com/transac_virtual_card_pwd.html"))
                        {
                            eventEmitter.Publish(new OpenDanmuConsoleWindow(roomSession.RoomId));
                        }
                        else
                        {
                            roomSession.UpdateRoomInfo();
                        }
                    }
                    else
                    {
                        roomSession.UpdateRoomInfo();
                    }
                }
            });
        }

        public void ConnectWithDanmuWindow(IRoomSession roomSession, string windowTitle = "")
        {
            // Unlike Connect, only rooms of one platform with a non-empty id get a window; other
            // rooms are just marked connected.
            roomSession.RoomConnected = true;
            Task.Run(() =>
            {
                if (!string.IsNullOrEmpty(roomSession.RoomId) && roomSession.PlatformId == "DouYin")
                {
                    // The parent is looked up before the new window exists, so it is another
                    // room's window.
                    roomSession.OpenDanmuWindow(GetDanmuFatherWindow(), windowTitle);
                    roomSession.UpdateRoomInfo();
                }
            });
        }

        /// <summary>
        /// Scans from the newest room back, so the most recently added room with an open window is
        /// the parent. Null makes OpenDanmuWindow fall back to the main window.
        /// </summary>
        private Window GetDanmuFatherWindow()
        {
            for(int i = roomCollection.Count - 1; i >= 0; i--)
            {
                if (roomCollection[i].DanmuWindow != null)
                    return roomCollection[i].DanmuWindow;
            }
            return null;
        }



        /// <summary>
        /// Follows redirects on an http link and returns the last path segment. A segment of "404",
        /// or any failure, gives an empty string. Input that is not a link is returned trimmed.
        /// </summary>
        private string DouyinUrlProcess(string text)
        {
            string id = text.Trim();
            try
            {
                if (id.StartsWith("http"))
                {
                    //可能是个完整的链接，手动解析
                    HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(id);
                    req.Method = "GET";
                    string[] segments;
                    // The response URI is the address after redirects, so the id is taken from
                    // where the link ends up. Example: a final path /live/123 gives 123.
                    using (var response = req.GetResponse())
                        segments = response.ResponseUri.AbsolutePath.Split('/');
                    // A trailing slash leaves an empty last segment, so such a link yields an
                    // empty id.
                    id = segments[segments.Length - 1];
                    if (id == "404")
                    {
                        return "";
                    }
                    else
                    {
                        return id;
                    }
                }
                else
                {
                    return id;
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        public void Disconnect(IRoomSession roomSession)
        {
            // Only clears the flag; the session and its component stay in place.
            roomSession.RoomConnected = false;
        }


        public IRoomSession FindRoom(string sessionId)
        {
            // Linear search. The first session with a matching id wins, and null means no such
            // room.
            foreach (var item in roomCollection)
            {
                if(item.SessionId == sessionId)
                {
                    return item;
                }
            }
            return null;
        }


        IEnumerable<IRoomSession> IRoomService.RoomCollection => roomCollection;
    }
}
