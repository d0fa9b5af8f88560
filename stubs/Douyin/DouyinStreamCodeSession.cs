// Stand-in for the session with Douyin's live-room service (its web API, reached with the user's
// Douyin cookies), which cannot be reached here. It keeps the room it is given: CreateRoom answers
// that room as created, Connect/Close only mark the session, and the room's live state reaches the
// program when the service reports it (Report, as Douyin's status feed would).
using System;
using System.Collections.Generic;
using System.Net;

namespace RENTEVIA.Abstract
{
    public class DouyinStreamCodeSession : IDouyinStreamCodeSession
    {
        public DouyinRoomInfo RoomInfo { get; set; }

        public bool IsConnected { get; private set; }

        public event EventHandler<DouyinLiveData> OnDouyinLiveData;

        public Dictionary<DouyinCategory, List<DouyinCategory>> GetCategory(string deviceKey, string installKey)
        {
            return new Dictionary<DouyinCategory, List<DouyinCategory>>();
        }

        public DouyinUserInfo GetUserInfo(List<Cookie> cookieList)
        {
            return null;
        }

        public DouyinRoomInfo CreateRoom(DouyinRoomInfo douyinRoomInfo)
        {
            douyinRoomInfo.StatusCode = 0;
            return douyinRoomInfo;
        }

        public void Connect()
        {
            IsConnected = true;
        }

        public void Close()
        {
            IsConnected = false;
        }

        /// <summary>Service side: the room's live state changed.</summary>
        internal void Report(int statusCode, string message)
        {
            OnDouyinLiveData?.Invoke(this, new DouyinLiveData { UserId = RoomInfo?.UserID, StatusCode = statusCode, Message = message });
        }
    }
}
