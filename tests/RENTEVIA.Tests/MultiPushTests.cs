using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Calabash.Common;
using Calabash.Common.Messages;
using Calabash.UI.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.AuthorityModel.Message;
using RENTEVIA.Abstract.Messages;
using RENTEVIA.Network;
using RENTEVIA.UI.ViewModels;
using Xunit;

namespace RENTEVIA.Tests
{
    /// <summary>
    /// The program's host with the multi-push files (kept under the user's application data
    /// folder) in a folder of the test's own.
    /// </summary>
    public sealed class MultiPushHost : IDisposable
    {
        private readonly string previous = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public MultiPushHost()
        {
            ConfigHome = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rentevia-multipush-" + Guid.NewGuid().ToString("N"))).FullName;
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
            Host = new HostFixture();
        }

        public string ConfigHome { get; }

        public HostFixture Host { get; }

        public void Dispose()
        {
            Host.Dispose();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", previous);
            Directory.Delete(ConfigHome, true);
        }
    }

    public class MultiPushTests : IClassFixture<MultiPushHost>
    {
        private readonly HostFixture host;
        private readonly IMultiPushRoomProvider rooms;

        public MultiPushTests(MultiPushHost fixture)
        {
            host = fixture.Host;
            rooms = host.Resolve<IMultiPushRoomProvider>();
        }

        private static MultiPushRoom Room(string name, MultiPushPlatForm platForm, MultiPushStreamPushStatus status = MultiPushStreamPushStatus.Ready)
        {
            var room = new MultiPushRoom { PlatForm = platForm, Remark = "remark of " + name, Status = status };
            room.Stream.Name = name;
            room.Stream.Path = "rtmp://127.0.0.1/live";
            room.Stream.Key = "key-" + name;
            return room;
        }

        /// <summary>
        /// The next frame to the plugin: the command's JSON object.
        /// </summary>
        private static async Task<JObject> Next(TestSocket plugin)
        {
            return JObject.Parse(await plugin.ReceiveTextAsync());
        }

        /// <summary>
        /// A WebSocket client standing in for the OBS multi-output plugin, once the app holds it.
        /// </summary>
        private async Task<TestSocket> Plugin()
        {
            var socket = host.Resolve<IMultiPushSocketProvider>();
            var before = socket.Clients.Keys.ToList();
            var plugin = await host.ConnectAsync("multipush");
            await Until(() => socket.Clients.Keys.Except(before).Any());
            return plugin;
        }

        private static async Task Until(Func<bool> done)
        {
            for (var i = 0; i < 100 && !done(); i++)
            {
                await Task.Delay(50);
            }
            Assert.True(done());
        }

        internal static string Saved(string path) => File.Exists(path) ? File.ReadAllText(path) : "";

        private static string[] Ids(JObject frame) => frame["streams"].Select(s => (string)s["stream_id"]).ToArray();

