/*
 * Keeps the known live rooms in memory and mirrors each one to its own JSON file, named by the
 * room's platform Id, under the per-user MultiPush data folder. The constructor starts an
 * asynchronous load of every file there. Update and Delete block on ReadyResetEvent until that
 * load has added all rooms. The collection is locked for each lookup and change, and savelocker
 * keeps file reads and writes from overlapping. Saves run in the background and swallow errors, so
 * a failed write leaves only the in-memory change.
 */
using Calabash.Common;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace RENTEVIA.Services
{

    [Inject(LifetimeType.Singleton)]
    class MultiPushLiveRoomManager : IMultiPushLiveRoomManager
    {
        public IEnumerable<IMultiPushLiveRoom> LiveRoomCollection => liveRoomCollection;

        private readonly string applicationDataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Calabash", "Rentevia", "MultiPush", "user");
        private readonly List<IMultiPushLiveRoom> liveRoomCollection = new List<IMultiPushLiveRoom>();

        readonly object savelocker = new object();

        /// <summary>
        /// Starts unset and is set once the initial load finishes; nothing resets it, so every
        /// later wait returns immediately.
        /// </summary>
        System.Threading.ManualResetEvent ReadyResetEvent = new System.Threading.ManualResetEvent(false);

        public MultiPushLiveRoomManager()
        {
            LoadFile();
        }

        /// <summary>
        /// Matches a room by platform and platform Id. An unknown room is stored as the given
        /// object. A known one keeps its instance and merges only the parts whose concrete types
        /// match, so an item of another implementation type leaves the stored room unchanged.
        /// </summary>
        public void Update(IMultiPushLiveRoom item)
        {
            // Waits until loading finishes, so a saved room is found and not added twice.
            ReadyResetEvent.WaitOne();

            IMultiPushLiveRoom same;
            lock (this.liveRoomCollection)
            {
                // 查找是否已经存在相同的房间
                same = this.liveRoomCollection.FirstOrDefault(room => room.LiveRoomPlatForm.PlatForm == item.LiveRoomPlatForm.PlatForm
                                                                        && room.LiveRoomPlatForm.Id == item.LiveRoomPlatForm.Id);

                //不存在这个liveroom， 添加
                if (same == null)
                {
                    this.liveRoomCollection.Add(item);
                }
            }

            // 房间已存在，更新房间属性
            if (same is MultiPushLiveRoom old)
            {
                if (item.LiveRoomUserInfo is MultiPushLiveRoomUserInfo userInfo)
                {
                    old.Update(userInfo);
                }
                if (item.LiveRoomPlatForm is MultiPushLiveRoomPlatForm plaformInfo)
                {
                    old.Update(plaformInfo);
                }
                if (item.LiveRoomUserProfile is MultiPushDoyuinLiveRoomProfile userProfile)
                {
                    old.Update(userProfile);
                }
            }

            // The file holds the incoming item as given, not the merged stored room, and its name
            // comes from the platform Id alone.
            string filename = System.IO.Path.Combine(this.applicationDataPath, item.LiveRoomPlatForm.Id);

            // 保存liveroom 配置
            Save(item, filename);
        }

        /// <summary>
        /// Only a DouYin room with this Id is taken out of the list, but the file with that name is
        /// deleted whatever its platform; deletion errors are ignored.
        /// </summary>
        public void Delete(string id)
        {
            ReadyResetEvent.WaitOne();

            lock (this.liveRoomCollection)
            {
                var room = this.liveRoomCollection.FirstOrDefault(room => room.LiveRoomPlatForm.PlatForm == MultiPushPlatForm.DouYin && room.LiveRoomPlatForm.Id == id);

                if (room != null)
                {
                    this.liveRoomCollection.Remove(room);
                }
            }
            string filename = Path.Combine(this.applicationDataPath, id);
            try
            {
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Being async void, callers cannot await this or see failures; FileMode.Create replaces
        /// the whole file.
        /// </summary>
        private async void Save(IMultiPushLiveRoom liveroom, string filename)
        {
            await Task.Run(() =>
            {
                try
                {
                    string json = JsonConvert.SerializeObject(liveroom, Formatting.None);
                    byte[] encoded = Encoding.UTF8.GetBytes(json);
                    lock (savelocker)
                    {
                        using (var stream = new FileStream(filename, FileMode.Create, FileAccess.Write))
                        {
                            stream.Write(encoded, 0, encoded.Length);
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

        /// <summary>
        /// Runs on a worker thread: creates the folder on first run, then loads files one at a
        /// time, waiting for each before the next, and adds each room that parsed. The ready event
        /// is set only after the last file.
        /// </summary>
        private async void LoadFile()
        {
            await Task.Run(() =>
            {
                if (!Directory.Exists(this.applicationDataPath))
                {
                    Directory.CreateDirectory(this.applicationDataPath);
                }

                var files = Directory.GetFiles(this.applicationDataPath);

                if (files != null)
                {
                    files.ToList().ForEach(file =>
                    {
                        this.LoadFile(file).ContinueWith(t =>
                        {
                            if (t.IsFaulted)
                            {
                                return;
                            }

                            IMultiPushLiveRoom item = t.Result;
                            if (item == null)
                            {
                                return;
                            }
                            lock (this.liveRoomCollection)
                            {
                                liveRoomCollection.Add(item);
                            }
                        }, TaskContinuationOptions.OnlyOnRanToCompletion).Wait();
                    });
                }

                ReadyResetEvent.Set();
            });
        }

        /// <summary>
        /// Returns null for a missing or empty file or for any read or parse failure, so a corrupt
        /// file is skipped instead of stopping the load. Deserializes into the concrete
        /// MultiPushLiveRoom, the type Update needs in order to merge into a stored room.
        /// </summary>
        private async Task<IMultiPushLiveRoom> LoadFile(string filename)
        {
            return await Task.Run(() =>
           {
               IMultiPushLiveRoom liveroom = null;
               if (File.Exists(filename))
               {
                   try
                   {
                       using (var memory = new MemoryStream())
                       {
                           lock (this.savelocker)
                           {
                               using (var inStream = new FileStream(filename, FileMode.Open, FileAccess.Read))
                               {
                                   inStream.CopyTo(memory);
                               }
                           }
                           var content = Encoding.UTF8.GetString(memory.ToArray());

                           if (!string.IsNullOrEmpty(content))
                           {
                               liveroom = JsonConvert.DeserializeObject<MultiPushLiveRoom>(content);
                           }
                       }
                   }
                   catch (Exception)
                   {
                   }
                   return liveroom;
               }
               return liveroom;
           });
        }

        /// <summary>
        /// Looks up by user Id across every platform.
        /// </summary>
        public bool Exist(string userid)
        {
            lock (this.liveRoomCollection)
                return this.liveRoomCollection.Any(liveroom => liveroom.LiveRoomUserInfo.UserId == userid);
        }

    }

}
