using System;
using System.Collections.Generic;

namespace LiveTool.Interface.Services
{
    /// <summary>
    /// State of the room a danmu component follows.
    /// </summary>
    public enum RoomStatus
    {
        Closed,
        Connecting,
        Open
    }

    /// <summary>
    /// Gives the session that brings one platform's live room messages in.
    /// </summary>
    public interface IDanmuSessionFactory
    {
        /// <summary>
        /// A session for the room; it connects on <see cref="IDanmuSession.Open"/>. The cookies
        /// are the signed-in platform account's, read when the session opens.
        /// </summary>
        IDanmuSession Create(string platformId, string roomId, IReadOnlyDictionary<string, object> cookies);
    }

    /// <summary>
    /// One connection to a platform's comment server.
    /// </summary>
    public interface IDanmuSession
    {
        void Open();

        void Close();

        /// <summary>
        /// A message of the room, as one of the LiveTool.Interface.DataModels.Danmu types
        /// (RoomOpenArgs first, then ChatMessage, GiveGiftMessage... or an IEnumerable of Gift
        /// when the gift list changes); the sender is the session.
        /// </summary>
        event EventHandler<object> OnMessage;
    }
}