        [Fact]
        public async Task PluginHandshake_GetsSavedRoomsAndMergedCodecs()
        {
            var obs = host.Resolve<IObsServiceProvider>();
            var room = Room("handshake", MultiPushPlatForm.KuaiShou);
            rooms.Update(room);

            var connected = obs.TryConnectedObs();
            using (var plugin = await host.ConnectAsync("multipush"))
            {
                Assert.True(await connected);
                Assert.Equal(MultiPushObsStatus.Connected, obs.ObsStatus);
                await plugin.SendTextAsync(@"{""cmd"":""UpdateAllSettings"",""acodec"":{""bitrate"":160,""cur_codec"":""aac"",""codecs"":[""aac""]},"
                    + @"""vcodec"":{""bitrate"":2500,""cur_codec"":""x264"",""codecs"":[""x264"",""nvenc""],""keyint_min"":2,""resolution"":""1280x720""},""streams"":[]}");

                var all = await Next(plugin);
                Assert.Equal("UpdateAllSettings", (string)all["cmd"]);
                var stream = all["streams"].Single(s => (string)s["stream_id"] == room.Stream.Id);
                Assert.Equal("handshake", (string)stream["stream_name"]);
                Assert.Equal("key-handshake", (string)stream["rtmp_key"]);
                Assert.Equal("0", (string)stream["stream_delay"]);
                Assert.Equal(new[] { "x264", "nvenc" }, all["vcodec"]["codecs"].Select(c => (string)c));

                var codec = await Next(plugin);
                Assert.Equal("UpdateCodec", (string)codec["cmd"]);
                Assert.Equal("aac", (string)codec["acodec"]["cur_codec"]);
                Assert.Equal(all["vcodec"].ToString(), codec["vcodec"].ToString());
            }
            await Until(() => obs.ObsStatus == MultiPushObsStatus.Closed);
        }

        [Fact]
        public async Task RoomEdits_RaiseAddChangeDelete_AndTheShorterSaveReloads()
        {
            var events = new List<string>();
            rooms.Config.RoomAdd += (s, r) => events.Add("Add " + r.Stream.Name);
            rooms.Config.RoomChanged += (s, r) => events.Add("Changed " + r.Stream.Name);
            rooms.Config.RoomDelete += (s, r) => events.Add("Delete " + r.Stream.Name);
            var a = Room("a room with a long name", MultiPushPlatForm.Other);
            var b = Room("b", MultiPushPlatForm.JingDong);
            var liveRooms = host.Resolve<IMultiPushLiveRoomManager>();
            var live = DouyinLiveRoom("douyin-user", a.Stream.Id, "sessionid=a-long-cookie-value;");
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Calabash", "Rentevia", "MultiPush");
            var file = Path.Combine(folder, "multipushconfig.json");
            var liveFile = Path.Combine(folder, "user", a.Stream.Id);
            await Until(() => Directory.Exists(Path.Combine(folder, "user")));

            rooms.Update(a);
            rooms.Update(b);
            liveRooms.Update(live);
            await Until(() => Saved(file).Contains(b.Stream.Id) && Saved(liveFile).Contains("a-long-cookie"));
            a.Stream.Name = "a";
            a.PlatForm = MultiPushPlatForm.PinDuoDuo;
            rooms.Update(a);
            rooms.Remove(b);
            live.Update(new MultiPushLiveRoomUserInfo { UserId = "douyin-user", Cookies = "s=1;" });
            liveRooms.Update(live);

            Assert.Equal(new[] { "Add a room with a long name", "Add b", "Changed a", "Delete b" }, events);
            await Until(() => !Saved(file).Contains("\"stream_name\":\"a room") && Saved(liveFile).Contains("s=1;"));
            await Task.Delay(200);

            using (var next = new HostFixture())
            {
                var saved = next.Resolve<IMultiPushRoomProvider>().Config.RoomsConfig.ToList();
                var savedA = saved.Single(r => r.Stream.Id == a.Stream.Id);
                Assert.Equal(("a", MultiPushPlatForm.PinDuoDuo, "remark of a room with a long name"), (savedA.Stream.Name, savedA.PlatForm, savedA.Remark));
                Assert.DoesNotContain(saved, r => r.Stream.Id == b.Stream.Id);
                var savedLive = next.Resolve<IMultiPushLiveRoomManager>();
                // An edit made while the saved rooms still load (held here) edits the saved room.
                var edit = DouyinLiveRoom("douyin-user", a.Stream.Id, "s=2;");
                Task editing;
                lock (savedLive.LiveRoomCollection)
                {
                    editing = Task.Run(() => savedLive.Update(edit));
                    System.Threading.Thread.Sleep(200);
                }
                await editing;
                var reloaded = savedLive.LiveRoomCollection.Single(r => r.LiveRoomPlatForm.Id == a.Stream.Id);
                Assert.NotSame(edit, reloaded);
                Assert.Equal("s=2;", reloaded.LiveRoomUserInfo.Cookies);
            }
        }

        private static MultiPushLiveRoom DouyinLiveRoom(string userId, string streamId, string cookies)
        {
            var live = new MultiPushLiveRoom();
            live.Update(new MultiPushLiveRoomUserInfo { UserId = userId, Cookies = cookies });
            live.Update(new MultiPushLiveRoomPlatForm { Id = streamId, PlatForm = MultiPushPlatForm.DouYin });
            live.Update(new MultiPushDoyuinLiveRoomProfile { RoomName = "room", RoomId = "1", StreamId = "2" });
            return live;
        }

        [Fact]
        public async Task Entitlements_OpenThePlatformGates_AndStopSendsOnlyLiveRooms()
        {
            var bus = host.Resolve<IMessageBus>();
            var gate = host.Resolve<IMultiPushAuthorityService>();
            var backend = host.Resolve<NetworkService>();
            Assert.False(gate.IsMultiPushAuthority || gate.IsTaobaoAuthority || gate.IsDouyinAuthority);

            backend.Grant("u-multipush", "taobao", DateTime.Now.AddDays(30));
            bus.Publish(new UserLoginSuccess(new UserInfo { Id = "u-multipush" }));
            Assert.True(gate.IsTaobaoAuthority);
            Assert.False(gate.IsDouyinAuthority || gate.IsMultiPushAuthority);

            backend.Grant("u-multipush", "multiPush", DateTime.Now.AddDays(30));
            bus.Publish(new RefreshAuthority());
            Assert.True(gate.IsMultiPushAuthority && gate.IsDouyinAuthority && gate.IsTaobaoAuthority);

            var live = Room("live", MultiPushPlatForm.Other, MultiPushStreamPushStatus.Start);
            var idle = Room("idle", MultiPushPlatForm.Other);
            var retrying = Room("retrying", MultiPushPlatForm.KuaiShou, MultiPushStreamPushStatus.ReConnect);
            var connecting = Room("connecting", MultiPushPlatForm.Other, MultiPushStreamPushStatus.Connecting);
            rooms.RoomListView = new List<IMultiPushRoom> { live, idle, retrying, connecting };
            var roomService = host.Resolve<IMultiPushRoomService>();
            Assert.True(roomService.ExistActionRoom());
            using (var plugin = await Plugin())
            {
                roomService.Send(MultiPushCommand.Stop);
                var stop = await Next(plugin);
                Assert.Equal("Stopped", (string)stop["cmd"]);
                Assert.Equal(new[] { live.Stream.Id, retrying.Stream.Id }, Ids(stop));
            }

            bus.Publish(new UserLogout());
            Assert.False(gate.IsMultiPushAuthority || gate.IsTaobaoAuthority || gate.IsDouyinAuthority);
        }

        /// <summary>
        /// The start command's decision (WPF, not run here): "start all" checks the first idle room
        /// of the unentitled platform, and the tip refuses it; "stop all" sends a stop. The codec
        /// dialog edits only a config that holds both codecs.
        /// </summary>
        [Fact]
        public async Task StartAllChecksTheIdleUnentitledDouyinRoom_StopAllStops_AndAnAudioOnlyConfigIsNotEdited()
        {
            var gate = host.Resolve<IMultiPushAuthorityService>();
            var roomService = host.Resolve<IMultiPushRoomService>();
            var idle = Room("idle douyin", MultiPushPlatForm.DouYin);
            var live = Room("live", MultiPushPlatForm.Other, MultiPushStreamPushStatus.Start);
            rooms.RoomListView = new List<IMultiPushRoom> { idle, live };
            Assert.False(gate.IsDouyinAuthority);
            Assert.Same(idle, rooms.RoomListView.First(r => r.PlatForm == MultiPushPlatForm.DouYin));
            Assert.False(roomService.IsStart(idle.Status));
            using (var plugin = await Plugin())
            {
                roomService.Send(MultiPushCommand.Stop);
                var stop = await Next(plugin);
                Assert.Equal(("Stopped", live.Stream.Id), ((string)stop["cmd"], Ids(stop).Single()));
            }

            using (var fresh = new MultiPushHost())
            {
                fresh.Host.Resolve<IMultiPushRoomService>();
                var config = fresh.Host.Resolve<IMultiPushRoomProvider>().Config;
                using (var plugin = await fresh.Host.ConnectAsync("multipush"))
                {
                    await plugin.SendTextAsync(@"{""cmd"":""UpdateCodec"",""acodec"":{""bitrate"":128,""cur_codec"":""aac"",""codecs"":[""aac""]}}");
                    await Until(() => config.AudioCode?.Code == "aac");
                }
                var edit = (MultiPushCodeEdit)fresh.Host.Container.ResolveKeyed<IViewModel>("vm.assistant.rentevia.multiPushCodeEdit");
                Assert.Equal((true, false), (edit.Audio != null, edit.Vedio != null));
            }
        }

        [Fact]
        public async Task DouyinWatchdog_StopsTheRoomWhoseLiveEnded()
        {
            host.Resolve<IMultiPushRoomService>();
            var room = Room("douyin", MultiPushPlatForm.DouYin, MultiPushStreamPushStatus.Start);
            var other = Room("other", MultiPushPlatForm.Other, MultiPushStreamPushStatus.Start);
            rooms.RoomListView = new List<IMultiPushRoom> { other, room };
            host.Resolve<IMultiPushLiveRoomManager>().Update(DouyinLiveRoom("watched-user", room.Stream.Id, "a=b;"));

            using (var plugin = await Plugin())
            {
                host.Resolve<IMessageBus>().Publish(new DouyinLiveData { UserId = "watched-user", StatusCode = 10011, Message = "live ended" });
                var stop = await Next(plugin);
                Assert.Equal("Stopped", (string)stop["cmd"]);
                Assert.Equal(new[] { room.Stream.Id }, Ids(stop));
            }
        }

        [Fact]
        public async Task PluginReports_MapToRoomStatus_AndBadFramesAreDropped()
        {
            var dispatcher = host.Resolve<IMultiPushDispactcher>();
            var statuses = new BlockingCollection<MultiPushStreamPushStatus>();
            var figures = new BlockingCollection<MultiPushStreamStatusMessage>();
            dispatcher.OnConnectStatusMessage += (s, e) => statuses.Add(MultiPushConverter.ConvertToStreamStatusCode(e.Code));
            dispatcher.OnStreamStatusMessage += (s, e) => figures.Add(e);

            using (var plugin = await Plugin())
            {
                await plugin.SendTextAsync("not json");
                await plugin.SendTextAsync(@"{""cmd"":""Play"",""stream_id"":""s1""}");
                foreach (var code in new[] { "1", "4", "2", "5", "-2", "3" })
                {
                    await plugin.SendTextAsync(@"{""cmd"":""Status"",""stream_id"":""s1"",""status_tips"":""t"",""status_code"":""" + code + @"""}");
                }
                await plugin.SendTextAsync(@"{""cmd"":""UpdateStreamStatus"",""stream_id"":""s1"",""live_time"":""00:01:02"",""lost_frame_rate"":""3 (1%)"",""realtime_bitrate"":""2400 kb/s"",""stream_name"":""n""}");

                var got = Enumerable.Range(0, 6).Select(_ => statuses.TryTake(out var st, 5000) ? st : MultiPushStreamPushStatus.None).ToArray();
                Assert.Equal(new[]
                {
                    MultiPushStreamPushStatus.Connecting, MultiPushStreamPushStatus.Start, MultiPushStreamPushStatus.ReConnect,
                    MultiPushStreamPushStatus.Stopping, MultiPushStreamPushStatus.ConnectFailed, MultiPushStreamPushStatus.Ready,
                }, got);
                Assert.True(figures.TryTake(out var figure, 5000));
                Assert.Equal(("s1", "00:01:02", "3 (1%)", "2400 kb/s"), (figure.StreamId, figure.LiveTime, figure.LostFrameRate, figure.RealtimeBitrate));
            }
        }

        [Fact]
        public async Task CodecUpdates_FromPluginAreKept_AndObsBitrateIsSentOn()
        {
            host.Resolve<IMultiPushRoomService>();
            using (var plugin = await Plugin())
            {
                await plugin.SendTextAsync(@"{""cmd"":""UpdateCodec"",""acodec"":{""bitrate"":128,""cur_codec"":""opus"",""codecs"":[""aac"",""opus""]},"
                    + @"""vcodec"":{""bitrate"":3000,""cur_codec"":""nvenc"",""codecs"":[""x264"",""nvenc""],""keyint_min"":1,""resolution"":""1920x1080""}}");
                await Until(() => rooms.Config.VedioCode?.Bitrate == 3000 && rooms.Config.AudioCode?.Code == "opus");

                host.Resolve<IMessageBus>().Publish(new MultiPushVideoCodeMessage(4500));
                var codec = await Next(plugin);
                Assert.Equal("UpdateCodec", (string)codec["cmd"]);
                Assert.Equal((4500, "nvenc", "1920x1080"), ((int)codec["vcodec"]["bitrate"], (string)codec["vcodec"]["cur_codec"], (string)codec["vcodec"]["resolution"]));
                Assert.Equal(4500, rooms.Config.VedioCode.Bitrate);
            }
        }
    }
}
