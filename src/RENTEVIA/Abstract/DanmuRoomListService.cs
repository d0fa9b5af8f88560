/*
 * Names the five room platforms, numbered from one, and a manager that holds one observable room
 * collection per platform, looks rooms up by platform, and adds and deletes rooms.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace RENTEVIA.Abstract
{
    public enum DanmuRoomListType
    {
        DouYin = 1,
        TaoBao = 2,
        KuaiShou = 3,
        JingDong = 4,
        PinDuoDuo = 5
    }

    public interface IDanmuRoomManagerService
    {
        Dictionary<DanmuRoomListType, ObservableCollection<IDanmuRoom>> DanmuRoomListDictionary { get; }

        ObservableCollection<IDanmuRoom> GetDanmuRommList(DanmuRoomListType type);

        void AddNewRoom(DanmuRoomListType type, IDanmuRoom danmuRoom);

        void DeleteRoom();
    }
}
