/*
 * Coordinates pushing streams to several destinations. It turns push-room commands into JSON
 * messages sent through the dispatcher, keeps the room provider's codec settings in step with
 * codec reports, and reacts to Douyin live reports. Codec messages from the dispatcher and
 * video-codec messages from the bus both write into roomProvider's config, and the bus messages
 * also send an UpdateCodec command back. A Douyin report is matched to a live room by user id and
 * then to a push room by stream id. It can open a danmu room, stop the push, or refresh the stream
 * details and restart. Send runs the Douyin connect or close step before a start or stop command
 * goes out.
 */
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages;
using Calabash.Common;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace RENTEVIA.Services
{
    [Inject(LifetimeType.Singleton)]
    internal class MultiPushRoomService : IMultiPushRoomService
    {

        /// <summary>
        /// Carries the JSON commands out and raises OnCodeMessage with codec reports.
        /// </summary>
        private readonly IMultiPushDispactcher multiPushDispactcher;
        private readonly IMultiPushLiveRoomManager liveRoomManager;
        private readonly IMessageBus messageBus;
        private readonly IMultiPushRoomProvider roomProvider;
        /// <summary>
        /// Room service used here only for the danmu rooms opened for Douyin users.
        /// </summary>
        private readonly IRoomService danmuRoomService;
        /// <summary>
        /// All registered stream-code services; each lookup takes the first whose PlatForm is
        /// DouYin and casts it, giving null when none matches or the cast fails.
        /// </summary>
        private readonly IEnumerable<IStreamCodeService> streamCodeServices;
        private readonly ILogger logger;

        public MultiPushRoomService(
            IMultiPushDispactcher multiPushDispactcher
            , ILoggerProvider loggerProvider
            , IMultiPushLiveRoomManager liveRoomManager
            , IMultiPushRoomProvider roomProvider
            , IMessageBus messageBus
            , IRoomService roomService
            , IEnumerable<IStreamCodeService> streamCodeServices)
        {
            logger = loggerProvider.GetLogger("MultiPushRoomSer");
            this.multiPushDispactcher = multiPushDispactcher;
            this.liveRoomManager = liveRoomManager;
            this.messageBus = messageBus;
            this.roomProvider = roomProvider;
            this.danmuRoomService = roomService;
            this.streamCodeServices = streamCodeServices;
            this.multiPushDispactcher.OnCodeMessage += OnCodeMessageHandler;
            this.messageBus.Subscre<DouyinLiveData>(OnDouyinLiveData, 9999);
            this.messageBus.Subscre<MultiPushVideoCodeMessage>(OnMultiPushVideoCodeMessage, 9999);
        }

        /// <summary>
        /// Changes only the bitrate: the new video codec copies Code, Resolution, Min and CodeList
        /// from the stored config, is stored back, and then both codecs go out together as one
        /// UpdateCodec command.
        /// </summary>
        private void OnMultiPushVideoCodeMessage(MultiPushVideoCodeMessage message)
        {
            var audiocode = roomProvider.Config.AudioCode;
            var vedioCode = roomProvider.Config.VedioCode;

            // Nothing is stored or sent unless the config holds both an audio and a video codec.
            if (audiocode == null || vedioCode == null) return;

            var newCode = new MultiPushVedioCode
            {
                Code = vedioCode.Code,
                Bitrate = message.Bitrate,
                Resolution = vedioCode.Resolution,
                Min = vedioCode.Min,
                CodeList = vedioCode.CodeList
            };

            roomProvider.Update(newCode);
            var data = JsonConvert.SerializeObject(new Dictionary<string, object> {
                { "cmd","UpdateCodec"},
                { "acodec",audiocode},
                { "vcodec",newCode }
            });
            multiPushDispactcher.Send(data);
        }

        /// <summary>
        /// Each codec is stored on its own, so a report carrying only an audio codec leaves the
        /// stored video codec as it was.
        /// </summary>
        private void OnCodeMessageHandler(object sender, MultiPushCodeMessage e)
        {
            if (e.AudioCode != null)
                roomProvider.Update(e.AudioCode);
            if (e.VedioCode != null)
                roomProvider.Update(e.VedioCode);
        }


        private void OnDouyinLiveData(DouyinLiveData liveData)
        {
            var liveroom = liveRoomManager.LiveRoomCollection.FirstOrDefault(liveroom => liveroom.LiveRoomUserInfo.UserId == liveData.UserId);
            // A report for a user whose live room is gone is dropped.
            if (liveroom is null) return;
            // The push room is the one whose stream id equals the live room's platform id; a null
            // room list counts as no match.
            var room = roomProvider.RoomListView?.FirstOrDefault(room => room.Stream.Id == liveroom.LiveRoomPlatForm.Id);

            if (room is null) return;
            // A healthy report (status 0) while the push is Start makes sure a danmu room exists
            // for that user; only one per user id is created, and a repeat report returns here
            // with nothing more to do.
            if (liveData.StatusCode == 0 && room.Status == MultiPushStreamPushStatus.Start)
            {
                if (danmuRoomService.RoomCollection.Any(danmuroom => danmuroom.RoomId == liveroom.LiveRoomUserInfo.UserId))
                    return;
                var danmuroom = danmuRoomService.CreateRoom("DouYin", liveroom.LiveRoomUserInfo.UserId);
                danmuRoomService.ConnectWithDanmuWindow(danmuroom);
            }

            // Any non-zero status stops the push if it is Start or ReConnect; Connecting and
            // Stopping rooms are left alone because IsStart is asked without those flags.
            if (liveData.StatusCode != 0)
            {
                logger.Info($"抖音 {liveData.UserId} -- {liveData.StatusCode} -- {liveData.Message} --  {liveData.Prompts}直播失败，关闭直播");
                if (IsStart(room.Status, false, false))
                {
                    Send("Stopped", room);
                }
            }
            // Status 30003 also tries a restart after the stop above: fresh room details are
            // fetched and stored, then Started is sent.
            if (liveData.StatusCode == 30003)
            {
                var douyinStreamCodeService = streamCodeServices.FirstOrDefault(streamCodeService => streamCodeService.PlatForm == MultiPushPlatForm.DouYin) as IDouyinStreamCodeService;
                if (douyinStreamCodeService != null)
                {
                    var douyinRoomInfo = douyinStreamCodeService.UpdateRoom(liveroom.LiveRoomUserInfo.UserId);
                    // A failed refresh returns here and leaves the push stopped.
                    if (douyinRoomInfo is null
                        || douyinRoomInfo.StatusCode != 0) return;

                    // Only a MultiPushLiveRoom gets the refreshed profile saved; any other live
                    // room type still gets the new stream fields below.
                    if (liveroom is MultiPushLiveRoom multiPushLive)
                    {
                        var profile = new MultiPushDoyuinLiveRoomProfile
                        {
                            LiveMode = douyinRoomInfo.GetMode,
                            RoomId = douyinRoomInfo.RoomID,
                            StreamId = douyinRoomInfo.StreamID,
                            MainCategory = douyinRoomInfo.MainCategoryID,
                            SubCategory = douyinRoomInfo.SubCategoryID,
                            RoomName = douyinRoomInfo.RoomTitle
                        };

                        multiPushLive.Update(profile);
                        liveRoomManager.Update(multiPushLive);
                    }

                    // The stream takes the new key, URL and delay so that the later Started
                    // command carries them, since CopyStream reads from room.Stream.
                    room.Stream.Name = douyinRoomInfo.RoomTitle;
                    room.Stream.Key = douyinRoomInfo.LiveCode;
                    room.Stream.Path = douyinRoomInfo.LiveUrl;
                    room.Stream.Delay = douyinRoomInfo.Delay.ToString();
                    roomProvider.Update(room);

                    // Started goes out about 500 ms later on a continuation, after this handler
                    // has returned, and it passes through ConnectPlatformBeforeStart again.
                    Task.Delay(500)
                    .ContinueWith(t =>
                    {
                        Send("Started", room);
                        logger.Info($"抖音 {liveData.UserId} -- {liveData.StatusCode} -- {liveData.Message} --  {liveData.Prompts}直播失败，已重新开启");
                    });
                }
            }
        }

        /// <summary>
        /// Only Douyin rooms need a platform step; other platforms pass with true. A Douyin room
        /// whose stream id matches no live room has its status reset to None and yields false,
        /// which makes Send drop that room. When the live room exists, Connect is called if a
        /// Douyin service is registered, and the result stays true either way.
        /// </summary>
        private bool ConnectPlatformBeforeStart(IMultiPushRoom room)
        {
            var result = true;
            if (room.PlatForm != MultiPushPlatForm.DouYin)
                return result;
            var liveroom = liveRoomManager.LiveRoomCollection.FirstOrDefault(liveroom => liveroom.LiveRoomPlatForm.Id == room.Stream.Id);
            if (liveroom is null)
            {
                // The status is set through the UI dispatcher, and Invoke waits for it; with no
                // Application the status is left unchanged.
                Application.Current?.Dispatcher.Invoke(() =>
                {
                    room.Status = MultiPushStreamPushStatus.None;
                });

                result = false;
            }

            var douyinStreamCodeService = streamCodeServices.FirstOrDefault(streamCodeService => streamCodeService.PlatForm == MultiPushPlatForm.DouYin) as IDouyinStreamCodeService;
            if (douyinStreamCodeService != null && liveroom != null)
            {
                douyinStreamCodeService.Connect(liveroom.LiveRoomUserInfo.UserId);
            }
            return result;
        }

        /// <summary>
        /// Mirrors the connect step: only a Douyin room with a matching live room gets Close on the
        /// Douyin service, and every other case returns quietly.
        /// </summary>
        private void DisConnectPlatform(IMultiPushRoom room)
        {
            if (room.PlatForm != MultiPushPlatForm.DouYin)
                return;


            var liveroom = liveRoomManager.LiveRoomCollection.FirstOrDefault(liveroom => liveroom.LiveRoomPlatForm.Id == room.Stream.Id);
            if (liveroom is null)
                return;
            var douyinStreamCodeService = streamCodeServices.FirstOrDefault(streamCodeService => streamCodeService.PlatForm == room.PlatForm) as IDouyinStreamCodeService;
            if (douyinStreamCodeService != null)
            {
                douyinStreamCodeService.Close(liveroom.LiveRoomUserInfo.UserId);
            }
        }

        /// <summary>
        /// With a room, only that room's stream is sent, after the platform step for Started or
        /// Stopped. Without one, every listed room is filtered by cmd. The command is sent even
        /// when the stream list ends up empty, for example Started when every room already counts
        /// as started.
        /// </summary>
        public void Send(string cmd, IMultiPushRoom room = null)
        {
            List<MultiPushStream> streams = new List<MultiPushStream>();

            if (room != null)
            {
                if (cmd == "Started")
                {
                    if (!ConnectPlatformBeforeStart(room))
                        return;
                }
                if (cmd == "Stopped")
                {
                    DisConnectPlatform(room);
                }
                // A copy of the stream fields is serialised, not the room itself.
                streams.Add(CopyStream(room));
            }
            else
            {
                // ToList takes a snapshot so that ForEach can run; a null room list leaves streams
                // empty.
                roomProvider.RoomListView?.ToList().ForEach(listedRoom =>
                {
                    switch (cmd)
                    {
                        case "Started":
                            // With the default flags, Connecting and Stopping rooms count as
                            // started too and are skipped, so only rooms in other statuses are
                            // started.
                            if (IsStart(listedRoom.Status))
                                break;
                            // This return leaves only the current lambda call, so a room that
                            // fails the platform step is skipped just as break would skip it.
                            if (!ConnectPlatformBeforeStart(listedRoom))
                                return;
                            streams.Add(CopyStream(listedRoom));
                            break;
                        case "Stopped":
                            // Only Start and ReConnect rooms are disconnected and sent; Connecting
                            // and Stopping rooms are left out.
                            if (IsStart(listedRoom.Status, false, false))
                            {
                                DisConnectPlatform(listedRoom);
                                streams.Add(CopyStream(listedRoom));
                            }
                            break;
                        // Any other command is sent for every listed room with no platform step.
                        default:
                            streams.Add(CopyStream(listedRoom));
                            break;
                    }
                });
            }

            var data = JsonConvert.SerializeObject(new Dictionary<string, object> {
                { "cmd",cmd},
                { "streams",streams }
            });
            multiPushDispactcher.Send(data);
        }

        /// <summary>
        /// Start and ReConnect always count; Connecting and Stopping count only when their flags
        /// are true. Example: Connecting gives true with the defaults and false for IsStart(status,
        /// false, false).
        /// </summary>
        public bool IsStart(MultiPushStreamPushStatus status, bool withConnectingStatus = true, bool withStoppingStatus = true)
        {
            var result = status == MultiPushStreamPushStatus.Start
                             || status == MultiPushStreamPushStatus.ReConnect;

            result = withConnectingStatus ? result || status == MultiPushStreamPushStatus.Connecting : result;


            if (!withStoppingStatus) return result;

            return result || status == MultiPushStreamPushStatus.Stopping;

        }
        private MultiPushStream CopyStream(IMultiPushRoom room)
        {
            return new MultiPushStream
            {
                Key = room.Stream.Key,
                Id = room.Stream.Id,
                Name = room.Stream.Name,
                Path = room.Stream.Path,
                Delay = room.Stream.Delay
            };
        }


        /// <summary>
        /// True when any listed room counts as started with the default flags, so Connecting and
        /// Stopping rooms count too.
        /// </summary>
        public bool ExistActionRoom()
        {
            return roomProvider.RoomListView.Any(room => IsStart(room.Status));
        }
    }
}
