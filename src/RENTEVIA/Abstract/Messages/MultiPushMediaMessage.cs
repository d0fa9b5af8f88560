/*
 * Media playback JSON: an item with id, url, duration and position percent, a control message
 * carrying a list of items, and a status message reporting current position and duration.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RENTEVIA.Abstract.Messages
{
    public class MultiPushMedia : IMultiPushMedia
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("url")]
        public string Url { get; set; }
        [JsonProperty("duration")]
        public int Duration { get; set; }
        [JsonProperty("pos_percent")]
        public double PosPercent { get; set; }
    }

    public class MultiPushMediaControlMessage : MultiPushBaseMessage
    {
        [JsonProperty("medias")]
        public IEnumerable<MultiPushMedia> Medias { get; set; }
    }

    public class MultiPushMediaStatusMessage : MultiPushBaseMessage, IMultiPushMediaStatusMessage
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        /// <summary>
        /// Position and duration are doubles here, while MultiPushMedia.Duration is an int.
        /// </summary>
        [JsonProperty("cur_pos")]
        public double CurPosition { get; set; }
        [JsonProperty("duration")]
        public double Duration { get; set; }
    }
}
