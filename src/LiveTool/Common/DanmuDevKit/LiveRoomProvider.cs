using System;
using System.Collections.Generic;

namespace LiveTool.Common.DanmuDevKit
{
    /// <summary>
    /// The live room a <see cref="DanmuComponent"/> follows. The cookies dictionary is the
    /// caller's, so cookies it refills are used the next time the room is selected.
    /// </summary>
    public class LiveRoomProvider
    {
        private readonly Dictionary<string, object> cookies;

        public LiveRoomProvider(Dictionary<string, object> cookies)
        {
            this.cookies = cookies;
        }

        public string PlatformId { get; private set; }

        public string RoomId { get; private set; }

        /// <summary>
        /// A copy of the cookies taken when the room was selected.
        /// </summary>
        public IReadOnlyDictionary<string, object> Cookies { get; private set; } = new Dictionary<string, object>();

        /// <summary>
        /// Raised on every selection, also of the same room, so the room is opened again (with
        /// new cookies, for example).
        /// </summary>
        public event EventHandler Changed;

        public void ValueChange(string platformId, string roomId)
        {
            PlatformId = platformId;
            RoomId = roomId;
            Cookies = new Dictionary<string, object>(cookies);
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
