// Stand-in for the live platforms' comment servers (Taobao, Douyin, Kuaishou, Pinduoduo,
// Jingdong) behind IDanmuSessionFactory, which cannot be had here. A session connects nowhere: it
// is open between Open and Close, and whoever drives the feed (a test, or a try) emits the room's
// messages through it, as a platform's server would send them.
using System;
using System.Collections.Generic;
using System.Linq;
using Calabash.Common;
using LiveTool.Interface.Services;

namespace DanmuFeed
{
    [Inject(LifetimeType.Singleton)]
    public class DanmuFeedFactory : IDanmuSessionFactory
    {
        private readonly List<DanmuFeedSession> sessions = new List<DanmuFeedSession>();

        public IDanmuSession Create(string platformId, string roomId, IReadOnlyDictionary<string, object> cookies)
        {
            var session = new DanmuFeedSession(platformId, roomId, cookies);
            lock (sessions)
            {
                sessions.Add(session);
            }
            return session;
        }

        /// <summary>
        /// The open session of the room, or null.
        /// </summary>
        public DanmuFeedSession Find(string platformId, string roomId)
        {
            lock (sessions)
            {
                return sessions.LastOrDefault(s => s.IsOpen && s.PlatformId == platformId && s.RoomId == roomId);
            }
        }
    }

    public class DanmuFeedSession : IDanmuSession
    {
        public DanmuFeedSession(string platformId, string roomId, IReadOnlyDictionary<string, object> cookies)
        {
            PlatformId = platformId;
            RoomId = roomId;
            Cookies = cookies;
        }

        public string PlatformId { get; }

        public string RoomId { get; }

        public IReadOnlyDictionary<string, object> Cookies { get; }

        public bool IsOpen { get; private set; }

        public event EventHandler<object> OnMessage;

        public void Open()
        {
            IsOpen = true;
        }

        public void Close()
        {
            IsOpen = false;
        }

        /// <summary>
        /// Sends one message of the room; a closed session sends nothing.
        /// </summary>
        public void Emit(object message)
        {
            if (IsOpen)
            {
                OnMessage?.Invoke(this, message);
            }
        }
    }
}
