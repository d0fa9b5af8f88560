/*
 * Owns the multi-push configuration. It loads multipushconfig.json from the MultiPush data folder
 * when constructed, applies each codec or room edit to the in-memory MultiPushConfig, and then
 * saves the config again in the background. When the dispatcher delivers a full message, it merges
 * the reported encoder lists into the saved choices. It replies with the complete settings and, if
 * both codecs are known, a separate codec message. Removing a room also asks the live room manager
 * to delete the live room stored under the same stream Id.
 */
using Calabash.Common;
using Calabash.Common.Dependency;
using RENTEVIA.Abstract.Messages;
using RENTEVIA.Abstract;
using RENTEVIA.Common.Net.Sockets;
using RENTEVIA.Common.Net.Sockets.EventArgs;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RENTEVIA.Services
{
    [Inject(LifetimeType.Singleton)]
    class MultiPushRoomProvider : IMultiPushRoomProvider
    {
        private readonly string multipushconfigfile;

        private MultiPushConfig config;

        private readonly IMultiPushDispactcher multiPushDispactcher;
        private readonly IMultiPushLiveRoomManager multiPushLiveRoomManager;

        private readonly string applicationDataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Calabash", "Rentevia", "MultiPush");
        /// <summary>
        /// Static, so it is shared across instances; reads here and background writes never
        /// overlap.
        /// </summary>
        private static readonly object save_lock = new object();

        public MultiPushRoomProvider(IMultiPushDispactcher multiPushDispactcher, IMultiPushLiveRoomManager multiPushLiveRoomManager)
        {
            this.multiPushDispactcher = multiPushDispactcher;
            this.multiPushLiveRoomManager = multiPushLiveRoomManager;
            this.config = new MultiPushConfig();
            this.multipushconfigfile = Path.Combine(this.applicationDataPath, "multipushconfig.json");
            // Runs before the folder check; a missing file simply leaves the empty config created
            // above.
            this.LoadConfigFromFile();

            if (!System.IO.Directory.Exists(this.applicationDataPath))
            {
                System.IO.Directory.CreateDirectory(this.applicationDataPath);

            }

            this.multiPushDispactcher.OnFullMessage += OnFullMessage;
            // Starts empty; nothing in this class adds to it.
            this.RoomListView = new List<MultiPushRoomConfig>();
        }

        /// <summary>
        /// Merges in list-only mode, so saved codec choices survive unless they are missing from
        /// the reported lists, then replies with the full state. The merge is not written to disk
        /// here; it persists with the next save.
        /// </summary>
        private void OnFullMessage(object sender, MultiPushFullMessage e)
        {
            this.config.Update(e.AudioCode, true);
            this.config.Update(e.VedioCode, true);
            this.SendFullMessage();
        }

        /// <summary>
        /// Builds fresh copies of the codecs and streams so the serialized message shares no
        /// objects with the config. For example, with audio known and video null, it sends an
        /// UpdateAllSettings message holding audio and streams only, and no UpdateCodec message.
        /// Any exception, such as a room without a stream, drops the send silently.
        /// </summary>
        private void SendFullMessage()
        {
            if (this.config != null)
            {
                try
                {
                    MultiPushFullMessage msg = new MultiPushFullMessage()
                    {
                        Cmd = "UpdateAllSettings",
                    };

                    MultiPushAudioCode acodec = null;
                    if (this.config.AudioCode != null)
                    {
                        acodec = new MultiPushAudioCode()
                        {
                            Code = this.config.AudioCode.Code,
                            Bitrate = this.config.AudioCode.Bitrate,
                            CodeList = this.config.AudioCode.CodeList
                        };
                    }

                    MultiPushVedioCode vcodec = null;
                    if (this.config.VedioCode != null)
                    {
                        vcodec = new MultiPushVedioCode()
                        {
                            Code = this.config.VedioCode.Code,
                            Bitrate = this.config.VedioCode.Bitrate,
                            Min = this.config.VedioCode.Min,
                            Resolution = this.config.VedioCode.Resolution,
                            CodeList = this.config.VedioCode.CodeList
                        };
                    }

                    // One stream per room, in the order the rooms are stored.
                    List<MultiPushStream> streams = new List<MultiPushStream>();

                    this.config.RoomsConfig.ToList().ForEach(item =>
                    {
                        var stream = new MultiPushStream()
                        {
                            Key = item.Stream.Key,
                            Id = item.Stream.Id,
                            Name = item.Stream.Name,
                            Path = item.Stream.Path,
                            Delay = item.Stream.Delay,
                        };

                        streams.Add(stream);
                    });

                    if (acodec != null)
                    {
                        msg.Update(acodec);
                    }

                    if (vcodec != null)
                    {
                        msg.Update(vcodec);
                    }

                    msg.Update(streams);

                    this.multiPushDispactcher.Send(Newtonsoft.Json.JsonConvert.SerializeObject(msg));

                    //发送同步解码参数消息
                    if (acodec != null && vcodec != null)
                    {
                        string s = Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, Object>
                    {
                        { "cmd", "UpdateCodec"},
                        { "acodec", acodec},
                        { "vcodec", vcodec}
                    });

                        this.multiPushDispactcher.Send(s);
                    }

                }
                catch
                {

                }
            }
        }



        public IMultiPushConfig Config => this.config;

        public IEnumerable<IMultiPushRoom> RoomListView { get; set; }

        /// <summary>
        /// Fire-and-forget; each save serializes and writes under save_lock, so the last save
        /// writes the newest config, and serialization holds the room list that the config locks
        /// while it adds or removes a room.
        /// </summary>
        private void SaveConfig()
        {

            Task.Run(() =>
            {
                try
                {
                    lock (save_lock)
                    {
                        string json = string.Empty;
                        lock (this.config.RoomsConfig)
                        {
                            json = Newtonsoft.Json.JsonConvert.SerializeObject(this.config, Newtonsoft.Json.Formatting.None);
                        }

                        var bytes = Encoding.UTF8.GetBytes(json);

                        // FileMode.Create truncates, so a shorter config leaves no old bytes
                        // behind.
                        using (var stream = new FileStream(this.multipushconfigfile, FileMode.Create, FileAccess.Write))
                        {

                            stream.Write(bytes, 0, bytes.Length);
                            stream.Flush();
                            stream.Close();
                        }
                    }
                }
                catch
                {
                }
            });
        }

        private void LoadConfigFromFile()
        {
            if (!System.IO.File.Exists(this.multipushconfigfile))
            {
                return;
            }

            try
            {
                using (MemoryStream memory = new MemoryStream())
                {
                    lock (save_lock)
                    {
                        using (FileStream inStream = new FileStream(this.multipushconfigfile, FileMode.Open, FileAccess.Read))
                        {
                            inStream.CopyTo(memory);
                            memory.Flush();
                        }
                    }

                    var str = Encoding.UTF8.GetString(memory.ToArray());
                    memory.Close();
                    memory.Dispose();
                    if (string.IsNullOrEmpty(str))
                    {
                        return;
                    }
                    // A null parse result keeps the empty config, and a swallowed read or parse
                    // failure leaves it in place as well.
                    config = Newtonsoft.Json.JsonConvert.DeserializeObject<MultiPushConfig>(str) ?? this.config;
                }
            }
            catch (Exception)
            {
            }

        }


        /// <summary>
        /// Each edit changes memory first, then queues a save; the call returns before the file is
        /// written.
        /// </summary>
        public void Update(IMultiPushAudioCode audioCode)
        {
            this.config.Update(audioCode);
            this.SaveConfig();
        }

        public void Update(IMultiPushVedioCode vedioCode)
        {
            this.config.Update(vedioCode);
            this.SaveConfig();
        }

        public void Update(IMultiPushRoom room)
        {
            this.config.Update(room);
            this.SaveConfig();
        }

        /// <summary>
        /// The live room file is deleted by stream Id, which the live room manager uses as its file
        /// name. An unknown room leaves the config unchanged, but the delete and the save still
        /// run.
        /// </summary>
        public void Remove(IMultiPushRoom room)
        {
            this.config.Remove(room);

            this.multiPushLiveRoomManager.Delete(room.Stream.Id);

            this.SaveConfig();
        }

        /// <summary>
        /// Compares by stream name, not Id, using ordinal case-sensitive string equality.
        /// </summary>
        public bool Exist(string name)
        {
            return this.config.RoomsConfig.Any(p => p.Stream.Name == name);
        }
    }

}
