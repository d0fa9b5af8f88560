/*
 * Holds the multi-push encoder settings and the list of push rooms. Json.NET serializes them from
 * private fields, while the public getters are JsonIgnore, so the file format follows the
 * JsonProperty names. The Update overloads either overwrite codec values or, in list-only mode,
 * merge a freshly reported codec list into what was saved. Rooms are matched by stream Id: an
 * unknown Id adds a room and raises RoomAdd, a known one is edited in place and raises
 * RoomChanged, and Remove raises RoomDelete.
 */
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.AuthorityModel;
using RENTEVIA.Abstract.Messages;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RENTEVIA.Services
{
    class MultiPushConfig : IMultiPushConfig
    {
        [JsonProperty("acodec")]
        private MultiPushAudioCode audioCode;

        [JsonProperty("vcodec")]
        private MultiPushVedioCode vedioCode;

        [JsonProperty("platforms")]
        private List<MultiPushRoomConfig> roomsConfig;

        public event EventHandler<IMultiPushRoom> RoomAdd;
        public event EventHandler<IMultiPushRoom> RoomChanged;
        public event EventHandler<IMultiPushRoom> RoomDelete;

        public MultiPushConfig()
        {
            this.roomsConfig = new List<MultiPushRoomConfig>();
        }

        /// <summary>
        /// With onlyList false the incoming code and bitrate replace the saved ones; with true the
        /// saved choices win unless they are empty or unusable. The code list is replaced in both
        /// modes.
        /// </summary>
        public void Update(IMultiPushAudioCode audioCode, bool onlyList = false)
        {
            if (this.audioCode == null)
            {
                this.audioCode = new MultiPushAudioCode();
            }


            if (!onlyList)
            {
                this.audioCode.Code = audioCode.Code;
                this.audioCode.Bitrate = audioCode.Bitrate;
            }
            else
            {
                //如果本地配置文件未找到编码器配置默认选择obs的。
                if (string.IsNullOrEmpty(this.audioCode.Code) || !audioCode.CodeList.Contains(this.audioCode.Code))
                {
                    // Reached when the saved code is empty or absent from the newly reported list,
                    // so a stale encoder name is not kept.
                    this.audioCode.Code = audioCode.Code;
                }
                // Zero means no saved bitrate: saved 0 with reported 128 gives 128, while a saved
                // 96 stays 96.
                this.audioCode.Bitrate = this.audioCode.Bitrate == 0 ? audioCode.Bitrate : this.audioCode.Bitrate;
            }


            this.audioCode.CodeList = audioCode.CodeList;
        }
        /// <summary>
        /// Follows the same merge rules as the audio overload, extended to minimum and resolution;
        /// an empty resolution counts as unset, like a zero number.
        /// </summary>
        public void Update(IMultiPushVedioCode vedioCode, bool onlyList = false)
        {
            if (this.vedioCode == null)
            {
                this.vedioCode = new MultiPushVedioCode();
            }

            if (!onlyList)
            {
                this.vedioCode.Code = vedioCode.Code;
                this.vedioCode.Bitrate = vedioCode.Bitrate;
                this.vedioCode.Min = vedioCode.Min;
                this.vedioCode.Resolution = vedioCode.Resolution;
            }
            else
            {
                //如果本地配置文件未找到编码器配置默认选择obs的。
                if (string.IsNullOrEmpty(this.vedioCode.Code) || !vedioCode.CodeList.Contains(this.vedioCode.Code))
                {
                    this.vedioCode.Code = vedioCode.Code;
                }

                this.vedioCode.Bitrate = this.vedioCode.Bitrate == 0 ? vedioCode.Bitrate : this.vedioCode.Bitrate;
                this.vedioCode.Min = this.vedioCode.Min == 0 ? vedioCode.Min : this.vedioCode.Min;
                this.vedioCode.Resolution = string.IsNullOrEmpty(this.vedioCode.Resolution) ? vedioCode.Resolution : this.vedioCode.Resolution;
            }

            this.vedioCode.CodeList = vedioCode.CodeList;

        }

        [JsonIgnore]
        public IMultiPushAudioCode AudioCode => this.audioCode;

        [JsonIgnore]
        public IMultiPushVedioCode VedioCode => this.vedioCode;

        [JsonIgnore]
        public IEnumerable<IMultiPushRoom> RoomsConfig => this.roomsConfig;

        /// <summary>
        /// The lookup compares stream Ids with null propagation, so a stored room whose stream is
        /// null matches an incoming room whose stream or Id is null.
        /// </summary>
        public void Update(IMultiPushRoom config)
        {
            if (this.roomsConfig != null)
            {
                //1、roomconfig 为空, 添加roomconfig
                //2、roomconfig 存在，修改roomconfig
                var room = this.roomsConfig.FirstOrDefault(item => item.Stream?.Id == config.Stream?.Id);


                if (room == null)
                {
                    // The new room gets its own stream copy rather than holding the caller's
                    // object.
                    var roomconfig = new MultiPushRoomConfig()
                    {
                        PlatForm = config.PlatForm,
                        Remark = config.Remark,
                    };
                    roomconfig.Update(config.Stream);

                    // Locked on the list itself, the same object the room provider locks while
                    // serializing the config, so the two do not overlap.
                    lock (this.roomsConfig)
                        this.roomsConfig.Add(roomconfig);

                    this.RoomAdd?.Invoke(this, roomconfig);
                }
                else
                {
                    room.PlatForm = config.PlatForm;
                    room.Remark = config.Remark;
                    room.Update(config.Stream);

                    this.RoomChanged?.Invoke(this, room);
                }
            }
        }
        /// <summary>
        /// Matches by stream Id, as Update does; an unknown room is ignored and RoomDelete is not
        /// raised.
        /// </summary>
        public void Remove(IMultiPushRoom room)
        {
            if (this.roomsConfig != null)
            {
                var roomconfig = this.roomsConfig.FirstOrDefault(item => item.Stream?.Id == room.Stream?.Id);

                if (roomconfig != null)
                {
                    lock (this.roomsConfig)
                        this.roomsConfig.Remove(roomconfig);
                    this.RoomDelete?.Invoke(this, roomconfig);
                }
            }
        }

    }

    /// <summary>
    /// One persisted push target: platform, remark and a privately owned stream copy written under
    /// "stream". Status and StreamStatus are JsonIgnore, so they exist only at runtime and start at
    /// their defaults after loading.
    /// </summary>
    class MultiPushRoomConfig : IMultiPushRoom
    {

        [JsonProperty("stream")]
        private MultiPushStream stream;

        [JsonProperty("platform")]
        public MultiPushPlatForm PlatForm { get; set; }

        [JsonProperty("remark")]
        public string Remark { get; set; }

        [JsonIgnore]
        public IMultiPushStream Stream => stream;


        /// <summary>
        /// Creates the owned stream on first use, then copies each field into it, so later changes
        /// to the caller's object do not leak in.
        /// </summary>
        public void Update(IMultiPushStream stream)
        {
            if (this.stream == null)
            {
                this.stream = new MultiPushStream();
            }

            //编辑的时候要用id。
            this.stream.Id = stream.Id;
            this.stream.Key = stream.Key;
            this.stream.Name = stream.Name;
            this.stream.Path = stream.Path;
            this.stream.Delay = stream.Delay;
        }

        [JsonIgnore]
        public IMultiPushStreamStatus StreamStatus { get; }

        [JsonIgnore]
        public MultiPushStreamPushStatus Status { get; set; }
    }

}
