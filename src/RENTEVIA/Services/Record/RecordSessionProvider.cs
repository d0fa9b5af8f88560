using Calabash.Common;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace RENTEVIA.Services.Record
{
    /// <summary>
    /// The sessions of one platform, refreshed from the content of a room page.
    /// </summary>
    [Inject(LifetimeType.InstancePerDependency)]
    class RecordSessionProvider : IRecordSessionProvider
    {
        /// <summary>
        /// Per platform: room id, nick, title, live flag and stream address in the page content.
        /// </summary>
        private static readonly Dictionary<string, string[]> patterns = new Dictionary<string, string[]>
        {
            { RecordPlatformKeys.Douyin, new[] { "\"web_rid\":\"([^\"]+)\"", "\"nickname\":\"([^\"]*)\"", "\"title\":\"([^\"]*)\"", "\"status\":2\\b", "\"flv_pull_url\":\\{\"[^\"]+\":\"([^\"]+)\"" } },
            { RecordPlatformKeys.Kuaishou, new[] { "\"author\":\\{\"id\":\"([^\"]+)\"", "\"author\":\\{[^}]*?\"name\":\"([^\"]*)\"", "\"caption\":\"([^\"]*)\"", "\"isLiving\":true", "\"url\":\"(http[^\"]+?\\.flv[^\"]*)\"" } },
        };

        private readonly List<IRecordSession> sessions = new List<IRecordSession>();

        public IRecordPlatform Platform { get; set; }

        public void AddSession(IRecordSession session)
        {
            lock (sessions)
            {
                sessions.Add(session);
            }
        }

        public void RemoveSession(IRecordSession session)
        {
            lock (sessions)
            {
                sessions.Remove(session);
            }
        }

        public void RefSession(string content)
        {
            if (string.IsNullOrEmpty(content) || !patterns.TryGetValue(Platform.Key, out var p))
            {
                return;
            }

            var id = Find(content, p[0]);
            IRecordSession[] matched;
            lock (sessions)
            {
                matched = sessions.Where(s => s.Room.RoomId == id).ToArray();
            }

            foreach (var session in matched)
            {
                var room = session.Room;
                room.Nick = Find(content, p[1]) ?? room.Nick;
                room.Title = Find(content, p[2]) ?? room.Title;
                room.LiveUrl = Regex.IsMatch(content, p[3]) ? Find(content, p[4]) : null;
                room.LiveStatus = room.LiveUrl != null ? LiveStatus.Online : LiveStatus.Offline;
                session.NotifyChanged(ChangedType.Info, room.LiveStatus == LiveStatus.Online ? "直播中" : "未开播");
            }
        }

        private static string Find(string content, string pattern)
        {
            var match = Regex.Match(content, pattern);
            return match.Success ? Regex.Unescape(match.Groups[1].Value) : null;
        }
    }
}
