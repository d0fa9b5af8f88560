using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Calabash.Common;
using Calabash.Platform.Model;
using DanmuFeed;
using LiveTool.Interface.DataModels.Danmu;
using LiveTool.UI.ViewModels;
using Newtonsoft.Json.Linq;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages.DanmuService;
using Xilium.CefGlue;
using Xunit;

namespace RENTEVIA.Tests
{
    /// <summary>
    /// Live comments: rooms of the room service, the danmu component fed by the stand-in feed, and
    /// danmu pages on the real local server under the key "dianshangDanmu".
    /// </summary>
    public sealed class DanmuTests : IDisposable
    {
        private readonly HostFixture host = new HostFixture();
        private readonly IRoomService roomService;
        private readonly DanmuFeedFactory feed;

        public DanmuTests()
        {
            // As the host does at start: every handler of the local server registers itself.
            host.Resolve<IEnumerable<IWebSocketMessageHandler>>();
            roomService = host.Resolve<IRoomService>();
            feed = host.Resolve<DanmuFeedFactory>();
        }

        public void Dispose()
        {
            host.Dispose();
        }

        [Fact]
        public async Task PageOfAConnectedRoomGetsPlatformRoomOpenAndChatInOrder()
        {
            var (room, session) = ConnectRoom("Kuaishouapp", "1001");
            using var page = await Join(room.SessionId);
            using var stranger = await Join("no-such-session");
            await Bound(page, session);

            session.Emit(new Logger { Level = 1, Content = "not for the page" });
            session.Emit(new RoomOpenArgs { RoomInfo = new RoomInfo { RoomId = "1001", Title = "t" } });
            session.Emit(new ChatMessage { User = new User { Name = "viewer", Role = UserRole.观众 }, Content = "hello" });

            var platform = await Next(page);
            Assert.Equal("OnPlatformInfo", (string)platform["type"]);
            Assert.Equal("Kuaishouapp", (string)platform["data"]);
            var open = await Next(page);
            Assert.Equal("OnRoomOpen", (string)open["type"]);
            Assert.Equal("1001", (string)open["data"]["RoomInfo"]["RoomId"]);
            var chat = await Next(page);
            Assert.Equal("OnChatMessage", (string)chat["type"]);
            Assert.Equal("hello", (string)chat["data"]["Content"]);
            Assert.Equal("viewer", (string)chat["data"]["User"]["Name"]);

            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => stranger.ReceiveTextAsync(500));
        }

        [Fact]
        public async Task PageJoiningAnOpenRoomGetsTheSnapshotWithTheLatestValues()
        {
            var (room, session) = ConnectRoom("Jingdong", "2002");
            session.Emit(new RoomOpenArgs { RoomInfo = new RoomInfo { RoomId = "2002" }, AnchorInfo = new User { Name = "anchor" } });
            session.Emit(new PropertyValue { Type = PropertyType.UserOnline, Value = 5 });
            session.Emit(new PropertyValue { Type = PropertyType.UserOnline, Value = 8 });
            session.Emit(new GiveGiftMessage { GiftId = "g1", Count = 1 });

            using var page = await Join(room.SessionId);
            Assert.Equal("OnPlatformInfo", (string)(await Next(page))["type"]);
            var open = await Next(page);
            Assert.Equal("OnRoomOpen", (string)open["type"]);
            Assert.Equal("anchor", (string)open["data"]["AnchorInfo"]["Name"]);
            var value = await Next(page);
            Assert.Equal("OnPropertyValueChange", (string)value["type"]);
            Assert.Equal(8, (long)value["data"]["Value"]);

            session.Emit(new FollowMessage { User = new User { Name = "fan" } });
            var follow = await Next(page);
            Assert.Equal("OnFollowMessage", (string)follow["type"]);
        }

        [Fact]
        public void RemovingARoomFreesItsIndexAndDisconnectsIt()
        {
            var first = roomService.CreateRoom("DouYin");
            var second = roomService.CreateRoom("Taobao");
            var third = roomService.CreateRoom("Jingdong");
            Assert.Equal(new[] { 1, 2, 3 }, new[] { first.RoomIndex, second.RoomIndex, third.RoomIndex });
            second.RoomConnected = true;

            roomService.RemoveRoom(second);

            Assert.False(second.RoomConnected);
            Assert.Null(roomService.FindRoom(second.SessionId));
            Assert.Equal(2, roomService.CreateRoom("Kuaishouapp").RoomIndex);
            Assert.Equal(4, roomService.CreateRoom("Pinduoduo").RoomIndex);
        }

