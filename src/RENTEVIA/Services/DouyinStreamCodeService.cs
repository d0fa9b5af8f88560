/*
 * Keeps one stream-code session per user for rooms configured on the DouYin platform, and opens
 * the stream-code and unauthorized-tip windows. At construction it walks the room config and
 * matches each DouYin room to a live room in the manager by stream id. It builds room info from
 * that live room's user info and profile, then adds it as a session. Sessions are keyed by user
 * id: adding a session for a user who already has one only replaces that session's room info.
 * Connect, Close and UpdateRoom find the session by user id and do nothing, or return null, when
 * none exists.
 */
using Autofac;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Windows;

namespace RENTEVIA.Services
{
    [Calabash.Common.Inject(Calabash.Common.LifetimeType.Singleton)]
    class DouyinStreamCodeService : Abstract.IDouyinStreamCodeService
    {
        private readonly RENTEVIA.Abstract.IAuthority authority;
        private readonly Calabash.Common.IMessageBus messageBus;
        private readonly LiveTool.Interface.ILiveModule liveModule;
        private readonly RENTEVIA.Abstract.IMultiPushRoomProvider roomProvider;
        private readonly RENTEVIA.Abstract.IMultiPushLiveRoomManager roomManager;
        /// <summary>
        /// Sessions kept by AddSession, at most one per user id; each one's live data event is
        /// forwarded to the message bus.
        /// </summary>
        private List<RENTEVIA.Abstract.DouyinStreamCodeSession> sessionList = new List<RENTEVIA.Abstract.DouyinStreamCodeSession>();
        public Abstract.MultiPushPlatForm PlatForm => Abstract.MultiPushPlatForm.DouYin;

        public DouyinStreamCodeService(Abstract.IAuthority authority, Calabash.Common.IMessageBus messageBus, LiveTool.Interface.ILiveModule liveModule,
            Abstract.IMultiPushRoomProvider roomProvider,Abstract.IMultiPushLiveRoomManager roomManager)
        {
            this.authority= authority;
            this.messageBus= messageBus;
            this.liveModule= liveModule;
            this.roomProvider= roomProvider;
            this.roomManager= roomManager;
            InitSession();
        }

        /// <summary>
        /// Builds a session for each DouYin room in the config. Rooms with no live room of the same
        /// stream id are skipped. Delay is parsed from the stream's text value, so "3" gives 3.
        /// </summary>
        private void InitSession()
        {
            var liveRooms = roomProvider.Config.RoomsConfig
                .ToList().Where(x => x.PlatForm == Abstract.MultiPushPlatForm.DouYin)
                .ToList();

            liveRooms.ForEach(x =>
            {
                var room = roomManager.LiveRoomCollection.FirstOrDefault(room => room.LiveRoomPlatForm.Id == x.Stream.Id);
                if (room == null) return;

                RENTEVIA.Abstract.DouyinStreamCodeSession session = new Abstract.DouyinStreamCodeSession();
                Abstract.DouyinRoomInfo douyinRoomInfo = new Abstract.DouyinRoomInfo
                {
                    UserID = room.LiveRoomUserInfo?.UserId,
                    RoomID = room.LiveRoomUserProfile?.RoomId,
                    StreamID = room.LiveRoomUserProfile?.StreamId,
                    CookieList = ParseCookies(room.LiveRoomUserInfo?.Cookies),
                    RoomTitle = x.Stream.Name
                };
                // The profile is read as the DouYin-specific profile so that its main and sub
                // category ids and live mode can be copied.
                Abstract.IMultiPushDoyuinLiveRoomProfile liveRoomProfile = room.LiveRoomUserProfile as Abstract.IMultiPushDoyuinLiveRoomProfile;

                douyinRoomInfo.MainCategoryID = liveRoomProfile.MainCategory;
                douyinRoomInfo.SubCategoryID = liveRoomProfile.SubCategory;
                douyinRoomInfo.GetMode = liveRoomProfile.LiveMode;
                douyinRoomInfo.Delay = int.Parse(x.Stream.Delay);

                session.RoomInfo = douyinRoomInfo;
                AddSession(session);
            });
        }

