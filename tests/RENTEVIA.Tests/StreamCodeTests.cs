using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Calabash.Common;
using LiveTool.UI.ViewModels;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages;
using RENTEVIA.Abstract.NetworkDTO;
using RENTEVIA.Network;
using RENTEVIA.Services;
using RENTEVIA.UI.ViewModels;
using Xilium.CefGlue;
using Xunit;

namespace RENTEVIA.Tests
{
    /// <summary>
    /// Stream keys and replay download: the program's handlers, as the container joins them, fed
    /// by the stand-in engine with what the platforms' pages answer.
    /// </summary>
    public sealed class StreamCodeTests : IDisposable
    {
        private readonly HostFixture host = new HostFixture();
        private readonly IMessageBus bus;

        public StreamCodeTests()
        {
            bus = host.Resolve<IMessageBus>();
        }

        public void Dispose() => host.Dispose();

        /// <summary>
        /// A browser view model whose page uses the given handler, as the views create it.
        /// </summary>
        private sealed class Page : WebBrowser
        {
            private readonly CefRequestHandler handler;

            public Page(object handler)
            {
                this.handler = handler as CefRequestHandler;
            }

            protected override CefRequestHandler GetRequestHandler() => handler;
        }

        private List<T> Collect<T>()
        {
            var list = new List<T>();
            bus.Subscre<T>(list.Add, 1);
            return list;
        }

        [Fact]
        public void KuaishouAccountPage_PassesUnchangedThroughTheFilter_AndGivesAppIdAndToken()
        {
            var service = host.Resolve<IKuaishouStreamCodeService>();
            var handler = (IKuaishouStreamCodeRequestHandler)service.GetRequestHandler();
            var read = 0;
            handler.AccountRead += (s, e) => read++;
            var browser = new Page(handler).CreateBrowser(null);
            var body = Encoding.UTF8.GetBytes("{\"result\":1,\"data\":{\"app_id\":\"ks-app-771\",\"access_token\":\"ChFrdWFpc2hvdS5v\\/cGVu+token==\"}}");

            // Elsewhere nothing is read; on the account page the response is read in 16-byte buffers.
            browser.Deliver("https://other.example/kuaishou/api", body, isNavigation: true);
            Assert.Equal(0, read);
            browser.Deliver("http://taobao-assistant.dormelor.com/kuaishou/Account", Encoding.UTF8.GetBytes("<html></html>"), isNavigation: true);
            var passed = browser.Deliver("http://taobao-assistant.dormelor.com/api/kuaishou/token", body, bufferSize: 16);

            Assert.Equal(body, passed);
            Assert.Equal(1, read);
            Assert.Equal(("ks-app-771", "ChFrdWFpc2hvdS5v/cGVu+token=="), (handler.AppId, handler.AccessToken));
        }

        [Fact]
        public void TaobaoConsole_PublishesStreamUrlAndKey_AndTheLiveRoomReportsItsChannel()
        {
            var codes = Collect<TaobaoStreamLiveCode>();
            var service = host.Resolve<ITaobaoStreamCodeService>();
            var liveRoom = (WebBrowser)host.Resolve<ITaobaoStreamCodeLiveRoomInfoWeb>();
            var liveRoomBrowser = liveRoom.CreateBrowser(null);
            var console = new Page(service.GetRequestHandler()).CreateBrowser("https://liveplatform.taobao.com/");

            console.Deliver("https://liveplatform.taobao.com/api/live/escaped", Encoding.UTF8.GetBytes("{\"liveUrl\":\"https://m.taobao.example/live?id=1&amp;type=508\"}"));
            Assert.Null(liveRoomBrowser.GetMainFrame().Url);
            console.Deliver("https://liveplatform.taobao.com/api/live/push", Encoding.UTF8.GetBytes(
                "{\"pushUrl\":\"rtmp:\\/\\/livepush.taobao.example\\/mediaplatform\\/7788?auth_key=1700-0-0-ab\\u0026ali=1\",\"liveUrl\":\"https://m.taobao.example/live?id=7788\"}"), bufferSize: 32);

            var code = Assert.Single(codes);
            Assert.True(code.IsSuccess);
            Assert.Equal(("rtmp://livepush.taobao.example/mediaplatform", "7788?auth_key=1700-0-0-ab&ali=1"), (code.LiveUrl, code.LiveCode));
            Assert.Equal("https://m.taobao.example/live?id=7788", liveRoomBrowser.GetMainFrame().Url);

            liveRoomBrowser.Deliver("https://m.taobao.example/api/room", Encoding.UTF8.GetBytes("{\"accountId\":\"42\",\"channel\":3,\"column\":\"7\"}"));
            var network = host.Resolve<NetworkService>();
            Assert.Contains(network.Sent.OfType<LiveInfoForSH_Taobao>(), x => x.accountid == "42" && x.type == "3_7");
        }

