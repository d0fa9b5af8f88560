using System.Collections.Generic;
using Calabash.Platform.Model;

namespace LiveTool.Interface.DataModels.Danmu
{
    /// <summary>
    /// A log line of the danmu component; level 99 is meant for the danmu page.
    /// </summary>
    public class Logger
    {
        public int Level { get; set; }

        public string Content { get; set; }
    }

    /// <summary>
    /// A user of the live room: the anchor or a viewer.
    /// </summary>
    public class User
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public UserRole Role { get; set; }
    }

    public class RoomInfo
    {
        public string RoomId { get; set; }

        public string Title { get; set; }
    }

    /// <summary>
    /// An image the platform shows beside a name or in a message: an emoticon, a grade or a title
    /// badge.
    /// </summary>
    public class Image
    {
        public string Id { get; set; }

        public string Url { get; set; }

        public ImageType Type { get; set; }
    }

    public class Gift
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public Money Price { get; set; }

        public string Image { get; set; }
    }

    /// <summary>
    /// A property the room or its anchor has (online users, fans...).
    /// </summary>
    public class Property
    {
        public PropertyType Type { get; set; }

        public PropertyOwner Owner { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// The current value of one <see cref="Property"/>.
    /// </summary>
    public class PropertyValue
    {
        public PropertyType Type { get; set; }

        public long Value { get; set; }
    }

    /// <summary>
    /// What a room holds when it opens.
    /// </summary>
    public class RoomOpenArgs
    {
        public RoomInfo RoomInfo { get; set; }

        public User AnchorInfo { get; set; }

        public IEnumerable<Image> Faces { get; set; }

        public IEnumerable<Image> Grades { get; set; }

        public IEnumerable<Image> Titles { get; set; }

        public IEnumerable<Gift> Gifts { get; set; }

        /// <summary>
        /// Ids of the gifts this room offers.
        /// </summary>
        public IEnumerable<string> RoomGiftList { get; set; }

        public IEnumerable<Property> Properties { get; set; }
    }

    public class ChatMessage
    {
        public User User { get; set; }

        public string Content { get; set; }
    }

    public class JoinRoomMessage
    {
        public User User { get; set; }
    }

    public class GiveGiftMessage
    {
        public User User { get; set; }

        public string GiftId { get; set; }

        public int Count { get; set; }
    }

    public class FollowMessage
    {
        public User User { get; set; }
    }

    public class NoticeMessage
    {
        public string Content { get; set; }
    }

    /// <summary>
    /// A platform message of a kind the other messages don't cover.
    /// </summary>
    public class CustomMessage
    {
        public string Name { get; set; }

        public string Content { get; set; }
    }
}
