/*
 * Exposes the multi-push config and a settable room list, with Update overloads for an audio code,
 * a video code or a room, plus Remove and an Exist check by name.
 */
using System.Collections.Generic;

namespace RENTEVIA.Abstract
{
    public interface IMultiPushRoomProvider
    {
        IMultiPushConfig Config { get; }

        IEnumerable<IMultiPushRoom> RoomListView { get; set; }

        void Update(IMultiPushAudioCode audioCode);
        void Update(IMultiPushVedioCode vedioCode);
        void Update(IMultiPushRoom room);
        void Remove(IMultiPushRoom room);
        bool Exist(string name);
    }
}
