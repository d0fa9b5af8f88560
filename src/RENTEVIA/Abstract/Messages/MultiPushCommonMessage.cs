/*
 * JSON message shapes for multi-push traffic, all deriving from MultiPushBaseMessage so each
 * carries a cmd string beside its own fields. The full and codec messages keep their payload in
 * private fields tagged JsonProperty and expose it read-only through interface-typed getters
 * marked JsonIgnore, so each part is written once. The stream, stream-status and connect-status
 * types are flat records keyed by stream_id.
 */
using Calabash.Protocol;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RENTEVIA.Abstract.Messages
{
    public class MultiPushStream : IMultiPushStream
    {
        [JsonProperty("rtmp_key")]
        public string Key { get; set; }
        [JsonProperty("rtmp_path")]
        public string Path { get; set; }
        [JsonProperty("stream_delay")]
        public string Delay { get; set; }
        [JsonProperty("stream_id")]
        public string Id { get; set; }
        [JsonProperty("stream_name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// cmd is the only key this base adds; subclasses serialize their keys beside it.
    /// </summary>
    public class MultiPushBaseMessage : IMultiPushMessage
    {
        [JsonProperty("cmd")]
        public string Cmd { get; set; }
    }

    public class MultiPushFullMessage : MultiPushBaseMessage, IMultiPushFullMessage
    {
        /// <summary>
        /// Private, yet read and written by Newtonsoft because of JsonProperty; the getters below
        /// are ignored so acodec is not emitted twice.
        /// </summary>
        [JsonProperty("acodec")]
        private MultiPushAudioCode audioCode;
        [JsonProperty("vcodec")]
        private MultiPushVedioCode vedioCode;
        [JsonProperty("streams")]
        private List<MultiPushStream> streams;

        [JsonIgnore]
        public IMultiPushAudioCode AudioCode => audioCode;

        [JsonIgnore]
        public IMultiPushVedioCode VedioCode => vedioCode;

        [JsonIgnore]
        public IEnumerable<IMultiPushStream> Streams => streams;

        /// <summary>
        /// Each Update overload swaps in the given reference with no copy or merge; passing null
        /// clears that part and its getter then returns null.
        /// </summary>
        public void Update(MultiPushAudioCode audioCode)
        {
            this.audioCode = audioCode;
        }

        public void Update(MultiPushVedioCode vedioCode)
        {
            this.vedioCode = vedioCode;
        }

        public void Update(List<MultiPushStream> streams)
        {
            this.streams = streams;
        }
    }

    public class MultiPushStreamMessage : MultiPushBaseMessage, IMultiPushStreamMessage
    {
        [JsonProperty("rtmp_key")]
        public string RtmpKey { get; set; }
        [JsonProperty("rtmp_path")]
        public string RtmpPath { get; set; }
        [JsonProperty("stream_delay")]
        public string StreamDelay { get; set; }
        [JsonProperty("stream_id")]
        public string StreamId { get; set; }
        [JsonProperty("stream_name")]
        public string StreamName { get; set; }
    }

    /// <summary>
    /// Live time, lost-frame rate and bitrate arrive as strings, so any arithmetic needs parsing
    /// first.
    /// </summary>
    public class MultiPushStreamStatusMessage : MultiPushBaseMessage, IMultiPushStreamStatusMessage
    {
        [JsonProperty("stream_id")]
        public string StreamId { get; set; }
        [JsonProperty("live_time")]
        public string LiveTime { get; set; }
        [JsonProperty("lost_frame_rate")]
        public string LostFrameRate { get; set; }
        [JsonProperty("realtime_bitrate")]
        public string RealtimeBitrate { get; set; }
        [JsonProperty("stream_name")]
        public string StreamName { get; set; }
    }

    public class MultiPushCodeMessage : MultiPushBaseMessage, IMultiPushCodeMessage
    {
        /// <summary>
        /// With no setter or Update method here, within this class only JSON deserialization fills
        /// these fields.
        /// </summary>
        [JsonProperty("acodec")]
        private MultiPushAudioCode audioCode;
        [JsonProperty("vcodec")]
        private MultiPushVedioCode vedioCode;

        [JsonIgnore]
        public IMultiPushAudioCode AudioCode => audioCode;

        [JsonIgnore]
        public IMultiPushVedioCode VedioCode => vedioCode;
    }

    /// <summary>
    /// Connection status for one stream: status_tips goes to Message and status_code to Code, both
    /// kept as strings.
    /// </summary>
    public class MultiPushConnectStatusMessage : MultiPushBaseMessage, IMultiErrorMessage
    {
        [JsonProperty("stream_id")]
        public string StreamId { get; set; }
        [JsonProperty("status_tips")]
        public string Message { get; set; }
        [JsonProperty("status_code")]
        public string Code { get; set; }
    }
}
