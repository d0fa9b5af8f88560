/*
 * Live room record built from three JSON parts, user info, profile and platform, held in private
 * properties that Newtonsoft fills through JsonProperty and exposed read-only by interface-typed
 * getters it ignores.
 */
namespace RENTEVIA.Abstract.Messages
{
    using Newtonsoft.Json;

    public class MultiPushLiveRoom : IMultiPushLiveRoom
    {
        [JsonProperty("userinfo")]
        private MultiPushLiveRoomUserInfo liveRoomUserInfo { get; set; }
        /// <summary>
        /// Typed as the Doyuin profile, so the userprofile key deserializes into that subclass with
        /// its category and mode fields.
        /// </summary>
        [JsonProperty("userprofile")]
        private MultiPushDoyuinLiveRoomProfile liveRoomUserProfile { get; set; }
        [JsonProperty("platform")]
        private MultiPushLiveRoomPlatForm liveRoomPlatForm { get; set; }

        [JsonIgnore]
        public IMultiPushLiveRoomUserInfo LiveRoomUserInfo => liveRoomUserInfo;

        [JsonIgnore]
        public IMultiPushLiveRoomUerProfile LiveRoomUserProfile => liveRoomUserProfile;

        [JsonIgnore]
        public IMultiPushLiveRoomPlatForm LiveRoomPlatForm => liveRoomPlatForm;

        /// <summary>
        /// Each Update overload replaces one part by reference; null clears it.
        /// </summary>
        public void Update(MultiPushLiveRoomUserInfo liveRoomUserInfo)
        {
            this.liveRoomUserInfo = liveRoomUserInfo;
        }

        public void Update(MultiPushDoyuinLiveRoomProfile liveRoomUserProfile)
        {
            this.liveRoomUserProfile = liveRoomUserProfile;
        }

        public void Update(MultiPushLiveRoomPlatForm liveRoomPlatForm)
        {
            this.liveRoomPlatForm = liveRoomPlatForm;
        }
    }
}
