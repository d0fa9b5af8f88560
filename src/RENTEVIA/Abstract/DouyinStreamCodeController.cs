/*
 * Describes the Douyin stream code flow: a window view model that edits a room's info, a service
 * that tracks sessions and connects, closes or refreshes a room per user id, and a session that
 * fetches categories, reads user info from cookies and creates rooms.
 */
using RENTEVIA.Abstract;
using System.Collections.Generic;
using System.Net;
using System.Web;
using Calabash.UI.Common;

namespace RENTEVIA.Abstract
{
    public interface IDouyinStreamCode : IStreamCodeWindow, IWindowViewModel
    {
        void EditStreamCode(DouyinRoomInfo douyinRoomInfo);
    }

    public interface IDouyinStreamCodeService : IStreamCodeService
    {
        void AddSession(DouyinStreamCodeSession session);

        void EditStreamCode(WindowStartConfig windowStartConfig, DouyinRoomInfo douyinRoomInfo);

        void Connect(string userId);

        void Close(string userId);

        DouyinRoomInfo UpdateRoom(string userId);
    }

    public interface IDouyinStreamCodeSession
    {
        DouyinRoomInfo RoomInfo { get; set; }

        Dictionary<DouyinCategory, List<DouyinCategory>> GetCategory(string deviceKey, string installKey);

        DouyinUserInfo GetUserInfo(List<Cookie> cookieList);

        DouyinRoomInfo CreateRoom(DouyinRoomInfo douyinRoomInfo);

        void Connect();

        void Close();
    }
}
