using Calabash.Common;
using RENTEVIA.Abstract;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace RENTEVIA.Services.DanmuServices
{
    /// <summary>
    /// One room list per platform, kept for the whole run so each manager window shows the rooms
    /// added before it opened.
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    class DanmuRoomManagerService : IDanmuRoomManagerService
    {
        private (DanmuRoomListType Type, IDanmuRoom Room) lastAdded;

        public Dictionary<DanmuRoomListType, ObservableCollection<IDanmuRoom>> DanmuRoomListDictionary { get; } = new Dictionary<DanmuRoomListType, ObservableCollection<IDanmuRoom>>();

        public DanmuRoomManagerService()
        {
            foreach (DanmuRoomListType type in Enum.GetValues(typeof(DanmuRoomListType)))
            {
                DanmuRoomListDictionary.Add(type, new ObservableCollection<IDanmuRoom>());
            }
        }

        public ObservableCollection<IDanmuRoom> GetDanmuRommList(DanmuRoomListType type)
        {
            return DanmuRoomListDictionary[type];
        }

        public void AddNewRoom(DanmuRoomListType type, IDanmuRoom danmuRoom)
        {
            GetDanmuRommList(type).Add(danmuRoom);
            lastAdded = (type, danmuRoom);
        }

        /// <summary>
        /// Deletes the room added last through <see cref="AddNewRoom"/>.
        /// </summary>
        public void DeleteRoom()
        {
            if (lastAdded.Room != null)
            {
                GetDanmuRommList(lastAdded.Type).Remove(lastAdded.Room);
                lastAdded = default;
            }
        }
    }
}
