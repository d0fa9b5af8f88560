/*
 * Pairs a platform id string with a MultiPushPlatForm value under the id and platform JSON keys.
 */
using Newtonsoft.Json;

namespace RENTEVIA.Abstract.Messages
{
    public class MultiPushLiveRoomPlatForm : IMultiPushLiveRoomPlatForm
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("platform")]
        public MultiPushPlatForm PlatForm { get; set; }
    }
}