        /// <summary>
        /// Splits a cookie string on ';', then splits each piece at its first '=' only, so a value
        /// may itself contain '='. Names are trimmed and values are kept as they are. For example,
        /// "a=1; b=x=y" gives cookie a with value 1 and cookie b with value x=y. Null or blank
        /// input gives an empty list.
        /// </summary>
        private List<Cookie> ParseCookies(string cookiesStr)
        {
            List<Cookie> result = new List<Cookie>();

            if (string.IsNullOrWhiteSpace(cookiesStr)) return result;

            cookiesStr.Split(';', StringSplitOptions.RemoveEmptyEntries).ToList()
                .ForEach(x =>
                {
                    var cookieItem = x.Split('=', 2);
                    Cookie cookie = new Cookie(cookieItem[0].Trim(), cookieItem[1]);
                    result.Add(cookie);
                });
            return result;
        }

        public void AddSession(Abstract.DouyinStreamCodeSession session)
        {
            if (session == null) return;

            // Matching is by user id only. On a repeat, the kept session takes the new room info
            // and the passed session object is not stored or subscribed.
            var existingSession = sessionList.FirstOrDefault(x => x.RoomInfo.UserID == session.RoomInfo.UserID);
            if (existingSession != null)
            {
                existingSession.RoomInfo = session.RoomInfo;
            }
            else
            {
                // Each live data event from the session is published on the message bus, so
                // listeners need no reference to sessions.
                session.OnDouyinLiveData += (o, e) =>
                {
                    messageBus.Publish(e);
                };

                sessionList.Add(session);
            }
        }

        /// <summary>
        /// Without the stream-code authority key, it shows the unauthorized-tip dialog over the
        /// main window and stops. Otherwise it opens the stream-code window, modal only when the
        /// config asks for it. A null config means modeless, no auto close, and owned by the main
        /// window. Exceptions thrown here are caught and dropped.
        /// </summary>
        public void OpenStreamCodeWindow(Abstract.WindowStartConfig windowStartConfig)
        {
            try
            {
                if (!authority.GetFunctionAuthorityByKey(Abstract.AuthorityModel.AuthorityKeys.DouyinStreamCode))
                {
                    var win = Calabash.UI.UIHelper.CreateWindow(liveModule, "charge/UnauthorizedTipWindow.xaml", "vm.assistant.rentevia.unauthorizedTip");
                    var context = win.DataContext;
                    (context as Abstract.IUnauthorizedTip).Title = "通知";
                    (context as Abstract.IUnauthorizedTip).AuthVersion = "抖音版";
                    win.Owner = Application.Current?.MainWindow;
                    win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    win.ShowDialog();
                    return;
                }


                Window window = Calabash.UI.UIHelper.CreateWindow(liveModule, "streamcode/douyinStreamCode.xaml", "vm.assistant.rentevia.douyinStreamCode");
                var streamCodeContext = window.DataContext as Abstract.IDouyinStreamCode;
                if (streamCodeContext != null)
                {
                    // The window closes itself after success only when AutoClose is set.
                    streamCodeContext.IsCompletedSuccessClose = windowStartConfig?.AutoClose ?? false;
                }
                window.Owner = windowStartConfig?.OwnerWindow ?? System.Windows.Application.Current.MainWindow;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                if (windowStartConfig?.IsModal == true)
                {
                    window.ShowDialog();
                    return;
                }

                window.Show();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Always modal and always set to close after success. The given room info is loaded into
        /// the window's view model before the window is shown.
        /// </summary>
        public void EditStreamCode(Abstract.WindowStartConfig windowStartConfig, Abstract.DouyinRoomInfo douyinRoomInfo)
        {
            Window window = Calabash.UI.UIHelper.CreateWindow(liveModule, "streamcode/douyinStreamCode.xaml", "vm.assistant.rentevia.douyinStreamCode");
            var streamCodeContext = window.DataContext as Abstract.IDouyinStreamCode;
            streamCodeContext.EditStreamCode(douyinRoomInfo);
            streamCodeContext.IsCompletedSuccessClose = true;
            window.Owner = windowStartConfig?.OwnerWindow ?? System.Windows.Application.Current.MainWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowDialog();
        }

        public void Connect(string userId)
        {
            var session = sessionList.FirstOrDefault(x => x.RoomInfo.UserID == userId);
            session?.Connect();
        }

        public void Close(string userId)
        {
            var session = sessionList.FirstOrDefault(x => x.RoomInfo.UserID == userId);
            session?.Close();
        }

        /// <summary>
        /// Asks the user's session to create a room from its current room info and returns the
        /// result. Returns null when no session has that user id.
        /// </summary>
        public Abstract.DouyinRoomInfo UpdateRoom(string userId)
        {
            var session = sessionList.FirstOrDefault(x => x.RoomInfo.UserID == userId);
            return session?.CreateRoom(session.RoomInfo);
        }
    }
}
