/*
 * Splits a multi-push live room into three parts: its platform with an id, the user with an id and
 * cookies, and a profile holding room name, room id and stream id. The Douyin profile adds a main
 * category, a sub category and a live mode number.
 */
using RENTEVIA.Abstract.Consts;
using RENTEVIA.Abstract.MultipushModel;
using Language = Calabash.Util.Language;

namespace RENTEVIA.Abstract
{
    public interface IMultiPushLiveRoom
    {
        IMultiPushLiveRoomPlatForm LiveRoomPlatForm { get; }

        IMultiPushLiveRoomUserInfo LiveRoomUserInfo { get; }

        IMultiPushLiveRoomUerProfile LiveRoomUserProfile { get; }
    }

    public interface IMultiPushLiveRoomPlatForm
    {
        string Id { get; }

        MultiPushPlatForm PlatForm { get; }
    }

    public interface IMultiPushLiveRoomUserInfo
    {
        string UserId { get; }

        string Cookies { get; set; }
    }

    public interface IMultiPushLiveRoomUerProfile
    {
        string RoomName { get; set; }

        string RoomId { get; set; }

        string StreamId { get; set; }
    }

    public interface IMultiPushDoyuinLiveRoomProfile : IMultiPushLiveRoomUerProfile
    {
        string MainCategory { get; set; }

        string SubCategory { get; set; }

        int LiveMode { get; set; }
    }
}