        [Fact]
        public void DouyinRoomIdWithSpacesAroundItConnectsTrimmed()
        {
            var room = roomService.CreateRoom("DouYin", " 7312345678 ");
            roomService.Connect(room);

            Assert.NotNull(WaitFor(() => feed.Find("DouYin", "7312345678")));
            Assert.Equal("7312345678", room.RoomId);
        }

        [Fact]
        public async Task ConsolePageHandsTaobaoCookiesAndThePinduoduoRoomToTheRooms()
        {
            var (taobao, taobaoSession) = ConnectRoom("Taobao", "3003");
            var (pdd, pddSession) = ConnectRoom("Pinduoduo", "https://mobile.yangkeduo.com/transac_virtual_card_pwd.html?k=1");
            Assert.Null(feed.Find("Pinduoduo", pdd.RoomId));
            var console = new ConsolePage { Handler = host.Resolve<IDanmuConsoleService>().GetLoadHandler() as CefLoadHandler };
            var browser = console.CreateBrowser("about:blank");

            console.Context.GetCookieManager(null).SetCookie("https://liveplatform.taobao.com/", new CefCookie { Name = "unb", Value = "42" });
            var taken = 0;
            host.Resolve<IMessageBus>().Subscre<DanmuServiceCookie>(e => Interlocked.Increment(ref taken), 0);
            // The sign-in page names the console only in its query: no cookies are taken there.
            browser.Deliver("https://login.taobao.com/member/login.jhtml?redirectURL=https%3A%2F%2Fliveplatform.taobao.com%2F", new byte[0], isNavigation: true);
            browser.Deliver("https://liveplatform.taobao.com/live/home/cargo-Analysis", new byte[0], isNavigation: true);

            var signedIn = WaitFor(() => feed.Find("Taobao", "3003") is DanmuFeedSession s && s != taobaoSession ? s : null);
            Assert.Equal("42", signedIn.Cookies["unb"]);
            Assert.False(taobaoSession.IsOpen);
            Assert.Equal("42", roomService.cookies["unb"]);
            Assert.Equal(1, taken);

            browser.Deliver("https://mobile.yangkeduo.com/live_room.html?room_id=777", new byte[0], isNavigation: true);

            Assert.Equal("777", pdd.RoomId);
            Assert.NotNull(feed.Find("Pinduoduo", "777"));
            Assert.Equal("3003", taobao.RoomId);
        }

        /// <summary>
        /// The console window's page: the console service's load handler on a context of its own.
        /// </summary>
        private sealed class ConsolePage : WebBrowser
        {
            public CefLoadHandler Handler;
            public readonly CefRequestContext Context = CefRequestContext.CreateContext(new CefRequestContextSettings(), null);

            protected override CefLoadHandler GetLoadHandler() => Handler;

            protected override CefRequestContext GetRequestContext() => Context;
        }

        /// <summary>
        /// A room created and connected as a manager does, and the feed session it opened.
        /// </summary>
        private (IRoomSession, DanmuFeedSession) ConnectRoom(string platformId, string roomId)
        {
            var room = roomService.CreateRoom(platformId, roomId);
            roomService.Connect(room);
            Assert.True(room.RoomConnected);
            return (room, roomId.StartsWith("http") ? null : WaitFor(() => feed.Find(platformId, roomId)));
        }

        private async Task<TestSocket> Join(string sessionId)
        {
            var socket = await host.ConnectAsync("dianshangDanmu");
            Assert.Equal("OnConnect", (string)JObject.Parse(await socket.ReceiveTextAsync())["type"]);
            await socket.SendTextAsync(new JObject { ["sessionId"] = sessionId }.ToString());
            return socket;
        }

        /// <summary>
        /// Binding answers nothing, so level-99 log lines (which the page gets) are emitted until
        /// one arrives.
        /// </summary>
        private static async Task Bound(TestSocket page, DanmuFeedSession session)
        {
            var received = page.ReceiveTextAsync();
            while (!received.IsCompleted)
            {
                session.Emit(new Logger { Level = 99, Content = "probe" });
                await Task.WhenAny(received, Task.Delay(50));
            }
            Assert.Equal("OnLogger", (string)JObject.Parse(await received)["type"]);
        }

        /// <summary>
        /// The next message, past the probes of <see cref="Bound"/>.
        /// </summary>
        private static async Task<JObject> Next(TestSocket page)
        {
            while (true)
            {
                var message = JObject.Parse(await page.ReceiveTextAsync());
                if ((string)message["type"] != "OnLogger" || (string)message["data"]["Content"] != "probe")
                {
                    return message;
                }
            }
        }

        private static T WaitFor<T>(Func<T> get) where T : class
        {
            for (var i = 0; i < 100; i++)
            {
                if (get() is T value)
                {
                    return value;
                }
                Thread.Sleep(50);
            }
            throw new TimeoutException();
        }
    }
}
