using System;
using System.Collections.Generic;
using LiveTool.Interface.DataModels.Danmu;
using LiveTool.Interface.Services;

namespace RENTEVIA.Abstract
{
    /// <summary>
    /// Follows one live room: the room's state once it is open, and its messages as events.
    /// </summary>
    public interface IDanmuComponent
    {
        RoomStatus Status { get; }

        /// <summary>
        /// The platform id of the room ("Taobao", "DouYin", "Kuaishouapp", "Pinduoduo", "Jingdong").
        /// </summary>
        string PlatformInfo { get; }

        RoomInfo RoomInfo { get; }

        User AnchorInfo { get; }

        IEnumerable<Image> Faces { get; }

        IEnumerable<Image> Grades { get; }

        IEnumerable<Image> Titles { get; }

        IEnumerable<Gift> Gifts { get; }

        IEnumerable<string> RoomGiftList { get; }

        IEnumerable<Property> Properties { get; }

        IEnumerable<PropertyValue> PropertyValues { get; }

        event EventHandler<Logger> OnLogger;

        event EventHandler<RoomOpenArgs> OnRoomOpen;

        event EventHandler<ChatMessage> OnChatMessage;

        event EventHandler<JoinRoomMessage> OnJoinRoomMessage;

        event EventHandler<GiveGiftMessage> OnSendGiftMessage;

        event EventHandler<FollowMessage> OnFollowMessage;

        event EventHandler<NoticeMessage> OnNoticeMessage;

        event EventHandler<IEnumerable<Gift>> OnGiftChanged;

        event EventHandler<PropertyValue> OnPropertyValueChanged;

        event EventHandler<CustomMessage> OnCustomMessage;
    }
}