        [Fact]
        public async Task DouyinAccounts_GetTheirOwnSessionsAndKeys_AndA30003RestartSavesTheNewKey()
        {
            // A stored room's cookies are parsed into the session the service builds for it.
            var config = new MultiPushConfig();
            var stored = new MultiPushRoom { PlatForm = MultiPushPlatForm.DouYin };
            stored.Stream.Delay = "3";
            config.Update(stored);
            var storedLive = new MultiPushLiveRoom();
            storedLive.Update(new MultiPushLiveRoomUserInfo { UserId = "dy-1", Cookies = "sessionid=abc; ttwid=1|x=y;" });
            storedLive.Update(new MultiPushLiveRoomPlatForm { Id = stored.Stream.Id, PlatForm = MultiPushPlatForm.DouYin });
            storedLive.Update(new MultiPushDoyuinLiveRoomProfile { RoomId = "r1", StreamId = "s1", MainCategory = "416", SubCategory = "1124" });
            var kept = new DouyinStreamCodeService(host.Resolve<IAuthority>(), bus, host.Resolve<LiveTool.Interface.ILiveModule>(),
                new Rooms(config), new LiveRooms(storedLive)).UpdateRoom("dy-1");
            Assert.Equal(new[] { ("sessionid", "abc"), ("ttwid", "1|x=y") }, kept.CookieList.Select(c => (c.Name, c.Value)));
            Assert.Equal(("416", "1124", 3), (kept.MainCategoryID, kept.SubCategoryID, kept.Delay));

            // Two Douyin sign-ins, as the key window confirms them, in a program with its own multi-push files.
            using var multiPush = new MultiPushHost();
            var app = multiPush.Host;
            var douyin = app.Resolve<IDouyinStreamCodeService>();
            app.Resolve<IMultiPushRoomService>();
            var sessions = new[] { "alpha", "beta" }.Select(cookie =>
            {
                var session = new DouyinStreamCodeSession();
                session.RoomInfo = session.CreateRoom(new DouyinRoomInfo { CookieList = new List<Cookie> { new Cookie("sessionid", cookie) }, RoomTitle = "room " + cookie, Delay = 2 });
                douyin.AddSession(session);
                return session;
            }).ToList();
            var (a, b) = (sessions[0].RoomInfo, sessions[1].RoomInfo);
            Assert.NotEqual(a.UserID, b.UserID);
            Assert.NotEqual(a.LiveCode, b.LiveCode);
            Assert.Equal(("room alpha", "room beta"), (douyin.UpdateRoom(a.UserID).RoomTitle, douyin.UpdateRoom(b.UserID).RoomTitle));

            // Douyin ends the pushing room with 30003: a new room is opened and its key saved.
            var room = new MultiPushRoom { PlatForm = MultiPushPlatForm.DouYin, Status = MultiPushStreamPushStatus.Start };
            (room.Stream.Path, room.Stream.Key) = (a.LiveUrl, a.LiveCode);
            var rooms = app.Resolve<IMultiPushRoomProvider>();
            rooms.Update(room);
            rooms.RoomListView = new List<IMultiPushRoom> { room };
            var live = new MultiPushLiveRoom();
            live.Update(new MultiPushLiveRoomUserInfo { UserId = a.UserID, Cookies = "sessionid=alpha;" });
            live.Update(new MultiPushLiveRoomPlatForm { Id = room.Stream.Id, PlatForm = MultiPushPlatForm.DouYin });
            live.Update(new MultiPushDoyuinLiveRoomProfile { RoomId = a.RoomID, StreamId = a.StreamID });
            app.Resolve<IMultiPushLiveRoomManager>().Update(live);
            sessions[0].Report(30003, "stream expired");

            var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Calabash", "Rentevia", "MultiPush", "multipushconfig.json");
            for (var i = 0; i < 100 && !(room.Stream.Key != a.LiveCode && MultiPushTests.Saved(file).Contains(room.Stream.Key)); i++)
            {
                await Task.Delay(50);
            }
            Assert.Contains(room.Stream.Key, MultiPushTests.Saved(file));
            Assert.DoesNotContain(a.LiveCode, MultiPushTests.Saved(file));
            Assert.StartsWith("rtmp://", room.Stream.Path);
        }

        private sealed class Rooms : IMultiPushRoomProvider
        {
            public Rooms(IMultiPushConfig config) => Config = config;
            public IMultiPushConfig Config { get; }
            public IEnumerable<IMultiPushRoom> RoomListView { get; set; }
            public void Update(IMultiPushAudioCode audioCode) { }
            public void Update(IMultiPushVedioCode vedioCode) { }
            public void Update(IMultiPushRoom room) { }
            public void Remove(IMultiPushRoom room) { }
            public bool Exist(string name) => false;
        }

