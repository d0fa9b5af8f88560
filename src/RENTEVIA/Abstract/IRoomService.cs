/*
 * Manages room sessions and a string-keyed cookie map. CreateRoom takes a platform id and an
 * optional room id that defaults to empty, FindRoom looks a session up by its session id, and
 * Connect comes plain or with a danmu window title.
 */
using System.Collections.Generic;

namespace RENTEVIA.Abstract
{
    public interface IRoomService
    {
        Dictionary<string, object> cookies { get; }
        IEnumerable<IRoomSession> RoomCollection { get; }
        IRoomSession CreateRoom(string platformId, string roomId = "");
        IRoomSession FindRoom(string sessionId);
        void RemoveRoom(IRoomSession roomSession);
        void Connect(IRoomSession roomSession);
        void ConnectWithDanmuWindow(IRoomSession roomSession, string windowTitle = "");
        void Disconnect(IRoomSession roomSession);
    }
}
