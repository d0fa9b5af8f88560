// Stand-in for the session with Douyin's live-room service (its web API, reached with the user's
// Douyin cookies), which cannot be reached here. It plays the service's side: the account behind the
// sign-in cookie (sessionid), a new room with its push address (an rtmp address on this machine) and
// key on every CreateRoom, Connect/Close only mark the session, and the room's live state reaches the
// program when the service reports it (Report, as Douyin's status feed would).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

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

        /// <summary>
        /// The account is named by its sign-in cookie: the same cookie gives the same id on every run.
        /// </summary>
        public DouyinUserInfo GetUserInfo(List<Cookie> cookieList)
        {
            var session = cookieList?.FirstOrDefault(c => c.Name == "sessionid" && !string.IsNullOrEmpty(c.Value));
            if (session == null)
            {
                return null;
            }
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(session.Value));
            var uid = (BitConverter.ToUInt64(hash, 0) % 9_000_000_000_000_000UL + 1_000_000_000_000_000UL).ToString();
            return new DouyinUserInfo(uid, uid, "抖音用户" + uid.Substring(uid.Length - 4), "");
        }

        /// <summary>
        /// Opens a new room for the signed-in account with the title, categories and delay given.
        /// </summary>
        public DouyinRoomInfo CreateRoom(DouyinRoomInfo douyinRoomInfo)
        {
            var user = GetUserInfo(douyinRoomInfo.CookieList);
            if (user == null)
            {
                return new DouyinRoomInfo { StatusCode = 20003, Prompts = "用户未登录" };
            }
            string Digits() => RandomNumberGenerator.GetInt32(100_000_000, int.MaxValue).ToString() + RandomNumberGenerator.GetInt32(100_000_000, int.MaxValue);
            var streamId = Digits();
            return new DouyinRoomInfo
            {
                StatusCode = 0,
                CookieList = douyinRoomInfo.CookieList,
                RoomID = "7" + Digits(),
                RoomTitle = douyinRoomInfo.RoomTitle,
                MainCategoryID = douyinRoomInfo.MainCategoryID,
                SubCategoryID = douyinRoomInfo.SubCategoryID,
                Delay = douyinRoomInfo.Delay,
                GetMode = douyinRoomInfo.GetMode,
                LiveUrl = "rtmp://localhost/third",
                LiveCode = $"stream-{streamId}?expire={DateTimeOffset.UtcNow.AddDays(7).ToUnixTimeSeconds()}&sign={Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant()}",
                StreamID = streamId,
                UserID = user.UID,
                UserNickName = user.NickName
            };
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
