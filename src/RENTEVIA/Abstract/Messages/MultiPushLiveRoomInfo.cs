/*
 * Live room account and profile data mapped to lowercase JSON keys; the abstract profile holds
 * room name, id and stream id, and the Doyuin subclass adds categories and a mode.
 */
using Newtonsoft.Json;

namespace RENTEVIA.Abstract.Messages
{
    public class MultiPushLiveRoomUserInfo : IMultiPushLiveRoomUserInfo
    {
        [JsonProperty("userid")]
        public string UserId { get; set; }
        /// <summary>
        /// Cookies travel as one string here, not a name-to-value map.
        /// </summary>
        [JsonProperty("cookies")]
        public string Cookies { get; set; }
    }

    public abstract class MultiPushLiveRoomUerProfile : IMultiPushLiveRoomUerProfile
    {
        [JsonProperty("roomname")]
        public string RoomName { get; set; }
        [JsonProperty("roomid")]
        public string RoomId { get; set; }
        [JsonProperty("streamid")]
        public string StreamId { get; set; }
    }

    public class MultiPushDoyuinLiveRoomProfile : MultiPushLiveRoomUerProfile, IMultiPushDoyuinLiveRoomProfile
    {
        [JsonProperty("maincategory")]
        public string MainCategory { get; set; }
        [JsonProperty("subcategory")]
        public string SubCategory { get; set; }
        [JsonProperty("mode")]
        public int LiveMode { get; set; }
    }
}
