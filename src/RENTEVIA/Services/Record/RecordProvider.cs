using Calabash.Common;
using LiveTool.Interface;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace RENTEVIA.Services.Record
{
    /// <summary>
    /// The recording sessions, one per live room: while started it refreshes every room's live
    /// status and records each room that is marked for recording and is live.
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    class RecordProvider : IRecordProvider
    {
        private static readonly TimeSpan refreshInterval = TimeSpan.FromSeconds(20);

        private readonly IEnumerable<IRecordPlatform> platforms;
        private readonly IRecordDownloader downloader;
        private readonly ICalabashServiceProvider serviceProvider;
        private readonly IApplicationStorage applicationStorage;
        private readonly ILogger logger;
        private readonly List<IRecordSession> sessions = new List<IRecordSession>();
        private readonly Dictionary<IRecordSession, CancellationTokenSource> recordings = new Dictionary<IRecordSession, CancellationTokenSource>();
        private CancellationTokenSource refresh;

        public RecordProvider(IEnumerable<IRecordPlatform> platforms, IRecordDownloader downloader, ICalabashServiceProvider serviceProvider, IApplicationStorage applicationStorage, ILoggerProvider loggerProvider)
        {
            this.platforms = platforms.ToList();
            this.downloader = downloader;
            this.serviceProvider = serviceProvider;
            this.applicationStorage = applicationStorage;
            logger = loggerProvider.GetLogger("RecordProvider");
        }

        public IEnumerable<IRecordSession> Sessions
        {
            get
            {
                lock (sessions)
                {
                    return sessions.ToArray();
                }
            }
        }

        public IRecordPlatform GetPlatformByUrl(string url)
        {
            return Uri.TryCreate(url?.Trim(), UriKind.Absolute, out var uri) ? platforms.FirstOrDefault(p => string.Equals(uri.Host, p.Host, StringComparison.OrdinalIgnoreCase)) : null;
        }

        public IRecordPlatform GetPlatformByKey(string key)
        {
            return platforms.FirstOrDefault(p => p.Key == key);
        }

        /// <summary>
        /// The room id is the last segment of the URL's path; a room already held answers Repeat
        /// with the session that holds it.
        /// </summary>
        public async Task<Tuple<IRecordSession, SessionResult>> CreateSessionAsync(string url)
        {
            var platform = GetPlatformByUrl(url);
            var id = platform == null ? null : new Uri(url.Trim()).Segments.Last().Trim('/');
            if (string.IsNullOrEmpty(id))
            {
                return Tuple.Create<IRecordSession, SessionResult>(null, SessionResult.Error);
            }

            var room = new RecordRoom { RoomId = id, RoomUrl = url.Trim(), RefenceUrl = $"https://{platform.Host}/" };
            IRecordSession session;
            lock (sessions)
            {
                session = sessions.FirstOrDefault(s => s.Room.Equals(platform, room));
                if (session != null)
                {
                    return Tuple.Create(session, SessionResult.Repeat);
                }

                session = Add(platform, room);
            }

            var running = refresh;
            if (running != null)
            {
                await platform.Live.RefSourceAsync(room, running);
            }

            return Tuple.Create(session, SessionResult.Success);
        }

        public void RemoveSession(IRecordSession session)
        {
            RecordEnd(session);
            lock (sessions)
            {
                sessions.Remove(session);
            }

            session.Platform.SessionProvider.RemoveSession(session);
            session.NotifyChanged(ChangedType.Info, "已删除");
        }

        /// <summary>
        /// A session whose download runs keeps its status.
        /// </summary>
        public void RecordStart(IRecordSession session)
        {
            session.IsRecording = true;
            if (session.RecordStatus == RecordStatus.Running)
            {
                return;
            }
            session.RecordStatus = RecordStatus.Start;
            session.NotifyChanged(ChangedType.Record, "开始录制");
            Download(session);
        }

        /// <summary>
        /// Returns once the running download has closed its file.
        /// </summary>
        public void RecordEnd(IRecordSession session)
        {
            session.IsRecording = false;
            lock (recordings)
            {
                if (recordings.TryGetValue(session, out var cancellation))
                {
                    cancellation.Cancel();
                }
            }

            session.ResetEvent.WaitOne(TimeSpan.FromSeconds(10));
            session.RecordStatus = RecordStatus.Stop;
            session.NotifyChanged(ChangedType.Record, "停止录制");
        }

        public void Start()
        {
            if (refresh != null)
            {
                return;
            }

            var cancellation = refresh = new CancellationTokenSource();
            Task.Run(async () =>
            {
                while (!cancellation.IsCancellationRequested)
                {
                    foreach (var session in Sessions)
                    {
                        await session.Platform.Live.RefSourceAsync(session.Room, cancellation);
                        Download(session);
                    }

                    await Task.Delay(refreshInterval, cancellation.Token).ContinueWith(_ => { });
                }
            });
        }

        /// <summary>
        /// Ends the refresh and every running download; the sessions stay marked for recording.
        /// </summary>
        public void Stop()
        {
            refresh?.Cancel();
            refresh = null;
            lock (recordings)
            {
                foreach (var cancellation in recordings.Values)
                {
                    cancellation.Cancel();
                }
            }

            foreach (var session in Sessions)
            {
                session.ResetEvent.WaitOne(TimeSpan.FromSeconds(10));
            }
        }

        public void LoadCache()
        {
            try
            {
                if (!applicationStorage.GetValue("Record", "Sessions", out string cache))
                {
                    return;
                }

                foreach (var item in JArray.Parse(cache).OfType<JObject>())
                {
                    var platform = GetPlatformByKey((string)item["Key"]);
                    var room = item["Room"]?.ToObject<RecordRoom>();
                    lock (sessions)
                    {
                        if (platform != null && room != null && !sessions.Any(s => s.Room.Equals(platform, room)))
                        {
                            var session = Add(platform, room);
                            session.Folder = (string)item["Folder"] ?? session.Folder;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error($"LoadCache: {ex.Message}");
            }
        }

        public void SetCache()
        {
            try
            {
                applicationStorage.SetValue("Record", "Sessions", JsonConvert.SerializeObject(Sessions.Select(s => new { s.Platform.Key, s.Folder, Room = s.Room.Cache })));
            }
            catch (Exception ex)
            {
                logger.Error($"SetCache: {ex.Message}");
            }
        }

        private IRecordSession Add(IRecordPlatform platform, IRecordRoom room)
        {
            var session = serviceProvider.GetService<IRecordSession>();
            session.Initialization(platform, room);
            sessions.Add(session);
            platform.SessionProvider.AddSession(session);
            session.NotifyChanged(ChangedType.Info, "已添加");
            return session;
        }

        /// <summary>
        /// Starts the download of a session that is marked for recording and live, unless one
        /// runs; when it ends the session waits for the room to be live again.
        /// </summary>
        private void Download(IRecordSession session)
        {
            CancellationTokenSource cancellation;
            lock (recordings)
            {
                if (!session.IsRecording || recordings.ContainsKey(session))
                {
                    return;
                }

                if (session.Room.LiveStatus != LiveStatus.Online || string.IsNullOrEmpty(session.Room.LiveUrl))
                {
                    if (session.RecordStatus != RecordStatus.Wait)
                    {
                        session.RecordStatus = RecordStatus.Wait;
                        session.NotifyChanged(ChangedType.Record, "等待开播");
                    }

                    return;
                }

                cancellation = new CancellationTokenSource();
                recordings.Add(session, cancellation);
                session.ResetEvent.Reset();
            }

            var dest = Path.Combine(session.Folder, $"{session.Room.RoomId}_{DateTime.Now:yyyyMMddHHmmss}.flv");
            session.RecordStatus = RecordStatus.Running;
            session.NotifyChanged(ChangedType.Record, dest);
            Task.Run(async () =>
            {
                try
                {
                    Directory.CreateDirectory(session.Folder);
                    await downloader.RunAsync(session, dest, cancellation);
                }
                catch (Exception ex)
                {
                    logger.Error($"Record {session.Room.RoomUrl}: {ex.Message}");
                }
                finally
                {
                    lock (recordings)
                    {
                        recordings.Remove(session);
                    }

                    session.RecordStatus = session.IsRecording ? RecordStatus.Wait : RecordStatus.Stop;
                    session.ResetEvent.Set();
                    session.NotifyChanged(ChangedType.Record, session.IsRecording ? "等待开播" : "停止录制");
                }
            });
        }
    }
}