        private sealed class LiveRooms : IMultiPushLiveRoomManager
        {
            public LiveRooms(params IMultiPushLiveRoom[] rooms) => LiveRoomCollection = rooms;
            public IEnumerable<IMultiPushLiveRoom> LiveRoomCollection { get; }
            public bool Exist(string userid) => false;
            public void Update(IMultiPushLiveRoom liveroom) { }
            public void Delete(string liveroomid) { }
        }

        [Fact]
        public async Task CookieVisitor_CompletesWithNoCookies_AndWithAll()
        {
            var manager = CefRequestContext.CreateContext(new CefRequestContextSettings(), null).GetCookieManager(null);
            Assert.Empty(await manager.VisitAllCookiesAsync().WaitAsync(TimeSpan.FromSeconds(5)));
            manager.SetCookie("https://www.douyin.com/", new CefCookie { Name = "sessionid", Value = "abc" });
            manager.SetCookie("https://www.douyin.com/", new CefCookie { Name = "uid", Value = "9" });
            var cookies = await manager.VisitAllCookiesAsync().WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Equal(new[] { ("sessionid", "www.douyin.com"), ("uid", "www.douyin.com") }, cookies.Select(c => (c.Name, c.Domain)));
        }

        [Fact]
        public async Task ReplayPage_GivesTheVideo_WhichIsSavedUnderTheChosenName_ListsJoined()
        {
            var service = host.Resolve<ITaobaoVideoDownloadService>();
            var pages = Collect<LiveUrl>();
            var errors = new ConcurrentQueue<string>();
            bus.Subscre<DownloadMessage>(m => { if (m.Type == DownloadMessageType.Error) errors.Enqueue(m.ErrorInfo); }, 1);
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rentevia-replay-" + Guid.NewGuid().ToString("N"))).FullName;
            var port = FreePort();
            var files = new Dictionary<string, byte[]>
            {
                ["/v/replay.mp4"] = Enumerable.Range(0, 200000).Select(i => (byte)i).ToArray(),
                ["/v/list.m3u8"] = Encoding.ASCII.GetBytes("#EXTM3U\n#EXTINF:2,\nseg0.ts\n#EXTINF:2,\nseg1.ts\n#EXT-X-ENDLIST\n"),
                ["/v/seg0.ts"] = Encoding.ASCII.GetBytes("first-"),
                ["/v/seg1.ts"] = Encoding.ASCII.GetBytes("second"),
            };
            using var server = Serve(port, files);
            try
            {
                service.SetSavedFilePath(dir);
                service.SetSavedFileName("my replay");
                service.DownloadStart();
                Assert.Equal("未找到回放视频", Assert.Single(errors));

                var address = service.AnalyseAddressAsTkl("￥Ab12Cd￥ https://m.tb.cn/h.5abc 打开淘宝看回放");
                Assert.Equal("https://m.tb.cn/h.5abc", address);
                service.NavigateUrl(address);
                Assert.Equal(address, Assert.Single(pages).Url);
                var page = new Page(service.GetLiveManager().GetWebHandler()).CreateBrowser(address);

                foreach (var (video, expected) in new[] { ("replay.mp4", files["/v/replay.mp4"]), ("list.m3u8", Encoding.ASCII.GetBytes("first-second")) })
                {
                    var saved = new TaskCompletionSource<string>();
                    Action<ReplaySavePath> onSaved = e => saved.TrySetResult(e.Path);
                    bus.Subscre(onSaved, 1);
                    page.Deliver("https://h5api.m.taobao.example/replay/detail", Encoding.UTF8.GetBytes($"{{\"data\":{{\"playUrl\":\"http:\\/\\/127.0.0.1:{port}\\/v\\/{video}\"}}}}"), bufferSize: 64);
                    service.DownloadStart();
                    var path = await saved.Task.WaitAsync(TimeSpan.FromSeconds(10));
                    bus.Desubscre(onSaved);
                    Assert.Equal(Path.Combine(dir, "my replay" + Path.GetExtension(video).Replace(".m3u8", ".ts")), path);
                    Assert.Equal(expected, File.ReadAllBytes(path));
                }
                Assert.Single(errors);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        internal static HttpListener Serve(int port, Dictionary<string, byte[]> files)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    var bytes = files.TryGetValue(context.Request.Url.AbsolutePath, out var b) ? b : null;
                    context.Response.StatusCode = bytes == null ? 404 : 200;
                    if (bytes != null)
                    {
                        await context.Response.OutputStream.WriteAsync(bytes);
                    }
                    context.Response.Close();
                }
            });
            return listener;
        }
    }
}
