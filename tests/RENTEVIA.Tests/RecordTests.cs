using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Calabash.Common;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.AuthorityModel;
using RENTEVIA.Abstract.Messages;
using RENTEVIA.Services.Record;
using Xilium.CefGlue;
using Xunit;

namespace RENTEVIA.Tests
{
    /// <summary>
    /// Live recording (J15) through the container's record provider, behind the DouyinRecord
    /// entitlement. Room pages are handed to the platform's session provider as the page fetch
    /// would; the live stream is served on 127.0.0.1.
    /// </summary>
    public class RecordTests : IDisposable
    {
        private readonly HostFixture host = new HostFixture();
        private readonly string folder = Path.Combine(Path.GetTempPath(), "rentevia-record-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            host.Dispose();
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        /// <summary>
        /// The toolbox opens the record manager only with DouyinRecord; only the backend
        /// stand-in's Grant gives it.
        /// </summary>
        private IRecordProvider Entitled()
        {
            var authority = host.Resolve<IAuthority>();
            host.Resolve<IAuthorityCache>();
            host.Resolve<RENTEVIA.Network.NetworkService>().Grant("u1", "douyin", DateTime.Now.AddDays(1));
            host.Resolve<IMessageBus>().Publish(new UserLoginSuccess(new UserInfo { Id = "u1" }));
            Assert.True(authority.GetFunctionAuthorityByKey(AuthorityKeys.DouyinRecord));
            return host.Resolve<IRecordProvider>();
        }

        [Fact]
        public async Task Sessions_AreAddedByUrl_RefusedTwice_AndRemoved()
        {
            Assert.False(host.Resolve<IAuthority>().GetFunctionAuthorityByKey(AuthorityKeys.DouyinRecord));
            var provider = Entitled();
            var messages = new List<RecordMessage>();
            host.Resolve<IMessageBus>().Subscre<RecordMessage>(messages.Add, 0);

            var douyin = await provider.CreateSessionAsync("https://live.douyin.com/123456");
            Assert.Equal(SessionResult.Success, douyin.Item2);
            Assert.Equal(RecordPlatformKeys.Douyin, douyin.Item1.Platform.Key);
            Assert.Equal("123456", douyin.Item1.Room.RoomId);

            var again = await provider.CreateSessionAsync("https://live.douyin.com/123456?enter_from=share");
            Assert.Equal(SessionResult.Repeat, again.Item2);
            Assert.Same(douyin.Item1, again.Item1);

            var kuaishou = await provider.CreateSessionAsync("https://live.kuaishou.com/u/3xabc");
            Assert.Equal(SessionResult.Success, kuaishou.Item2);
            Assert.Same(provider.GetPlatformByKey(RecordPlatformKeys.Kuaishou), kuaishou.Item1.Platform);
            Assert.Equal(SessionResult.Error, (await provider.CreateSessionAsync("https://www.example.com/123")).Item2);
            Assert.Equal(SessionResult.Error, (await provider.CreateSessionAsync("not a url")).Item2);
            Assert.Equal(2, provider.Sessions.Count());

            provider.RemoveSession(douyin.Item1);
            Assert.Same(kuaishou.Item1, Assert.Single(provider.Sessions));
            Assert.Contains(messages, m => m.Session == douyin.Item1 && m.Message == "已删除");
            // A removed room no longer takes the content of its page, and it can be added again.
            douyin.Item1.Platform.SessionProvider.RefSession("{\"web_rid\":\"123456\",\"nickname\":\"gone\"}");
            Assert.Null(douyin.Item1.Room.Nick);
            Assert.Equal(SessionResult.Success, (await provider.CreateSessionAsync("https://live.douyin.com/123456")).Item2);
        }

        [Fact]
        public async Task Recording_SavesTheServedStream_UntilStopped()
        {
            var provider = Entitled();
            var served = Enumerable.Range(0, 200_000).Select(i => (byte)(i * 7)).ToArray();
            var port = LiveTool.Interface.Common.FreePort.FindNextAvailableTCPPort(Random.Shared.Next(20000, 40000));
            var stopped = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            var server = Task.Run(async () =>
            {
                var context = await listener.GetContextAsync();
                Assert.Equal("/live.flv?a=1&b=2", context.Request.RawUrl);
                Assert.Equal("https://live.douyin.com/", context.Request.Headers["Referer"]);
                context.Response.SendChunked = true;
                await context.Response.OutputStream.WriteAsync(served, 0, served.Length);
                await context.Response.OutputStream.FlushAsync();
                // The stream stays live until the recording stops reading it.
                await Task.WhenAny(stopped.Task, Task.Delay(10000));
                context.Response.Abort();
            });

            var session = (await provider.CreateSessionAsync("https://live.douyin.com/777")).Item1;
            session.Folder = folder;
            session.Platform.SessionProvider.RefSession("<script>{\"web_rid\":\"777\",\"status\":4,\"title\":\"预告\"}</script>");
            provider.RecordStart(session);
            Assert.Equal(RecordStatus.Wait, session.RecordStatus);
            provider.RecordEnd(session);

            session.Platform.SessionProvider.RefSession("<script>{\"web_rid\":\"777\",\"status\":2,\"title\":\"上新\",\"owner\":{\"nickname\":\"小店\"},\"stream_url\":{\"flv_pull_url\":{\"FULL_HD1\":\"http:\\/\\/127.0.0.1:" + port + "\\/live.flv?a=1\\u0026b=2\"}}}</script>");
            Assert.Equal(LiveStatus.Online, session.Room.LiveStatus);
            Assert.Equal("小店", session.Room.Nick);
            provider.RecordStart(session);

            string file = null;
            for (var i = 0; i < 100 && (file == null || new FileInfo(file).Length < served.Length); i++)
            {
                await Task.Delay(50);
                file = Directory.Exists(folder) ? Directory.GetFiles(folder).SingleOrDefault() : null;
            }
            Assert.Equal(RecordStatus.Running, session.RecordStatus);

            var watch = System.Diagnostics.Stopwatch.StartNew();
            provider.RecordEnd(session);
            // Stopped on request, with the file closed, while the stream is still live.
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(5));
            File.Open(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            stopped.SetResult(true);
            await server;
            Assert.Equal(RecordStatus.Stop, session.RecordStatus);
            Assert.Equal(served, File.ReadAllBytes(file));
            Assert.Single(Directory.GetFiles(folder));
        }

        /// <summary>
        /// Before the Kuaishou sign-in there are no cookies; the room's page is still read (here
        /// from this machine) and gives the room its nick and title.
        /// </summary>
        [Fact]
        public async Task KuaishouRoomAddedBeforeSignIn_GetsNickAndTitleFromItsPage()
        {
            var session = (await Entitled().CreateSessionAsync("https://live.kuaishou.com/u/k9")).Item1;
            var port = StreamCodeTests.FreePort();
            using var server = StreamCodeTests.Serve(port, new Dictionary<string, byte[]>
            {
                ["/u/k9"] = Encoding.UTF8.GetBytes("<script>{\"author\":{\"id\":\"k9\",\"name\":\"快手小店\"},\"caption\":\"今晚上新\",\"isLiving\":false}</script>"),
            });

            Assert.True(await session.Platform.Live.RefSourceAsync(new RecordRoom { RoomUrl = $"http://127.0.0.1:{port}/u/k9" }, new CancellationTokenSource()));
            Assert.Equal(("快手小店", "今晚上新", LiveStatus.Offline), (session.Room.Nick, session.Room.Title, session.Room.LiveStatus));
        }

        [Fact]
        public async Task Cache_KeepsTheSessionsForTheNextStart()
        {
            var provider = Entitled();
            var douyin = (await provider.CreateSessionAsync("https://live.douyin.com/555")).Item1;
            douyin.Folder = folder;
            douyin.Platform.SessionProvider.RefSession("{\"web_rid\":\"555\",\"nickname\":\"主播\"}");
            await provider.CreateSessionAsync("https://live.kuaishou.com/u/k1");
            provider.SetCache();

            using var next = new HostFixture(host.AppDataPath);
            var loaded = next.Resolve<IRecordProvider>();
            loaded.LoadCache();
            Assert.Equal(new[] { "https://live.douyin.com/555", "https://live.kuaishou.com/u/k1" }, loaded.Sessions.Select(s => s.Room.RoomUrl));
            var first = loaded.Sessions.First();
            Assert.Equal(RecordPlatformKeys.Douyin, first.Platform.Key);
            Assert.Equal(folder, first.Folder);
            Assert.Equal("主播", first.Room.Nick);
            Assert.Equal(SessionResult.Repeat, (await loaded.CreateSessionAsync("https://live.kuaishou.com/u/k1")).Item2);
        }

        [Fact]
        public void KuaishouLogin_IsTakenFromThePassportAnswerInItsBrowser()
        {
            var login = Entitled().GetPlatformByKey(RecordPlatformKeys.Kuaishou).Login;
            var messages = new List<RecordLoginMessage>();
            host.Resolve<IMessageBus>().Subscre<RecordLoginMessage>(messages.Add, 0);
            var browser = new Page { Handler = login.RequestHandler as CefRequestHandler }.CreateBrowser(login.Url);

            browser.Deliver("https://live.kuaishou.com/u/k1", Encoding.UTF8.GetBytes("{\"result\":1,\"userId\":9}"));
            browser.Deliver("https://id.kuaishou.com/pass/kuaishou/login/passToken", Encoding.UTF8.GetBytes("{\"result\":400002}"));
            Assert.False(login.IsLogin);

            browser.Deliver("https://id.kuaishou.com/pass/kuaishou/login/passToken", Encoding.UTF8.GetBytes("{\"result\":1,\"userId\":9,\"kuaishou.live.web_st\":\"" + new string('x', 9000) + "\"}"), bufferSize: 1024);
            Assert.True(login.IsLogin);
            Assert.Same(login.Platform, Assert.Single(messages).Platform);
        }

        private class Page : LiveTool.UI.ViewModels.WebBrowser
        {
            public CefRequestHandler Handler;

            protected override CefRequestHandler GetRequestHandler() => Handler;
        }
    }
}
