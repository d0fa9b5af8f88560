/*
 * Audio and video codec settings mapped to snake_case JSON keys by Newtonsoft attributes; the
 * video form adds keyframe-interval and resolution fields.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RENTEVIA.Abstract.Messages
{
    public class MultiPushAudioCode : IMultiPushAudioCode
    {
        [JsonProperty("bitrate")]
        public int Bitrate { get; set; }
        [JsonProperty("cur_codec")]
        public string Code { get; set; }
        /// <summary>
        /// List from the codecs key, kept apart from the single cur_codec value in Code.
        /// </summary>
        [JsonProperty("codecs")]
        public IEnumerable<string> CodeList { get; set; }
    }

    public class MultiPushVedioCode : IMultiPushVedioCode
    {
        [JsonProperty("bitrate")]
        public int Bitrate { get; set; }
        [JsonProperty("cur_codec")]
        public string Code { get; set; }
        [JsonProperty("codecs")]
        public IEnumerable<string> CodeList { get; set; }
        /// <summary>
        /// Maps the keyint_min key, not a bitrate or size, to Min.
        /// </summary>
        [JsonProperty("keyint_min")]
        public int Min { get; set; }
        [JsonProperty("resolution")]
        public string Resolution { get; set; }
    }
}
