using RENTEVIA.Abstract;

namespace RENTEVIA.Services.Record
{
    /// <summary>
    /// A live room to record; RoomId is the last segment of the room URL's path.
    /// </summary>
    class RecordRoom : IRecordRoom
    {
        public string RoomId { get; set; }
        public string UserId { get; set; }
        public string RoomUrl { get; set; }
        public string RefenceUrl { get; set; }
        public string Nick { get; set; }
        public string Title { get; set; }
        public LiveStatus LiveStatus { get; set; }
        public string LiveUrl { get; set; }

        /// <summary>
        /// What the cache keeps of the room; the live state is read again after loading.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public object Cache => new RecordRoom { RoomId = RoomId, UserId = UserId, RoomUrl = RoomUrl, RefenceUrl = RefenceUrl, Nick = Nick, Title = Title };

        /// <summary>
        /// The same room of the same platform: this room is on the platform's host and has the
        /// other's id.
        /// </summary>
        public bool Equals(IRecordPlatform platform, IRecordRoom room)
        {
            return platform != null && room != null && (RoomUrl ?? "").Contains(platform.Host) && room.RoomId == RoomId;
        }
    }
}
