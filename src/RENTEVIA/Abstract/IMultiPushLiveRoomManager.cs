/*
 * Keeps the live room collection, checks whether a room exists by user id, updates a room and
 * deletes a room by its id.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RENTEVIA.Abstract
{
    public interface IMultiPushLiveRoomManager
    {
        IEnumerable<IMultiPushLiveRoom> LiveRoomCollection { get; }

        bool Exist(string userid);

        void Update(IMultiPushLiveRoom liveroom);

        void Delete(string liveroomid);
    }
}
